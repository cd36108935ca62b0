/*
 * Hides every child at start and shows them all while an object named "Main Camera" is inside this
 * trigger; with no children the object destroys itself whenever the children are toggled.
 */
using UnityEngine;

public class ButterFly_Master_Script : MonoBehaviour 
{
	void Start () 
    {
        ChangeChildrenState(false);
	}

    void ChangeChildrenState(bool b)
    {
        int childCount = transform.childCount;

        if(childCount == 0)
        {
            Destroy(gameObject);
        }


        for (int i = 0; i < childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(b);
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.name == "Main Camera")
        {
            ChangeChildrenState(true);
        }
    }

    void OnTriggerExit(Collider coll)
    {
        // An object named birdSender keeps its children visible after the camera leaves.
        if (coll.gameObject.name == "Main Camera" && gameObject.name != "birdSender")
        {
            ChangeChildrenState(false);
        }
    }
}
