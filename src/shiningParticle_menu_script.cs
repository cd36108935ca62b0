/*
 * Places a menu sparkle at a random point within x ±8 and y ±6, with a random sprite, scale, pulse
 * period and parallax factor. Each physics step its alpha ping-pongs between 0 and 1 over
 * duration. Its position is startPos shifted against
 * shiningParticle_menu_master.mappedParallaxIntensity, scaled by its own factor, so sparkles with
 * a higher factor (up to 0.5) move furthest.
 */
using System;
using UnityEngine;

public class shiningParticle_menu_script : MonoBehaviour
{
    private Renderer r;
    private float duration;
    private float parallaxIntensity;

    public Sprite[] sprites;

    private Vector3 startPos;

    private Vector2 axis;

    // Use this for initialization
    private void Start()
    {
        parallaxIntensity = UnityEngine.Random.Range(0.05f, 0.5f);
        r = GetComponent<Renderer>();
        // Integer Range(0, 3) picks index 0 to 2, so sprites needs at least three entries.
        GetComponent<SpriteRenderer>().sprite = sprites[UnityEngine.Random.Range(0, 3)];

        float newScale = UnityEngine.Random.Range(0.1f, 0.07f);

        duration = UnityEngine.Random.Range(1.0f, 2.0f);

        transform.localScale = new Vector3(newScale, newScale, newScale);
        transform.position = new Vector3(
            UnityEngine.Random.Range(-8f, 8f),
            UnityEngine.Random.Range(-6f, 6f),
            0
            );

        startPos = transform.position;
    }

    void FixedUpdate()
    {
        // With duration 1.5, v climbs from 0 to 1 over 1.5 seconds and then falls back over the
        // same time.
        float v = Mathf.PingPong(Time.time, duration) / duration;
        Color c = r.material.color;
        c.a = v;
        r.material.color = c;

        axis = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

        Vector3 newPos = startPos;
        newPos.x -= shiningParticle_menu_master.mappedParallaxIntensity.x * parallaxIntensity;
        newPos.y -= shiningParticle_menu_master.mappedParallaxIntensity.y * parallaxIntensity;

        transform.position = newPos;
    }

    private void OnBecameInvisible()
    {
        replaceOnScreen();
    }

    void replaceOnScreen()
    {
    }

}
