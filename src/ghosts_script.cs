using UnityEngine;

/// <summary>
/// Keeps this object at the player's position each frame, so its children move with the player.
/// </summary>
public class ghosts_script : MonoBehaviour
{
    private Transform player;
    // Use this for initialization
    void Start ()
    {
        player = GameObject.Find("Player").transform;
	}

    // Update is called once per frame
    void Update ()
    {
        transform.position = player.position;
    }
}
