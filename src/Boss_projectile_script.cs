/*
 * Damages the object named "Player" on trigger contact, passing negated damage and recoil, this
 * projectile's position, and a boss flag of true to setHealth.
 */
using UnityEngine;

public class Boss_projectile_script : MonoBehaviour {

    public int damageValue;
    public int recoilValue;

    void Start() {

    }
 
    void OnTriggerEnter(Collider c) {

        if (c.gameObject.name == "Player") {
            c.gameObject.GetComponent<player_move_script>().setHealth(-damageValue, -recoilValue, transform.position, true);
        }
    }
}
