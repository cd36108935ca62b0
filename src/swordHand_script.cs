/*
 * Handles sword hits. On trigger entry it raycasts from the player on the collider's layer, first
 * along world forward and then toward the collider. The shatter particles and the PopUp impact go
 * to the hit point, and a random sound plays. For the listed layers on objects not tagged
 * destroyable, it plays a player event animation. For cameraTargettable objects it also points the
 * camera and the light beam at the object.
 */
using UnityEngine;

public class swordHand_script : MonoBehaviour {

	private ParticleSystem			shatter;
	private GameObject				player;
    private GameObject              lightBeam;
	private AudioSource				audioSource;
	public	AudioClip[]				sounds;
	private GameObject				swordImpact;
	// Use this for initialization
	void Start () {
		shatter = GameObject.Find("swordShatter").GetComponent<ParticleSystem>();
		player = GameObject.Find("Player");
        lightBeam = GameObject.Find("lightBeam");
		audioSource = GetComponent<AudioSource>();
		swordImpact = GameObject.Find("PopUp").transform.GetChild(0).gameObject;
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnTriggerEnter(Collider c)
	{
		RaycastHit hit;
		bool retVal = Physics.Raycast(player.transform.position, Vector3.forward, out hit, 10.0f, 1 << c.gameObject.layer);
		if(!retVal)
			retVal = Physics.Raycast(player.transform.position, c.transform.position-player.transform.position, out hit, 10.0f, 1 << c.gameObject.layer);

		// hit.point stays zero when both rays miss, so zero means no hit and the effects go two
		// units in front of the player.
		if(hit.point != Vector3.zero)
		{
			shatter.transform.position = hit.point;
			swordImpact.transform.position = hit.point;
		}
		else
		{
			shatter.transform.position = player.transform.position + player.transform.forward*2;
			swordImpact.transform.position = player.transform.position + player.transform.forward*2;
		}
		swordImpact.transform.LookAt(player.transform.position);
		shatter.Play();
		swordImpact.gameObject.SetActive(true);

		int layer = c.gameObject.layer;
		// Only layers 13, 14, 20 and 23 trigger the reaction.
		bool hitTrigger = layer == 23 || layer == 14 || layer == 13 || layer == 20;

		// The integer Random.Range excludes its upper bound, so indices 0–3 are used and sounds
		// needs at least four clips.
		audioSource.clip = sounds[ Random.Range(0, 4)];
		audioSource.Play();
		if(hitTrigger && c.gameObject.tag != "destroyable")
		{
			player.GetComponent<player_move_script>().playEventAnim(4, -10);
            if (c.gameObject.tag == "cameraTargettable")
            {
                // followingTarget is turned on before goToTransform is called.
                if (!lightBeam.GetComponent<moveLight_script>().followingTarget)
                {
                    lightBeam.GetComponent<moveLight_script>().followingTarget = true;
                }
                Camera.main.GetComponent<cameraFollow_script>().target = c.transform;
                lightBeam.GetComponent<moveLight_script>().goToTransform(c.transform);
            }
        }
	}
}
