/*
 * Makes a copy of the player's pose. Start reaches twelve bones under the Player object by fixed
 * child-index paths. After that, every physics step copies the player's rotation and each bone's
 * local rotation and position onto the matching entry of bones.
 */
using UnityEngine;

public class ghost_script : MonoBehaviour
{
    private Transform player;

    public Renderer[] renderers;

    public Transform[] bones = new Transform[12];
    public Transform[] playerBones = new Transform[12];

	// Use this for initialization
	void Start ()
    {
        player = GameObject.Find("Player").transform;
        // These index paths must match the player's hierarchy; a reordered hierarchy maps the
        // wrong bones, and a missing child throws.
        playerBones[ 0] = player.GetChild(0).transform;
        playerBones[ 1] = playerBones[0].GetChild(0);
        playerBones[ 2] = playerBones[1].GetChild(0);
        playerBones[ 3] = playerBones[0].GetChild(1);
        playerBones[ 4] = playerBones[3].GetChild(0);
        playerBones[ 5] = playerBones[0].GetChild(2);
        playerBones[ 6] = playerBones[5].GetChild(1);
        playerBones[ 7] = playerBones[6].GetChild(2);
        playerBones[ 8] = playerBones[6].GetChild(5);
        playerBones[ 9] = playerBones[8].GetChild(0);
        playerBones[10] = playerBones[6].GetChild(6);
        playerBones[11] = playerBones[10].GetChild(0);

        updateBones();
	}

	void FixedUpdate ()
    {
        updateBones();
	}

    void updateBones()
    {
        transform.rotation = player.rotation;
        // The loop runs over bones.Length, so bones must not have more entries than the twelve
        // filled in playerBones.
        for (int i = 0; i < bones.Length; i++)
        {
            bones[i].transform.localRotation = playerBones[i].transform.localRotation;
            bones[i].transform.localPosition = playerBones[i].transform.localPosition;
        }
    }
}
