/*
 * Prepares the listed objects for a sword hit while the light beam is not following its target:
 * Start sets their y to -5.95, and a trigger hit by an object named "sword" sends "activate" to
 * each one and plays the player's event animation. If the beam is following at start, the script
 * removes itself.
 */
using UnityEngine;

public class activateOtherCameraTargettable_script : MonoBehaviour {

    public GameObject[] cameraTargettable;
    Animator playerAnimator;

    void Start () {
        playerAnimator = GameObject.Find("Player").transform.GetChild(0).GetComponent<Animator>();

        if (!GameObject.Find("lightBeam").GetComponent<moveLight_script>().followingTarget) {
            for (int i = 0; i < cameraTargettable.Length; i++) {
                cameraTargettable[i].transform.position = new Vector3(cameraTargettable[i].transform.position.x, -5.95f, cameraTargettable[i].transform.position.z);
            }
        }
        else Destroy(GetComponent<activateOtherCameraTargettable_script>());
	}
	
	void Update () {
		
	}

    private void OnTriggerEnter(Collider c) {
        if (c.gameObject.name == "sword") {
            for (int i = 0; i < cameraTargettable.Length; i++) {
                cameraTargettable[i].SendMessage("activate");
                // Unity defers the component's destruction to the end of the frame, so the loop
                // still reaches every target. The animator calls repeat once per element.
                Destroy(GetComponent<activateOtherCameraTargettable_script>());
                playerAnimator.SetFloat("eventIndex", 0);
                playerAnimator.Play("player_events");
            }
        }
    }
}
