/*
 * Keeps a light beam over a target transform and animates it. Awake caches child components by
 * index and starts a slow fade-in. Update keeps the light's x and z on currentTarget and fades the
 * beam tint and light back up. The message methods change the target or state, and goToTransform
 * drops alpha to 0 and intensity to 1 so that Update fades them up again after each jump. The stop
 * flag set by endLevel freezes all of Update, while playerDead halts only the fade-up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class moveLightCube_script : MonoBehaviour
{

    private Transform player;
    
    public Transform currentTarget;
    
    private Transform lastTarget;
    
    private Renderer r;
    private Light childLight, endLight;
    private float startIntensity;

    public AudioClip[] lightReached;
    
    private GameObject impact;
    private AudioSource audioSource;
    private float pongValue;

    private bool playerDead, stop;
    
   
    private GameObject mainCamera;
    // Use this for initialization

    void Awake()
    {
        r = transform.GetChild(4).GetComponent<Renderer>();
        player = GameObject.Find("Player").transform;
        audioSource = GetComponent<AudioSource>();
        endLight = transform.GetChild(3).GetComponent<Light>();
        childLight = transform.GetChild(0).GetComponent<Light>();
        startIntensity = childLight.intensity;
        childLight.intensity = 0;
        // Started by name so that turnOffLight can stop this run with
        // StopCoroutine("setIntensityTo").
        StartCoroutine("setIntensityTo", startIntensity);
        impact = transform.GetChild(2).gameObject;
        // currentTarget must already be set when Awake runs; the light keeps its own height and
        // takes only the target's x and z.
        Vector3 lightPosFix = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);

        transform.position = lightPosFix;

        mainCamera = GameObject.Find("Main Camera");

    }

    // Update is called once per frame
    void Update()
    {
        
      if(!stop)
            {
        
                // While the beam renderer is disabled, nothing animates or follows the target.
                if (!r.enabled)
                {
                    return;
                }

                lightBeamAnimation();

                if (currentTarget != null)
                {
                    Vector3 lightPosFix = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);
                    transform.position = lightPosFix;
                }

                // After turnOffLight sets playerDead, this fade-up stops so that the fade to 0 can
                // take over.
                if (!playerDead)
                {
                    Color c = r.material.GetColor("_TintColor");
                    // Both ramps are per frame, not per second: alpha starting from 0 reaches 1
                    // after 100 frames.
                    if (c.a < 1)
                    {
                        c.a += 0.01f;
                    }

                    if (childLight.intensity < startIntensity)
                    {
                        childLight.intensity += 0.1f;
                    }

                    r.material.SetColor("_TintColor", c);
                }



            }
    

        
    }

   

   


    void lightBeamAnimation()
    {
        // PingPong climbs from 0 to 2 over 10 seconds and back, so the x scale swings between -4
        // and -2 while the offset scrolls 0.005 per frame.
        pongValue = Mathf.PingPong(Time.time * 0.2f, 2);
        r.material.mainTextureScale = new Vector2(-4 + pongValue, 0.33f);
        Vector2 currentOffset = r.material.GetTextureOffset("_MainTex");
        currentOffset.x += 0.005f;
        r.material.SetTextureOffset("_MainTex", currentOffset);

    }

    

 

  

    void goToTransform(Transform t)
    {
        mainCamera.SendMessage("setTarget", transform);
        lastTarget = currentTarget;
        currentTarget = t;
        Color c = r.material.GetColor("_TintColor");
        c.a = 0;
        r.material.SetColor("_TintColor", c);
        childLight.intensity = 1;
        impact.SendMessage("playImpact");
        // lightReached needs at least one clip; Random.Range with int bounds excludes the upper
        // one, so each index it returns is in the array.
        audioSource.clip = lightReached[Random.Range(0, lightReached.Length)];
        audioSource.Play();
        mainCamera.SendMessage("setIntensity", 1f);
    }



    void turnOffLight()
    {
        playerDead = true;
        // The fade-in never meets its target exactly, so it still runs: it stops here, or the two
        // fades would hold the light halfway.
        StopCoroutine("setIntensityTo");
        StartCoroutine(setIntensityTo(0));
    }

   

    IEnumerator setIntensityTo(float f)
    {
        while (childLight.intensity != f)
        {

            // Each frame closes a 0.2×deltaTime share of the gap, about 0.33% at 60 frames per
            // second, so the intensity approaches f ever more slowly.
            childLight.intensity = Mathf.Lerp(childLight.intensity, f, Time.deltaTime * 0.2f);
            yield return null;
        }
    }

    IEnumerator setEndlightIntensity(float f)
    {
        while (endLight.intensity != f)
        {

            // Ten times slower than the rate in setIntensityTo.
            endLight.intensity = Mathf.Lerp(endLight.intensity, f, Time.deltaTime * 0.02f);

            yield return null;
        }
    }

    void endLevel()
    {
        player.SendMessage("endLevel_reached");
        impact.SendMessage("playImpact");
        // Freezes Update, so after the end the beam no longer follows its target or fades up.
        stop = true;
        StartCoroutine(setEndlightIntensity(8f));
    }

    void setCurrentTargetNull()
    {
        currentTarget = null;
    }

    void downIndex()
    {
        // goToTransform then copies this same target into lastTarget, so a second call in a row
        // stays on it.
        currentTarget = lastTarget;
        goToTransform(currentTarget);
    }

}
