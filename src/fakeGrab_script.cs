/*
 * Shows a half-transparent copy of linkedObj, using its colour and main texture. While this copy
 * is visible but the linked object is not, pressing yButton makes one drop attempt. If nothing on
 * layer 8 lies within 5 units below, the linked object moves here and is parented to father, the
 * player's grabbing animation flag is cleared, and this copy deactivates. dropTried limits this to
 * one attempt per enabling.
 */
using UnityEngine;

public class fakeGrab_script : MonoBehaviour
{
    private Renderer r;
    public Transform linkedObj;
    public Transform father;

    private bool dropTried;

    // Use this for initialization
    void Start()
    {
        r = GetComponent<Renderer>();
        Color c = linkedObj.GetComponent<Renderer>().material.color;
        c.a = 0.5f;
        r.material.color = c;

        r.material.SetTexture("_MainTex", linkedObj.GetComponent<Renderer>().material.GetTexture("_MainTex"));
    }

    /// <summary>
    /// Re-enabling clears dropTried so a new grab can be released again.
    /// </summary>
    private void OnEnable()
    {
        dropTried = false;
    }

    void Update()
    {
        if (r.isVisible)
        {
            if (Input.GetButton("yButton") && !linkedObj.GetComponent<Renderer>().isVisible && !dropTried)
            {
                checkFall();
                dropTried = true;
            }
        }
    }

    void checkFall()
    {
        if (!onGround())
        {
            linkedObj.transform.position = transform.position;
            linkedObj.transform.parent = father;

            GameObject.Find("Player").transform.GetChild(0).GetComponent<Animator>().SetBool("isGrabbing", false);

            gameObject.SetActive(false);
        }
    }

    bool onGround()
    {
        // The mask 1 << 8 limits the line to layer 8; it runs straight down 5 units from this
        // position.
        bool hit = Physics.Linecast(transform.position, new Vector3(transform.position.x, transform.position.y - 5, transform.position.z), 1 << 8);
        if (hit)
            return true;
        else
            return false;
    }
}
