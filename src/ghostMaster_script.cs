/*
 * Keeps this object on the player and lays out its first four children one screen width to the
 * left and right and two screen heights up and down along z. The sizes come from the main
 * orthographic camera. In the scene named "Level_7" the children are destroyed first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ghostMaster_script : MonoBehaviour
{
    private GameObject player;

    private Vector3 up;
    private Vector3 right;
    private Vector3 down;
    private Vector3 left;

    // Use this for initialization
    void Start()
    {
        player = GameObject.Find("Player");
        transform.position = player.transform.position;

        if (SceneManager.GetActiveScene().name == "Level_7")
        {
            int max = transform.childCount;
            for (int i = 0; i < max; i++)
            {
                // Destroy takes effect at the end of the frame, so placeGhosts below still finds
                // the children.
                Destroy(transform.GetChild(i).gameObject);
            }
        }

        placeGhosts();

    }

    void FixedUpdate()
    {
        transform.position = player.transform.position;
    }

    void placeGhosts()
    {
        // orthographicSize is half the view height; with size 5 and aspect 1.6, up lies 20 along z
        // and right lies 16 along x.
        float screenY = Camera.main.orthographicSize * 2;
        float screenX = screenY * Camera.main.aspect;

        up = new Vector3(0, 0, screenY * 2);
        right = new Vector3(screenX, 0, 0);
        down = new Vector3(0, 0, -screenY * 2);
        left = new Vector3(-screenX, 0, 0);

        transform.GetChild(0).transform.localPosition = up;
        transform.GetChild(1).transform.localPosition = right;
        transform.GetChild(2).transform.localPosition = down;
        transform.GetChild(3).transform.localPosition = left;
    }


}
