/*
 * Applies contact damage for a boss arm: when the object named "Player" enters its trigger, it
 * calls that player's setHealth with negated damage and recoil values, the position of the object
 * named "boss", and whether that boss was found at start.
 */
using UnityEngine;

public class Boss_Arm_script : MonoBehaviour {

    Transform directionRelative;

    public int damageValue;
    public int recoilValue;

    bool initialized = false;
    bool boss = false;

	void Start () {
        if (!initialized) {
            initialized = true;
            if (GameObject.Find("boss") != null) {
                directionRelative = GameObject.Find("boss").transform;
                boss = true;
            }
        }
	}
	
	void Update () {
		
	}

    void OnTriggerEnter(Collider c) {

        if (c.gameObject.name == "Player") {
            // Both values are passed negated, so a damageValue of 3 arrives at setHealth as -3.
            c.gameObject.GetComponent<player_move_script>().setHealth(-damageValue, -recoilValue, directionRelative.position, boss);
        }
    }
}
