/*
 * Watches the shared path index in sceneData. Once the index reaches 8, it sets the lightBeam's
 * moveLight_script to follow its target and sends the beam a message to shut off its particles and
 * light. It then removes this component five seconds later.
 */
using UnityEngine;

public class Level6_turnOffLight_StopLightBeam_script : MonoBehaviour
{
    GameObject lightBeam;
    Light pointLight;

    float startDist;

    private void Start()
    {
        lightBeam = GameObject.Find("lightBeam");
        pointLight = lightBeam.transform.GetChild(0).GetComponent<Light>();
        startDist = Vector2.Distance(new Vector2(sceneData.playerPos.x, sceneData.playerPos.z), new Vector2(transform.position.x, transform.position.z));
    }

    private void Update()
    {
        setLightIntensity();
    }

    bool beamStopped;
    private void setLightIntensity()
    {
        // Runs once when the path index reaches 8; beamStopped stops the message from being
        // resent every frame afterwards.
        if (sceneData.currentIndexPath == 8 && !beamStopped)
        {
            lightBeam.GetComponent<moveLight_script>().followingTarget = true;
            lightBeam.SendMessage("turnOffParticleSystemAndLightBeam");
            beamStopped = true;
            // Only this component is destroyed, after a 5-second delay; the GameObject itself
            // stays.
            Destroy(gameObject.GetComponent<Level6_turnOffLight_StopLightBeam_script>(), 5);
        }
    }

    /// <summary>
    /// Maps value from the range from2..to2 onto from..to and clamps outside it; for example,
    /// Map(0, 1, 10, 20, 15) gives 0.5.
    /// </summary>
    private float Map(float from, float to, float from2, float to2, float value)
    {
        if(value <= from2)
        {
            return from;
        }
        else if(value >= to2)
        {
            return to;
        }

        return (to - from) * ((value - from2) / (to2 - from2)) + from;
    }
}
