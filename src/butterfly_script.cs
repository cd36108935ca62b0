/*
 * A butterfly idles with a random size and wing speed until sceneData.playerPos comes within 15
 * units. It then turns away from the player, plays a random clip and flies up and forward with
 * random z jitter on each physics step. It destroys itself 150 frames after triggering or as soon
 * as no camera renders it.
 */
using UnityEngine;

public class butterfly_script : MonoBehaviour
{
    private Transform player;
    public AudioClip[] audioClips = new AudioClip[10];
    Animator anim;
    bool isTriggered;
    float speed;
    AudioSource audioSource;
    int timer;

    void Start()
    {
        player = GameObject.Find("Player").transform;
        anim = transform.GetChild(0).GetComponent<Animator>();
        speed = Random.Range(25f, 35f);

        float size = Random.Range(0.8f, 1f);
        transform.localScale *= size;
        anim.speed = Random.Range(0.5f, 1.2f);
        audioSource = GetComponent<AudioSource>();
    }

    void FixedUpdate()
    {
        checkDistance();

        if (isTriggered)
        {
            transform.Translate(new Vector3(0, 0.5f, 1) * Time.deltaTime * speed);
            Vector3 pos = transform.position;
            pos.z += Random.Range(-1f, 1f);
            transform.position = pos;

            // timer holds Time.frameCount at triggering, so the lifetime is counted in rendered
            // frames, not physics steps.
            if(Time.frameCount - timer > 150)
            {
                Destroy(gameObject);
            }
        }
    }

    void checkDistance()
    {
        // The setup below runs only once, because the distance is no longer checked after
        // triggering.
        if (isTriggered)
        {
            return;
        }

        float dist = Vector3.Distance(sceneData.playerPos, transform.position);

        if (dist < 15)
        {
            isTriggered = true;
            anim.speed = 1;
            LookAwayFrom(player.position);
            audioSource.clip = audioClips[Random.Range(0, audioClips.Length)];
            audioSource.Play();
            timer = Time.frameCount;

            if(anim != null)
            {
                anim.Play("butterly_flying");
            }

            if (transform.GetChild(0) != null)
            {
                transform.GetChild(0).localEulerAngles = new Vector3(50, 0, 0);
            }
        }
    }

    /// <summary>
    /// Flattens the player point to this object's y and z, then reflects it through this position;
    /// player at x=3 and self at x=5 give a look point at x=7.
    /// </summary>
    void LookAwayFrom(Vector3 point)
    {
        point.z = transform.position.z;
        point.y = transform.position.y;
        point = 2.0f * transform.position - point;
        transform.LookAt(point);
    }

    void OnBecameInvisible()
    {
        print("destroyed @ frame " + Time.frameCount);
        Destroy(gameObject);
    }
}
