/*
 * When this object is on layer 14 and the player is within 10 units on x and z, it toggles the
 * light beam's following. If the beam was following, it stops, is sent "goTo" with the parent's
 * name as an integer, and becomes the camera target; otherwise following is turned on. Either way
 * the component removes itself, so the switch fires once.
 */
using UnityEngine;

public class socle_followingTargetSwitch : MonoBehaviour {

    GameObject lightBeam;

    void Start() {
        lightBeam = GameObject.Find("lightBeam");
    }

    void FixedUpdate() {

        if (gameObject.layer == 14) {
            Vector2 pPos = new Vector2(sceneData.playerPos.x, sceneData.playerPos.z);
            Vector2 oPos = new Vector2(transform.position.x, transform.position.z);
            float distance = Vector2.Distance(pPos, oPos);

            if (distance < 10) {
                if (lightBeam.GetComponent<moveLight_script>().followingTarget) {
                    lightBeam.GetComponent<moveLight_script>().followingTarget = false;

                    // The parent's name must be an integer string such as "3", otherwise int.Parse
                    // throws a FormatException.
                    int name = int.Parse(transform.parent.gameObject.name);

                    lightBeam.SendMessage("goTo", name);
                    Camera.main.GetComponent<cameraFollow_script>().setTarget(lightBeam.transform);
                    Destroy(gameObject.GetComponent<socle_followingTargetSwitch>());
                }
                else {
                    lightBeam.GetComponent<moveLight_script>().followingTarget = true;
                    Destroy(gameObject.GetComponent<socle_followingTargetSwitch>());
                }
            }
        }

    }
}
