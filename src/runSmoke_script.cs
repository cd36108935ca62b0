/*
 * Smoke puff. Start picks a random scale factor between 0.05 and 0.1 and a random material, then
 * parents the puff under smokes. Update runs only when timeScale is exactly 1; it fades alpha by
 * 0.02 per frame, grows the scale, and destroys the puff once alpha is negative.
 */
using UnityEngine;

public class runSmoke_script : MonoBehaviour
{
    Renderer r;

    float scaleSpeed = 1.1f;
    float maxSize;
    float startScale;

    public Material[] materials;

	void Start ()
    {
        startScale = Random.Range(0.05f, 0.1f);
        maxSize = startScale*4;
        r = GetComponent<Renderer>();
        r.material = materials[Random.Range(0, materials.Length)];
        transform.localScale *= startScale;
        transform.parent = GameObject.Find("smokes").transform;
    }

    void Update ()
    {
        if(Time.timeScale == 1)
        {
            Color c = r.material.GetColor("_TintColor");
            c.a -= 0.02f;
            r.material.SetColor("_TintColor", c);

            // Past four times the start scale, the growth factor decays by 2% per frame. From 1.1
            // it drops below 1 after five frames, so the puff then shrinks.
            if (transform.localScale.x > maxSize)
            {
                scaleSpeed *= 0.98f;
            }
            transform.localScale *= scaleSpeed;
            if (c.a < 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
