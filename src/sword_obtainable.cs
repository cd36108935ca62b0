/*
 * A bobbing sword pickup. If the light beam is not already following a target, the socle is
 * lowered to y -5.95; otherwise the pickup destroys itself. On first contact with the object named
 * "Player", on either entering or staying in the trigger, it grants the sword, removes the bow,
 * hides its own mesh and shows its first three children. On the following physics step it sends
 * "activate" to the socle and destroys itself.
 */
using UnityEngine;

public class sword_obtainable : MonoBehaviour
{
    private bool triggered;
    private bool beamHandedOver;
    public GameObject socle;

    private GameObject lightBeam;

    // Use this for initialization
    void Start()
    {
        lightBeam = GameObject.Find("lightBeam");

        if (!lightBeam.GetComponent<moveLight_script>().followingTarget)
        {
            socle.transform.position = new Vector3(socle.transform.position.x, -5.95f, socle.transform.position.z);
            triggered = false;
        }
        else
            Destroy(this.gameObject);
    }

    void FixedUpdate()
    {
        // beamHandedOver makes this hand-off to the beam happen only once.
        if (sceneData.currentIndexPath == 3 && !beamHandedOver)
        {
            // Runs when sceneData.currentIndexPath equals 3 and switches the beam into follow
            // mode.
            lightBeam.GetComponent<moveLight_script>().followingTarget = true;
            beamHandedOver = true;
        }

        // The height ping-pongs between 0 and 3 with game time.
        transform.position = new Vector3(transform.position.x, Mathf.PingPong(Time.time, 3), transform.position.z);

        if (triggered)
        {
            socle.SendMessage("activate");
            Destroy(this.gameObject);
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        trigger(coll);
    }

    void trigger(Collider coll)
    {
        // The triggered check keeps the stay callback from granting the sword again.
        if (coll.gameObject.name == "Player" && !triggered)
        {
            coll.gameObject.GetComponent<player_move_script>().hasSword = true;
            coll.gameObject.SendMessage("ActivateSword");

            coll.gameObject.GetComponent<player_move_script>().hasBow = false;

            gameObject.GetComponent<Renderer>().enabled = false;
            for (int i = 0; i < 3; i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }

            triggered = true;
        }
    }

    void OnTriggerStay(Collider coll)
    {
        trigger(coll);
    }
}
