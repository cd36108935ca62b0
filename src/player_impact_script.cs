/*
 * Impact ring effect. Awake hides it by setting its tint alpha to zero, and playImpact plays the
 * Impact_Beam animation when there is an Animator. playImpactCor widens the ring on x and z while
 * fading it, then resetImpact restores scale one and alpha zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class player_impact_script : MonoBehaviour
{
    private Renderer r;
    private bool play = false;
    private Animator anim;

	void Awake ()
    {
        anim = GetComponent<Animator>();
        r = GetComponent<Renderer>();
        Color c = r.material.GetColor("_TintColor");
        c.a = 0;
        r.material.SetColor("_TintColor", c);
    }
	
	// Update is called once per frame
	void Update ()
    {
	}

    IEnumerator playImpactCor()
    {
        float t = 0.0f;
 
        while(t < 1.0f)
        {
            Vector3 newScale = transform.localScale;
            // Scale is multiplied every frame, so growth compounds over the loop.
            newScale.x *= 1.0f+(t/7.0f);
            newScale.z *= 1.0f+(t/7.0f);
            transform.localScale = newScale;

            // Fade out
            if (r != null)
            {
                Color c = r.material.GetColor("_TintColor");
                // Alpha is 1 − t, held at 0 once t passes 1.
                c.a = Mathf.MoveTowards(1.0f, 0.0f, t);
                r.material.SetColor("_TintColor", c);
            }

            // Each frame t moves sin(0.04π), about 0.125, of the way toward 1.1: from 0 it goes to
            // about 0.138, then 0.258. The target above 1 lets t pass 1 and end the loop.
            t = Sinerp(t, 1.1f, 0.08f);
            
            yield return null;
        }

        resetImpact();
    }

    public static float Sinerp( float start, float end, float value) {
      return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
    }

    void playImpact()
    {
        if(anim != null)
        {
            anim.Play("Impact_Beam");
        }
    }

    void resetImpact()
    {
		transform.localScale = Vector3.one;
        if (r != null)
        {
            Color c = r.material.GetColor("_TintColor");
            c.a = 0;
            r.material.SetColor("_TintColor", c);
        }
    }
}
