/*
 * Drives a fired projectile. On start it takes the player's arrowSpeed when no speed was set,
 * pushes the body along its local back axis, and caches the scene objects it moves on impact. Each
 * physics step it turns to face its velocity and, while still flying, spawns trace particles. Once
 * stopped, it clears its tint alpha, removes its collider and destroys itself two seconds later.
 * Collisions and layer-20 triggers both go through arrowCollision, which plays the impact effects
 * and stops the arrow only when the hit object is not tagged "destroyable".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class arrow_script : MonoBehaviour
{
    private int startFrame;
    public float speed;

    private Rigidbody rb;

    private GameObject lightBeam;

    private ParticleSystem shatter;

    private AudioSource audioSource;
    public AudioClip[] sounds;

    private bool fade;
    private Renderer r;

    private GameObject swordImpact;

    public GameObject traceParticle;

    // Use this for initialization
    void Start()
    {
        if (speed == 0)
            speed = GameObject.Find("Player").GetComponent<player_move_script>().arrowSpeed;

        rb = GetComponent<Rigidbody>();
        // The force is speed times 200, so a speed of 5 gives a push of 1000 along local back.
        rb.AddRelativeForce(Vector3.back * (speed * 200));
        gameObject.name = "arrow";

        shatter = GameObject.Find("swordShatter").GetComponent<ParticleSystem>();

        lightBeam = GameObject.Find("lightBeam");

        audioSource = GetComponent<AudioSource>();

        r = GetComponent<Renderer>();

        swordImpact = GameObject.Find("PopUp").transform.GetChild(0).gameObject;

        StartCoroutine(IgnoreCollisionAtStart());
    }

    void FixedUpdate()
    {

        // LookRotation needs a non-zero direction, so the facing is only updated while the body
        // moves.
        if (rb.velocity != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(rb.velocity);
        }

        if (fade)
        {
            Color c = r.material.GetColor("_TintColor");
            c.a = 0;
            r.material.SetColor("_TintColor", c);

            // Alpha was set to 0 just above, so this holds on every step where fade is true.
            if (c.a < 0.05f)
            {
                Destroy(GetComponent<Collider>());
                Destroy(gameObject, 2);
            }
        }
        else
            initParticles();
    }

    void OnCollisionEnter(Collision c)
    {

        // A camera-targettable hit puts the light beam into follow mode, then moves both the
        // camera target and the beam onto the struck object.
        if (c.gameObject.tag == "cameraTargettable")
        {
            if (!lightBeam.GetComponent<moveLight_script>().followingTarget)
            {
                lightBeam.GetComponent<moveLight_script>().followingTarget = true;
            }

            Camera.main.GetComponent<cameraFollow_script>().target = c.transform;
            lightBeam.GetComponent<moveLight_script>().goToTransform(c.transform);
        }
        else if (c.gameObject.layer == 9)
        {
            c.gameObject.GetComponent<player_move_script>().setHealth(-10, -20, transform.position, false);
        }

        arrowCollision(c.gameObject.tag != "destroyable");
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.layer == 20)
        {
            arrowCollision(coll.gameObject.tag != "destroyable");
        }
    }

    void arrowCollision(bool b)
    {
        shatter.transform.position = transform.position;
        swordImpact.transform.position = transform.position;
        swordImpact.gameObject.SetActive(true);

        shatter.Play();

        // Integer Random.Range excludes its upper bound, so the index is 0 to 3 and sounds needs
        // at least four clips.
        audioSource.clip = sounds[Random.Range(0, 4)];
        audioSource.Play();

        stopArrow(b);
    }

    void stopArrow(bool b)
    {
        // When b is false (a "destroyable" target), the arrow keeps its collider and physics and
        // flies on.
        if (b)
        {
            GetComponent<Collider>().enabled = false;
            rb.isKinematic = true;

            fade = true;
        }
    }

    void initParticles()
    {
        // Range(0, 2) yields 0 or 1, so about half the steps tilt both trace particles 45 degrees
        // around z; each is placed up to 2 units ahead of or behind the arrow.
        int coin = Random.Range(0, 2);
        int z = 0;

        if (coin == 0)
            z = 45;

        for (int i = 0; i < 2; i++)
        {
            Vector3 v = transform.position + transform.forward * Random.Range(-2.0f, 2.0f);
            Instantiate(traceParticle, v, Quaternion.Euler(0, 0, z));

        }

    }

    void OnBecameInvisible()
    {
        Destroy(gameObject);
    }

    IEnumerator IgnoreCollisionAtStart()
    {
        yield return new WaitForSeconds(0.1f);
    }
}
