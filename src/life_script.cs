/*
 * Spins a pickup and, when an object named "Player" enters its trigger, passes 10 to the player's
 * setHealth, brightens its first child, plays a sound and hides itself.
 */
using UnityEngine;

public class life_script : MonoBehaviour {
    // Use this for initialization
    AudioSource audioSource;
	void Start () {
		audioSource = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
        Vector3 cur_eulerAngles = transform.eulerAngles;
        // Subtracts one degree of z rotation per frame, so the spin speed depends on frame rate.
        cur_eulerAngles += Vector3.back * 1f;
        transform.eulerAngles = cur_eulerAngles;
	}
    void OnTriggerEnter(Collider coll)
    {
        // Picked up by the player.
        if (coll.gameObject.name == "Player")
        {
            coll.gameObject.GetComponent<player_move_script>().setHealth(10,0,Vector3.zero,false);
            coll.gameObject.transform.GetChild(0).SendMessage("damageMaterialBright", 10f);
            audioSource.Play();
            // Removing components rather than the object lets the sound finish, and dropping the
            // collider blocks repeat pickups.
            Destroy(GetComponent<MeshRenderer>());
            Destroy(GetComponent<BoxCollider>());
            Destroy(transform.parent.GetComponent<MeshRenderer>());
        }
    }
}
