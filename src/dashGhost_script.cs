using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cycles through dashGhostTxt one frame every 0.05 seconds, then destroys the object once every
/// texture has been shown.
/// </summary>
public class dashGhost_script : MonoBehaviour
{
    public Texture2D[] dashGhostTxt;
    Renderer r;
    int index;

	// Use this for initialization
	void Start ()
	{
        r = GetComponent<Renderer>();
        StartCoroutine(changeTexture());
	}

    IEnumerator changeTexture()
    {
        r.material.SetTexture("_MainTex", dashGhostTxt[index]);
        index++;
        // After the last texture is set, the object is destroyed before its final frame is ever
        // waited on.
        if(index > dashGhostTxt.Length-1)
        {
            index = 0;
            Destroy(gameObject);
        }
        yield return new WaitForSeconds(0.05f);
        StartCoroutine(changeTexture());
    }
}
