using UnityEngine;

/// <summary>
/// Added by the camera to scenery colliders. While the collider is off screen, outside the camera's
/// trigger, the player's collider ignores it.
/// </summary>
public class collider_outOfScreen_script : MonoBehaviour {

    Collider c;

    void Start () {
        c = GetComponent<Collider>();
        setOutOfScreen(true);
    }

    void OnTriggerEnter (Collider coll) {
        if (coll.gameObject.name == "Main Camera")
            setOutOfScreen(false);
    }

    void OnTriggerExit (Collider coll) {
        if (coll.gameObject.name == "Main Camera")
            setOutOfScreen(true);
    }

    void setOutOfScreen (bool b) {
        Physics.IgnoreCollision(c, sceneData.playerCollider, b);
    }
}
