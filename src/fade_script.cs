/*
 * Fades a sprite's material alpha toward zero from Start, at a rate setSpeed can change, and
 * switches the sprite between black and white images. waitForInput holds until alpha reaches 0.66,
 * then shows the third child of "menu".
 */
using UnityEngine;
using System.Collections;

public class fade_script : MonoBehaviour
{

    public Sprite[] sprites;
    SpriteRenderer sr;
    float speed = 0.5f;
    // Use this for initialization
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        sr.enabled = true;
        StartCoroutine(fadeTo(0));
    }

    IEnumerator fadeTo(float f)
    {
        while (sr.material.color.a != f)
        {
            Color c = sr.material.color;
            // speed is read every frame, so setSpeed also affects a running fade; at 0.5 per
            // second, alpha goes from 1 to 0 in two seconds.
            c.a = Mathf.MoveTowards(c.a, f, Time.deltaTime * speed);
            sr.material.color = c;
            yield return null;
        }
    }

    void setSpriteTo(string s)
    {
        if (s == "black")
        {
            sr.sprite = this.sprites[0];
        }else if (s == "white")
        {
            sr.sprite = this.sprites[1];
        }
    }

    void setSpeed(float f)
    {
        speed = f;
    }

	IEnumerator waitForInput()
	{
		while (sr.material.color.a < 0.66f)
			yield return null;

		GameObject.Find ("menu").transform.GetChild (2).gameObject.SetActive (true);
	}

    
}
