/*
 * Runs a short distortion ripple: playImpact sets _BumpAmt and scale, then each physics step
 * widens the object in x and z and fades _BumpAmt until the object is shrunk to nothing.
 */
using UnityEngine;

public class distortImpact_script : MonoBehaviour {
    private Renderer r;
    bool play = false;

    // Use this for initialization
    void Start () {
        r = GetComponent<Renderer>();
	}
	
	void FixedUpdate () {
        if (play)
        {
            Vector3 sc = transform.localScale;
            sc.x *= 1.15f;
            sc.z *= 1.15f;
            transform.localScale = sc;
            float f = r.material.GetFloat("_BumpAmt");
            f -= 3f;
            r.material.SetFloat("_BumpAmt", Mathf.Clamp(f, 0, 100));
            if(f < 0)
            {
                play = false;
                transform.localScale *= 0f;
            }
        }
	}

    void playImpact(float i)
    {
        float f = i;
        if(f > 110f)
        {
            f = 110f;
        }
        // Strength is capped at 110 then halved, so 200 gives 55, which fades below zero after 19
        // steps.
        f *= 0.5f;
        r.material.SetFloat("_BumpAmt", f);
        play = true;
        transform.localScale = new Vector3(2f, 2f, 2f);
    }
}
