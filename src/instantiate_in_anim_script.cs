/*
 * Effect methods for the player's animated model. Start looks up scene objects by name and caches
 * them, and the other methods use those cached fields, so they depend on Start having run. The
 * methods spawn prefabs from go at offsets from this transform, drive the dash rings, trail, smoke
 * and light beam, and tint the emission of playerMat. That emission sits at a 0.7 grey baseline
 * and returns to it after a damage flash. The parent holds the Rigidbody and receives the damage
 * and cloth-reset messages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class instantiate_in_anim_script : MonoBehaviour
{
    private Transform player;
    public Material[] playerMat;
	public GameObject[] go;

    private Rigidbody rb;
    private GameObject smokeEmitter;
    private Color refColor;

    public Transform sword;
    private Transform lightBeam;

    private GameObject popUp;
    private GameObject dashTrail;
    private TrailRenderer dashTrail_TrailRenderer;
    private GameObject dashFx_00;
    private Renderer dashFx_00_renderer;
    private GameObject dashFx_01;
    private Renderer dashFx_01_renderer;

    private ParticleSystem landing_ParticleSys;


    // Use this for initialization
    void Start ()
    {
        player = GameObject.Find("Player").transform;
        // The Rigidbody sits on the parent, so this component must be on a child of the moving
        // body; its velocity places ghosts and gates the run smoke.
        rb = transform.parent.GetComponent<Rigidbody>();
        smokeEmitter = GameObject.Find("smokeEmitter");
		
		for (int i = 0; i < playerMat.Length; i++)
		{
			// Sets the 0.7 grey baseline that damageColor later fades back toward.
			playerMat[i].SetColor("_EmissionColor", new Color(0.7f,0.7f,0.7f));
		}
		
        // Falls back to lightBeamCube when there is no lightBeam object; if neither exists,
        // reading .transform throws.
        if(GameObject.Find("lightBeam") != null)
        {
            lightBeam = GameObject.Find("lightBeam").transform;
        }
        else
        {
            lightBeam = GameObject.Find("lightBeamCube").transform;
        }

        dashTrail = GameObject.Find("player_trail");
        dashTrail_TrailRenderer = dashTrail.GetComponent<TrailRenderer>();
        
        dashFx_00 = GameObject.Find("dashFx_00");
        dashFx_00_renderer = dashFx_00.GetComponent<Renderer>();
        // Both rings are found and cached before being hidden, because GameObject.Find does not
        // return inactive objects.
        dashFx_00.SetActive(false);
        
        dashFx_01 = GameObject.Find("dashFx_01");
        dashFx_01_renderer = dashFx_01.GetComponent<Renderer>();
        dashFx_01.SetActive(false);

        popUp = GameObject.Find("PopUp");

        landing_ParticleSys = GameObject.Find("Particle_System_Landing").GetComponent<ParticleSystem>();
        // The system plays with emission off, so emitDyingParticles only has to toggle emission.
        landing_ParticleSys.Play();
        var em = landing_ParticleSys.emission;
        em.enabled = false;
    }

    void parentDashTrail()
    {
        // The trail follows the player 3 units below for 0.356 seconds, then is parented to PopUp
        // so it stays behind instead of moving with the player.
        dashTrail.transform.parent = player;
        dashTrail.transform.localPosition = new Vector3(0,-3,0);
        dashTrail_TrailRenderer.enabled = true;
        StartCoroutine(unparentTrail());
    }
    IEnumerator unparentTrail()
    {
        yield return new WaitForSeconds(0.356f);
        dashTrail.transform.parent = popUp.transform;
    }
    
    void InstantiateImpactInAnim()
    {
		Vector3 pos = new Vector3(transform.position.x, transform.position.y-1.5f, transform.position.z);
		Instantiate(go[0], pos, transform.rotation);
    }

    void InstantiateGhost(float f)
	{
        // The ghost goes one unit back along the velocity direction and one unit up. For example,
        // velocity (4,0,3) gives dir (0.8,0,0.6), which shifts x by -0.8 and z by -0.6. At zero
        // velocity the ghost sits straight above. f sets its starting tint alpha.
        Vector3 dir = rb.velocity.normalized;
		Vector3 pos = new Vector3(transform.position.x-dir.x, transform.position.y+1.0f, transform.position.z-dir.z);
		GameObject clone = Instantiate(go[1], pos, transform.rotation);
        Renderer r = clone.GetComponent<Renderer>();
        Color c = r.material.GetColor("_TintColor");
        c.a = f;
        r.material.SetColor("_TintColor", c);
    }

    void InstantiateSmokeDash()
    {
        Vector3 pos = new Vector3(transform.position.x, transform.position.y-2, transform.position.z);
        dashFx_00.SetActive(true);
        // Every dash resets both rings to alpha 0.6 and to scales 2.5 and 2.2, so a new dash
        // restarts the fade.
        dashFx_00_renderer.material.SetColor("_TintColor", new Color(255,255,255,0.6f));
        dashFx_00.transform.position = pos;
        dashFx_00.transform.eulerAngles = new Vector3(90, transform.eulerAngles.y, 0);

        dashFx_01.SetActive(true);
        dashFx_01_renderer.material.SetColor("_TintColor", new Color(255,255,255,0.6f));
        dashFx_01.transform.position = pos;
        dashFx_01.transform.eulerAngles = new Vector3(90, transform.eulerAngles.y, 0);

        dashFx_00_renderer.transform.localScale = new Vector3(2.5f,2.5f,2.5f);
        dashFx_01_renderer.transform.localScale = new Vector3(2.2f,2.2f,2.2f);
        StartCoroutine(fadeDashFx());
    }
    IEnumerator fadeDashFx()
    {
        // Starting from 0.6, dashFx_00 loses 0.09 per frame and reaches -0.03 after 7 frames,
        // which ends the loop. By then dashFx_01 is near -0.31 and dashFx_00 has grown by 1.2^7,
        // about 3.6 times. The rings stay active afterwards.
        while(dashFx_00_renderer.material.GetColor("_TintColor").a > 0)
        {
            // Each ring fades from its own color; the loop stops on dashFx_00's alpha.
            Color c1 = dashFx_00_renderer.material.GetColor("_TintColor");
            Color c2 = dashFx_01_renderer.material.GetColor("_TintColor");
            c1.a -= 0.09f;
            c2.a -= 0.13f;
            dashFx_00_renderer.material.SetColor("_TintColor", c1);
            dashFx_01_renderer.material.SetColor("_TintColor", c2);
            dashFx_00_renderer.transform.localScale *= 1.2f;
            dashFx_01_renderer.transform.localScale *= 1.1f;
            yield return null;
        }
        yield break;
    }

    void resetCloth()
    {
        transform.parent.SendMessage("startCoroutineResetCloth");
    }

    void emitLandingSmoke()
    {
		// Moves the shared smoke emitter 1.2 units below and triggers it; the emitter uses
		// whatever intensity it currently holds.
		Vector3 pos = new Vector3(transform.position.x, transform.position.y-1.2f, transform.position.z);
		smokeEmitter.transform.position = pos;
		smokeEmitter.SendMessage("emitSmokes");
    }

	void InstantiateExclamationMark()
	{
		Vector3 pos = new Vector3(transform.position.x, transform.position.y+5.0f, transform.position.z);
		Instantiate(go[3], pos, transform.rotation);
	}

    void InstantiateRunSmoke()
    {
        // Spawns five go[4] puffs scattered within ±0.5 on x and z, placed 1.8 units below (0.5 ×
        // 3.6) and laid flat by the 90-degree x rotation.
        for (int i = 0; i < 5; i++)
        {
            float range = 0.5f;
			Vector3 pos = new Vector3(transform.position.x + (Random.Range(-range,range)), transform.position.y - (range*3.6f), transform.position.z + (Random.Range(-range,range)));
			GameObject clone = Instantiate(go[4], pos, Quaternion.identity);
            clone.transform.eulerAngles = new Vector3(90, 0, 0);
        }
    }

    void damageMaterialBright(float f)
    {
		// No flash while the player is dead.
		if(sceneData.playerHealth <= 0)
		{
			return;
		}
        for (int i = 0; i < playerMat.Length; i++)
        {
            playerMat[i].SetColor("_EmissionColor", new Color(f,f,f));
            StartCoroutine(damageColor());
        }
    }
    IEnumerator damageColor()
    {
        if (sceneData.playerHealth <= 0)
        {
            yield break;
        }
        Color c = playerMat[0].GetColor("_EmissionColor");
        float inc = 0.0f;
        // Only playerMat[0]'s red channel is read. On frame n the lerp factor is 0.0125 × (n−1),
        // so it reaches 1 by frame 81 and lands the color on 0.7. The loop is skipped when f is
        // 0.7 or less.
        while(c.r > 0.7f)
        {
            c = Color.Lerp(c, new Color(0.7f,0.7f,0.7f), inc);
			for (int i = 0; i < playerMat.Length; i++)
			{
				playerMat[i].SetColor("_EmissionColor", c);
			}
            inc += 0.0125f;
            yield return null;
        }        
        yield break;
    }

	void activeDeadMenu()
	{
		// Invoke calls displayDeadMenu by name after five seconds.
		Invoke("displayDeadMenu", 5.0f);
	}
	void displayDeadMenu()
	{
		// Outside Level_7 the second child of menu is always shown. In Level_7 it is shown only
		// when the boss's fightStep is zero or less.
		if(SceneManager.GetActiveScene().name != "Level_7")
		{
			GameObject.Find("menu").transform.GetChild(1).gameObject.SetActive(true);
		}
		else if(GameObject.Find("boss").GetComponent<Boss_script>().fightStep <= 0)
		{
			GameObject.Find("menu").transform.GetChild(1).gameObject.SetActive(true);
		}
	}

	void materialToWhite()
	{
		StartCoroutine(materialToWhiteCor());
	}
	IEnumerator materialToWhiteCor()
	{
		Color c = playerMat[0].GetColor("_EmissionColor");

		// Each frame moves the emission a small fraction of the way toward 150.
		while (c.r < 150)
		{
			c = Color.Lerp(c, new Color(150,150,150,0), Time.deltaTime * 0.005f);
			for (int i = 0; i < playerMat.Length; i++)
			{
				playerMat[i].SetColor("_EmissionColor", c);
			}
			yield return null;
		}
	}

	void instantiateArrow()
	{
		// Spawns the go[5] arrow three units behind the position of a fixed child path.
		Vector3 pos = transform.GetChild(2).GetChild(1).GetChild(5).position - (transform.forward*3);
		Instantiate(go[5], pos, transform.rotation);
	}
	
	void startCoroutineRunSmoke()
	{
		StartCoroutine(routineRunSmoke());
	}
	IEnumerator routineRunSmoke()
	{
		// Spawns a puff set every 0.1 s while speed stays above 10 and bButton is held, and stops
		// at the first check that fails.
		while((rb.velocity.magnitude > 10) && Input.GetButton("bButton"))
		{
			InstantiateRunSmoke();
			yield return new WaitForSeconds(0.1f);
		}
	}

	void turnLightBeamOn()
	{
        // The beam parts are enabled only in levels other than Level_1 and Level_7.
        if(SceneManager.GetActiveScene().name != "Level_1")
        {
            if(SceneManager.GetActiveScene().name != "Level_7")
            {
                lightBeam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled = true;
                lightBeam.transform.GetChild(1).gameObject.SetActive(true);
                print("turnLightBeamOn done @ frame " + Time.frameCount);
            }
        }
    }

    void dyingParticle()
    {
        StartCoroutine(emitDyingParticles());
    }
    IEnumerator emitDyingParticles()
    {
        // Turns emission on for 0.3 seconds, then off again.
        var em = landing_ParticleSys.emission;
        em.enabled = true;
        yield return new WaitForSeconds(0.3f);
        em.enabled = false;
    }

	public void hl_damage()
	{
		transform.parent.SendMessage("damage");		
	}
}
