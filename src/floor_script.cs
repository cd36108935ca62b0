/*
 * With ExecuteInEditMode, this repositions the "floorAndDecor" objects found at Start every frame,
 * in the editor as well as in play. Layer 13 objects are raised by half their bounds height; layer
 * 8 objects are sunk by the same amount and given groundMat.
 */
using UnityEngine;

[ExecuteInEditMode]
public class floor_script : MonoBehaviour {

    GameObject[] g;
    public Material groundMat;

    // Use this for initialization
    void Start () {
        g = GameObject.FindGameObjectsWithTag("floorAndDecor"); 	
	}
	
	// Update is called once per frame
	void Update () {
        replaceObj();
    }

    void replaceObj()
    {
        for (int i = 0; i < g.Length; i++)
        {
            if(g[i].layer == 13)
            {
                // With a centered pivot, an object 2 units tall moves to y 1, so its base rests on
                // y 0.
                g[i].transform.position = new Vector3(g[i].transform.position.x, g[i].GetComponent<Renderer>().bounds.size.y * 0.5f, g[i].transform.position.z);
            }else if (g[i].layer == 8)
            {
                g[i].transform.position = new Vector3(g[i].transform.position.x, g[i].GetComponent<Renderer>().bounds.size.y * -0.5f, g[i].transform.position.z);
                g[i].GetComponent<Renderer>().material = groundMat;
            }
        }
    }
}
