/*
 * Shows a control hint while the player is within 12 units on the horizontal plane and hides it
 * when farther away. The controller sprite is swapped in if any joystick is connected. Pressing
 * yButton dismisses the hint permanently.
 */
using UnityEngine;

public class control_info_popUp : MonoBehaviour
{
    Animator popUp_anim;
    public Sprite Controller_Sprite;
    Transform player;

    Vector3 startPos;
    bool popUp_off;

    void Start()
    {
        popUp_anim = transform.GetChild(0).GetComponent<Animator>();
        player = GameObject.Find("Player").transform;
        startPos = transform.position;

        if(Input.GetJoystickNames().Length != 0)
        {
            transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = Controller_Sprite;
        }
    }

    void Update ()
    {
        if(Input.GetButtonUp("yButton"))
        {
            // Dismissal counts only once this object has moved from its start position; the hint
            // child and this component are destroyed 0.5 s after isTriggered is cleared.
            if (transform.position != startPos)
            {
                popUp_anim.SetBool("isTriggered", false);
                popUp_off = true;
                Destroy(transform.GetChild(0).gameObject, 0.5f);
                Destroy(GetComponent<control_info_popUp>(), 0.5f);
            }
        }

        if (!popUp_off)
        {
            float dist = Vector2.Distance(new Vector2(player.position.x, player.position.z), new Vector2(transform.position.x, transform.position.z));
            // At a distance of exactly 12 neither branch fires and the animator state is left as
            // it is.
            if (dist < 12 && !popUp_anim.GetBool("isTriggered"))
            {
                popUp_anim.SetBool("isTriggered", true);
            }
            else if (dist > 12 && popUp_anim.GetBool("isTriggered"))
            {
                popUp_anim.SetBool("isTriggered", false);
            }
        }
    }
}
