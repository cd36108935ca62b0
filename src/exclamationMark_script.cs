/*
 * Fades a marker that is reparented to the Player object. Each frame the tint alpha of this
 * renderer drops by 0.02 and is copied to its first child, and the object is destroyed once alpha
 * goes below zero.
 */
using UnityEngine;

public class exclamationMark_script : MonoBehaviour
{
    Renderer childRenderer;
    Renderer r;
    Transform player;

	// Use this for initialization
	void Start ()
    {
        childRenderer = transform.GetChild(0).GetComponent<Renderer>();
        r = GetComponent<Renderer>();
        player = GameObject.Find("Player").transform;
        transform.parent = player;
    }
	
	// Update is called once per frame
	void Update ()
    {
        Color c = r.material.GetColor("_TintColor");
        c.a -= 0.02f;
        r.material.SetColor("_TintColor", c);
        childRenderer.material.SetColor("_TintColor", c);
        if (c.a < 0)
        {
            Destroy(gameObject);
        }
    }
}
