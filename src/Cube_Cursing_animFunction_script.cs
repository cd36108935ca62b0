/*
 * Public hooks: shake forwards an amount to the main camera's setQuake handler, and playerDown
 * hides Player and stops its death particle emitter.
 */
using UnityEngine;

public class Cube_Cursing_animFunction_script : MonoBehaviour {

	void Start () {
		
	}

	void Update () {
		
	}

    public void shake(float f)
    {
        Camera.main.SendMessage("setQuake", f);
    }

    public void playerDown()
    {
        GameObject.Find("Player").SetActive(false);
        GameObject.Find("PlayerDead_particle_emitter").GetComponent<ParticleSystem>().Stop();
    }
}
