/*
 * A sparkle that pulses its alpha between 0 and 1. Shortly after start, and whenever no camera
 * renders it, it jumps to a random x within 45 units of the main camera and a random z from 6
 * behind to 120 ahead, keeping its y.
 */
using System;
using UnityEngine;

public class shiningParticle_script : MonoBehaviour
{
    private Renderer r;
    private float duration;
    public Sprite[] sprites;

    // Use this for initialization
    private void Start()
    {
        r = GetComponent<Renderer>();
        // Integer Range(0, 3) picks index 0 to 2, so sprites needs at least three entries.
        GetComponent<SpriteRenderer>().sprite = sprites[UnityEngine.Random.Range(0, 3)];

        float newScale = UnityEngine.Random.Range(0.2f, 0.5f);

        duration = UnityEngine.Random.Range(1.0f, 2.0f);

        // The scale is multiplied rather than replaced, so the prefab's scale is kept and reduced
        // to 20–50 % of it.
        transform.localScale *= newScale;

        Invoke("replaceOnScreen", 0.1f);
    }

    void FixedUpdate()
    {
        float v = Mathf.PingPong(Time.time, duration) / duration;
        Color c = r.material.color;
        c.a = v;
        r.material.color = c;
    }

    private void OnBecameInvisible()
    {
        replaceOnScreen();
    }

    void replaceOnScreen()
    {
        Vector3 newPos = transform.position;

        if (Camera.main == null)
            return;

        newPos.z = UnityEngine.Random.Range(Camera.main.transform.position.z - 6, Camera.main.transform.position.z + 120);
        newPos.x = UnityEngine.Random.Range(Camera.main.transform.position.x - 45, Camera.main.transform.position.x + 45);

        transform.position = newPos;
    }

}
