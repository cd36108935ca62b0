/*
 * Damages the Player on trigger contact through player_move_script.setHealth, passing damage,
 * recoil, a reference position and a flag saying whether the hit still counts as from its origin.
 * For the first half second the position is the boss's, when a boss exists, and afterwards the
 * spike's own. A spike under a parent named "Spikes" that starts within 8 units of the player is
 * destroyed instead of shown.
 */
using UnityEngine;

public class spike_damage_script : MonoBehaviour {
    Transform directionRelative;
    public int damageValue;
    public int recoilValue;

    bool damageOrigin;

    void Start () {
        if (GameObject.Find("boss") != null)
        {
            directionRelative = GameObject.Find("boss").transform;
        }

        damageOrigin = true;

        if(transform.parent.gameObject.name == "Spikes")
        {
            float dist = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(sceneData.playerPos.x, sceneData.playerPos.z));

            if(dist < 8) 
            { 
                Destroy(gameObject);
            }
            else{
                transform.GetChild(0).gameObject.SetActive(true);
            }
        }
        else
        {
            transform.GetChild(0).gameObject.SetActive(true);
        }

        Invoke("damageOriginSwitch", 0.5f);
    }
    
    /// <summary>
    /// Called 0.5 s after Start through Invoke by name, so renaming it breaks the switch.
    /// </summary>
    void damageOriginSwitch()
    {
        damageOrigin = false;
        directionRelative = transform;
    }

    void Update () {
	}

	void OnTriggerEnter (Collider c)
	{
        if (c.gameObject.name == "Player")
        {
            c.gameObject.GetComponent<player_move_script>().setHealth(-damageValue, -recoilValue, directionRelative.position, damageOrigin);
        }
    }
}
