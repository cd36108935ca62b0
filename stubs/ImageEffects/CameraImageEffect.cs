// Stand-in for the main camera's image effect (a screen effect not in the repository) that receives the "setIntensity" message: it keeps the intensity it would draw with.
using UnityEngine;

public class CameraImageEffect : MonoBehaviour
{
    public float intensity;

    void setIntensity(float f)
    {
        intensity = f;
    }
}
