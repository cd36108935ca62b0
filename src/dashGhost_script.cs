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
        // The last texture is shown for its 0.05 seconds too, then the object goes.
        if(index > dashGhostTxt.Length-1)
        {
            index = 0;
            Destroy(gameObject, 0.05f);
            yield break;
        }
        yield return new WaitForSeconds(0.05f);
        StartCoroutine(changeTexture());
    }
}
