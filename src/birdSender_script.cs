/*
 * Keeps its children hidden until a condition holds, then activates them on each physics step. In
 * build index 5 the condition is the current camera target being named "Socle CameraTargettable
 * (13)". In any other scene it is the lightBeam's moveLight_script index equalling this object's
 * index.
 */
using UnityEngine;

public class birdSender_script : MonoBehaviour 
{
    public int index;
    GameObject lightBeam;

	void Start () 
	{
        lightBeam = GameObject.Find("lightBeam");

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

	void FixedUpdate () 
	{
      
        // With no children left the sender destroys itself; Destroy takes effect after the current
        // frame's updates, so the checks below still run this step.
        if(transform.childCount == 0)
        {
            Destroy(gameObject);
        }

        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 5)
        {
            if (sceneData.currentCameraTarget != null)
            {
                if (sceneData.currentCameraTarget.name == "Socle CameraTargettable (13)")
                {
                    for (int i = 0; i < transform.childCount; i++)
                    {
                        transform.GetChild(i).gameObject.SetActive(true);
                    }
                }
            }
        }
        else
        {
            if (index == lightBeam.GetComponent<moveLight_script>().index)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.SetActive(true);
                }
            }
        }
	}
}
