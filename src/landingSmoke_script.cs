/*
 * Plays a half-second burst of three child smoke systems at this object's position, sized from
 * intensity. For each system it also sends playImpact to the fourth child and setQuake with
 * intensity × 0.005 to the Main Camera. Intensity persists between bursts: emitCubeSmokes sets it
 * to 100 and moves the emitter to height 0.8, while SetIntensity overwrites it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class landingSmoke_script : MonoBehaviour
{
    GameObject mainCamera;

    float intensity = 30;
    ParticleSystem[] smokesEmitters = new ParticleSystem[3];

    // Use this for initialization
    void Start ()
    {
        for (int i = 0; i < smokesEmitters.Length; i++)
        {
            smokesEmitters[i] = transform.GetChild(i).GetComponent<ParticleSystem>();
        }
        mainCamera = GameObject.Find("Main Camera");
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    IEnumerator emitSmoke()
    {
        for (int i = 0; i < smokesEmitters.Length; i++)
        {
            // The size is intensity × 0.05 clamped to 0.8..3.5, so the default 30 gives 1.5 and
            // 100 is clamped to 3.5.
            float f = Mathf.Clamp(intensity*0.05f, 0.8f, 3.5f);
            var main = smokesEmitters[i].main;
            main.startSize = f;
            smokesEmitters[i].Play();
            transform.GetChild(3).SendMessage("playImpact", intensity);
            mainCamera.SendMessage("setQuake", intensity*0.005f);
        }
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < smokesEmitters.Length; i++)
        {
            smokesEmitters[i].Stop();
        }   
    }
    void emitSmokes()
    {
        StartCoroutine(emitSmoke());
    }
    void emitCubeSmokes(Transform t)
    {
        Vector3 pos = t.position;
        intensity = 100;
        pos.y = 0.8f;
        transform.position = pos;
        StartCoroutine(emitSmoke());
    }
    void SetIntensity(float f)
    {
        intensity = f;
    }
}
