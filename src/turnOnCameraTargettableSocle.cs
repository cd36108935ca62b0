/*
 * Controls a pedestal whose emission glow fades in under two conditions: an object named "sword"
 * enters its trigger, or the saved PosX/PosZ for this build index match its own x and z. The glow
 * fades out once the light beam's x–z position differs from the pedestal's while it is fully lit.
 * activate, reached through SendMessage, plays the sound and raises the pedestal to y 0 with smoke
 * and camera quakes. The second child stays pinned at y 0.15 under the pedestal's x and z, so it
 * stays put while the rest rises.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class turnOnCameraTargettableSocle : MonoBehaviour
{
    private Renderer r;

    private Transform lightBeam;
    public GameObject smoke;

    private AudioSource audioSource;

    private Transform stillPart;

    // Use this for initialization
    void Start()
    {
        r = transform.GetChild(0).GetComponent<Renderer>();
        r.material.SetColor("_EmissionColor", Color.clear);
        lightBeam = GameObject.Find("lightBeam").transform;

        audioSource = GetComponent<AudioSource>();

        // The comparison uses exact float equality; GetFloat returns 0 for a missing key, so a
        // pedestal at x 0 and z 0 also starts lit when nothing was saved.
        if (PlayerPrefs.GetFloat("level_" + SceneManager.GetActiveScene().buildIndex + "_PosX") == transform.position.x)
        {
            if (PlayerPrefs.GetFloat("level_" + SceneManager.GetActiveScene().buildIndex + "_PosZ") == transform.position.z)
            {
                StartCoroutine(fadeTo(1));
            }
        }

        stillPart = transform.GetChild(1);
    }

    void FixedUpdate()
    {
        Vector2 pos1 = new Vector2(this.transform.position.x, this.transform.position.z);
        Vector2 pos2 = new Vector2(lightBeam.transform.position.x, lightBeam.transform.position.z);
        if (pos1 != pos2)
        {
            // Only a red channel of exactly 1, which fadeTo's final assignment produces, counts as
            // fully lit.
            if (r.material.GetColor("_EmissionColor").r == 1)
            {
                StartCoroutine(fadeTo(0));
            }
        }

        stillPart.position = new Vector3(transform.position.x, 0.15f, transform.position.z);
    }

    IEnumerator fadeTo(float f)
    {
        float transition = 0.0f;
        float startColor = r.material.GetColor("_EmissionColor").r;

        // transition grows by 0.02 per frame. Going from 0 to 1, the loop exits after roughly 46
        // frames, once the colour is within 0.1 of f, and the final set snaps it to f. If the
        // colour already starts within 0.1 of f, it snaps at once.
        while (Mathf.Abs(r.material.GetColor("_EmissionColor").r - f) >= 0.1f)
        {
            r.material.SetColor("_EmissionColor", new Color(
                Mathf.Lerp(startColor, f, transition),
                Mathf.Lerp(startColor, f, transition),
                Mathf.Lerp(startColor, f, transition)));

            transition += 0.02f;
            yield return null;
        }

        r.material.SetColor("_EmissionColor", new Color(f, f, f));
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.name == "sword")
        {
            StartCoroutine(fadeTo(1));
        }
    }

    void activate()
    {
        StartCoroutine(liftSocle());
        audioSource.Play();
    }

    IEnumerator liftSocle()
    {
        float transition = 0.0f;
        // inc itself grows by 0.00001 each frame, and each step lerps from the current height, so
        // the lift starts slowly and accelerates. It ends once y passes -0.1 and then snaps to 0.
        float inc = 0.00005f;

        while (transform.position.y <= -0.1f)
        {
            float currentY = transform.position.y;
            transform.position = new Vector3(transform.position.x, Mathf.Lerp(currentY, 0, transition), transform.position.z);

            transition += inc;
            inc += 0.00001f;

            // Smoke spawns every third frame, and a 0.5 quake is requested every thirtieth frame.
            if (Time.frameCount % 3 == 0)
                Instantiate(smoke, new Vector3(transform.position.x + Random.Range(-1.5f, 1.5f), 0.5f, transform.position.z - 3.1f), Quaternion.Euler(90, 0, 0));

            if (Time.frameCount % 30 == 0)
                Camera.main.SendMessage("setQuake", 0.5f);

            yield return null;
        }

        transform.position = new Vector3(transform.position.x, 0, transform.position.z);
    }
}
