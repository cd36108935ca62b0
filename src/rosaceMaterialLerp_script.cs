/*
 * Blends this material between noReflectionMat and lightMat by a weight. The weight rises while
 * the light beam's fifth child is within 4 units on the x–z plane and falls otherwise. While that
 * child's MeshRenderer is disabled, the current blend is reapplied and the weight stays where it
 * is.
 */
using UnityEngine;

public class rosaceMaterialLerp_script : MonoBehaviour {
    private Renderer r;

    public Material noReflectionMat;
    public Material lightMat;

    private float lerp;

    public int index;

    private Transform lightBeamPos;

    // Use this for initialization
    void Awake () {
        r = GetComponent<Renderer>();
        lerp = 0;
        lightBeamPos = GameObject.Find("lightBeam").transform.GetChild(4);
        
    }

	void FixedUpdate () {
        if (!lightBeamPos.GetComponent<MeshRenderer>().enabled) {
            r.material.Lerp(noReflectionMat, lightMat, lerp);
            return;
        }
        r.material.Lerp(noReflectionMat, lightMat, lerp);
        
        float dist = Vector2.Distance(
            new Vector2(transform.position.x, transform.position.z),
            new Vector2(lightBeamPos.position.x, lightBeamPos.position.z)
            );

        if (dist < 4f && lightBeamPos.gameObject.activeInHierarchy) {
            if (lerp < 1) {
                lerp = Mathf.Lerp(lerp, 1, Time.deltaTime);
            }
            
        }
        else {
            if (lerp > 0) {
                if (lerp > 0.5f) {
                    // A weight above 0.5 drops straight to 0.4, then eases down four times faster
                    // than it rises, so leaving the light dims the material quickly.
                    lerp = 0.4f;
                }
                lerp = Mathf.Lerp(lerp, 0, Time.deltaTime * 4f);
            }
        }
        
    }
}
