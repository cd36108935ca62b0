/*
 * A spike created within 10 frames of sceneData.firstFrame appears in place with a random scale
 * and tilt; a later one grows in from a small size. After 300 frames a non-still spike drops its
 * colliders, fades and shrinks. When an object on layer 17 touches it, it detaches from its
 * parent, faces the player and slides away from the player position with a decaying step while
 * rotating about x and fading. Reaching zero alpha destroys it along with its former parent's
 * object.
 */
using UnityEngine;

public class spike_script : MonoBehaviour
{
    bool destroyed;
    Vector3 dir;
    bool fade;
    Renderer r;
    Renderer parent_r;
    int inc = 5;
    int initFrame;
    Vector3 targetScale;
    bool bloomed;
    bool col_disabled;
    bool still;
    bool stopRotation;

    void Start()
    {
        r = GetComponent<Renderer>();

        parent_r = transform.parent.GetComponent<Renderer>();
        initFrame = Time.frameCount;

        if(Time.frameCount - sceneData.firstFrame < 10)
        {
            still = true;
            transform.parent.localScale *= Random.Range(1f, 1.5f);
            float noise = 10;
            transform.eulerAngles += new Vector3(Random.Range(-noise, noise), Random.Range((-noise), noise), Random.Range((-noise), noise));
        }
        else
        {
            targetScale = transform.localScale;
            transform.localScale = Vector3.one * 0.1f;
        }
    }

    void Update()
    {
        if(!bloomed && !still)
        {
            // Grows by 30% per frame from 0.1, comparing x only, then snaps to the target; a
            // target of 1 reaches 1.06 after 9 frames and snaps on the next.
            if (transform.localScale.x < targetScale.x)
            {
                transform.localScale *= 1.3f;
            }
            else
            {
                transform.localScale = targetScale;
                bloomed = true;
            }
        }
        
        if (destroyed)
        {
            transform.position -= dir;

            if (!fade)
            {
                fadeAlpha();

                if (transform.eulerAngles.x > 271 && !stopRotation)
                {
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x - inc, transform.eulerAngles.y, transform.eulerAngles.z);
                }
                else
                {
                    stopRotation = true;
                }
            }

            // The push shrinks by 10% per frame, so the total slide is about ten times the first
            // step.
            dir *= 0.9f;
        }

        if(Time.frameCount - initFrame > 300 && !still)
        {
            if (!col_disabled)
            {
                deleteCollider();
            }

            fadeAlpha();

            transform.localScale *= 0.95f;
        }
    }

    void deleteCollider()
    {
        if(transform.parent != null)
        {
            Destroy(transform.parent.GetComponent<SphereCollider>());
        }

        Destroy(GetComponent<SphereCollider>());

        col_disabled = true;
    }

    void fadeAlpha()
    {
        Color c;
        c = r.material.GetColor("_TintColor");
        // Each call lowers alpha by 0.0025, so from 1 it takes 400 calls; a hit spike past 300
        // frames is faded twice per frame.
        c.a -= 0.0025f;
        r.material.SetColor("_TintColor", c);

        if (parent_r != null)
        {
            parent_r.material.SetColor("_TintColor", c);
        }

        if (c.a <= 0)
        {
            if(parent_r != null)
            {
                Destroy(parent_r.transform.gameObject);
            }
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.layer == 17)
        {
            float angle = Mathf.Atan2(sceneData.playerPos.x - transform.position.x, sceneData.playerPos.z - transform.position.z);

            dir.x = Mathf.Sin(angle);
            dir.z = Mathf.Cos(angle);
            // The vertical part is fixed and positive, so subtracting dir also lowers the spike
            // each frame.
            dir.y = 0.038333334f;
            
            transform.LookAt(sceneData.playerPos);

            Vector3 v = transform.eulerAngles;
            v.x = 359;
            transform.eulerAngles = v;
            
            destroyed = true;

            if(transform.parent != null)
            {
                transform.parent.GetComponent<Collider>().enabled = false;
                transform.parent = null;
            }

            Destroy(GetComponent<Collider>());
        }
    }
}
