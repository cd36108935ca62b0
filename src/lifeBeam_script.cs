/*
 * Runs a healing beam. While the Player stays in the trigger with health below 100, it calls the
 * health bar's recover and speeds up the particles; at full health or on exit it stops the smoke,
 * slows the particles and fades the sound. On each physics step it scrolls the textures of the
 * layer renderers (children from index 2) in alternating directions and eases their tint alpha and
 * the audio volume toward their targets.
 */
using UnityEngine;

public class lifeBeam_script : MonoBehaviour
{
    /// <summary>
    /// FixedUpdate reads all nine slots, so the object needs at least 11 children: the two particle
    /// systems first, then nine layers.
    /// </summary>
    Renderer[] r = new Renderer[9];
    GameObject hb;
    ParticleSystem particles;
    ParticleSystem smokes;
    AudioSource audio;

    float targetAlpha;
    float masterAlpha;
    float audioLerp;
    float targetLerp;
    float steppedAlpha = 0.025f;
    float nonSteppedAlpha = 0.0025f;

    void Start()
    {
        audio = GetComponent<AudioSource>();

        masterAlpha = nonSteppedAlpha;
        targetAlpha = nonSteppedAlpha;

        hb = GameObject.Find("hb");
        particles = transform.GetChild(0).GetComponent<ParticleSystem>();
        smokes = transform.GetChild(1).GetComponent<ParticleSystem>();

        for (int i = 0; i < transform.childCount - 2; i++)
        {
            r[i] = transform.GetChild(i + 2).GetComponent<Renderer>();
            // Alpha grows with layer index: at nonSteppedAlpha 0.0025, layer 4 gets 0.01 and layer
            // 0 gets 0.
            r[i].material.SetColor("_TintColor", new Color(0.2f, 0.5f, 1, nonSteppedAlpha * i));
        }
    }

    void FixedUpdate()
    {
        for (int i = 0; i < r.Length; i++)
        {
            Vector2 offSet = r[i].material.GetTextureOffset("_MainTex");
            float side = 1;

            if(i % 2 == 0)
            {
                side = -1;
            }
            
            // Even layers scroll one way and odd layers the other, faster at higher index; layer 0
            // does not move.
            offSet.x += 0.0005f * i * side;
            r[i].material.SetTextureOffset("_MainTex", offSet);

            // This sits inside the per-layer loop, so while alpha differs from its target the
            // tints are rewritten and masterAlpha is eased up to nine times per step.
            if(masterAlpha != targetAlpha)
            {
                updateFadeAlpha();
                masterAlpha = Mathf.Lerp(masterAlpha, targetAlpha, Time.deltaTime * 0.1f);
            }
        }

        // Volume eases toward targetLerp, which trigger entry sets to 1 and full health or exit
        // sets to 0.
        audioLerp = Mathf.Lerp(audioLerp, targetLerp, 0.25f * Time.deltaTime);
        audio.volume = audioLerp;
    }

    void turnOff()
    {
        targetAlpha = nonSteppedAlpha;

        var em = smokes.emission;
        em.enabled = false;

        var mainModule = particles.main;
        mainModule.startSpeed = new ParticleSystem.MinMaxCurve(0.05f, 0.2f);
    }

    void updateFadeAlpha()
    {
        for (int i = 0; i < r.Length; i++)
        {
            r[i] = transform.GetChild(i + 2).GetComponent<Renderer>();
            r[i].material.SetColor("_TintColor", new Color(0.2f, 0.5f, 1, masterAlpha * i));
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.name == "Player")
        {
            targetAlpha = steppedAlpha;
            var em = particles.emission;
            em.enabled = true;

            var smokeem = smokes.emission; 
            smokeem.enabled = true;

            targetLerp = 1;
        }
    }

    void OnTriggerStay(Collider coll)
    {
        if (coll.gameObject.name == "Player")
        {
            if (sceneData.playerHealth < 100)
            {
                hb.GetComponent<healthBar_script>().recover();
                var mainModule = particles.main;
                mainModule.startSpeed = new ParticleSystem.MinMaxCurve(1f, 10);
            }
            else
            {
                turnOff();
                targetLerp = 0;
            }
        }
    }

    void OnTriggerExit(Collider coll)
    {
        if (coll.gameObject.name == "Player")
        {
            turnOff();
            StartCoroutine(hb.GetComponent<healthBar_script>().fade());
            targetLerp = 0;
        }
    }
}
