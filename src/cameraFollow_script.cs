/*
 * Keeps the camera trailing its target 68 units behind on z while holding its own height, and adds
 * a decaying sideways shake. Once the end of the level is reached, it orbits around the last child
 * of the "Path" object instead. Each fixed step it publishes its movement in
 * sceneData.cameraSpeed, which the parallax decor reads. It also fades the music and plays the
 * end-level sound. Outside Level_7 it attaches collider_outOfScreen_script to colliders on chosen
 * layers and enables its own collider only after half a second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class cameraFollow_script : MonoBehaviour {

    public Transform target;
    float quake;
    float rotateSpeed;

    AudioSource audioSource;
    AudioSource audioSourceEndSound;

    Transform lastSocle;
    Vector3 lastPosition;

    public AudioClip endLevelSound;
    Collider coll;


	// Use this for initialization
	void Start () {
        transform.GetChild(4).gameObject.SetActive(true);
        transform.GetChild(3).GetChild(0).gameObject.SetActive(true);
        Application.targetFrameRate = 60;


        Cursor.visible = false;
		
		if (Input.GetJoystickNames().Length == 0)
			Debug.LogWarning ("No controller detected");

        //gestion du son
        audioSource = GetComponent<AudioSource>();
        audioSourceEndSound = transform.GetChild(0).GetComponent<AudioSource>();
        if (sceneData.music)
        {
            audioSource.enabled = true;
        }else
        {
            audioSource.enabled = false;
        }
        //on positionne la camera pres de la cible
        Vector3 targetPosition =new Vector3(target.position.x, transform.position.y, target.position.z-68);
        transform.position = targetPosition;
        // Seeding lastPosition here makes the first cameraSpeed measured in FixedUpdate reflect
        // real movement, not the jump onto the target.
        lastPosition = transform.position;

        //on recherche le dernier path
        if (GameObject.Find("Path") != null)
        {
            int LastSocleIndex = GameObject.Find("Path").transform.childCount;
            // The last child of Path is the pivot for the end-of-level orbit in Update.
            lastSocle = GameObject.Find("Path").transform.GetChild(LastSocleIndex-1);
        }

        sceneData.endOfLevelReached = false;

        if (SceneManager.GetActiveScene().name == "Level_7")
        {
            target = GameObject.Find("Player").transform;
            Destroy(GetComponent<Collider>());
        }
        else
        {
            // coll is assigned just below, well before this delayed call runs half a second later,
            // so the collider starts disabled and switches on then.
            Invoke("activeCollider", 0.5f);
            addOutOfScreenColliderTo();
            coll = GetComponent<Collider>();
            coll.enabled = false;
        }

	}

    void Update()
    {
        //debug
        if (sceneData.cheatActivated)
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                if (Time.timeScale == 1)
                {
                    Time.timeScale = 0;
                }else
                {
                    Time.timeScale = 1;
                }
            }
        }

        //effect de camera shake
        if (!sceneData.endOfLevelReached)
        {
            goToTarget();
            // Quake drops by 0.025 per frame, so setQuake(0.5) shakes for about twenty frames;
            // goToTarget runs first each frame and pulls the camera back from the previous jitter.
            if (quake > 0.01f)
            {
                quake -= 0.025f;
                Vector3 pos = transform.position;
                pos.x = transform.position.x + Random.Range(-quake, quake);
                transform.position = pos;
            }else
            {
                quake = 0;
            }
        }

        //effet de rotation
        if (sceneData.endOfLevelReached)
        {
            // The orbit speed grows by 0.05 degrees per second every frame, so the spin keeps
            // accelerating.
            rotateSpeed += 0.05f;
            transform.RotateAround(lastSocle.position, Vector3.down, rotateSpeed * Time.deltaTime);
        }
    }

	void FixedUpdate () 
	{ 
        // This is the displacement per fixed step, not per second.
        sceneData.cameraSpeed = transform.position - lastPosition;
        lastPosition = transform.position;
    }

    void setQuake(float f)
    {
        quake = f;
    }

    public void setTarget(Transform t)
    {
        target = t;
    }

    void turnSound(float f)
    {
        //si la time scale est a 0 (dans les menu par exemple on ne fait pas le fade
        if (Time.timeScale == 0)
        {
            // At a time scale of zero, Time.deltaTime is zero, so fadeSound would never advance;
            // the volume is set at once instead.
            audioSource.volume = f;
        }
        else
        {
            StartCoroutine(fadeSound(f));
        }
    }

    IEnumerator fadeSound(float t)
    {
        float v = audioSource.volume;
        while (v != t)
        {
            // MoveTowards lands exactly on t, which ends the loop; at 0.15 per second, a fade from
            // 1 to 0 takes about 6.7 seconds.
            v = Mathf.MoveTowards(v, t, Time.deltaTime * 0.15f);
            audioSource.volume = v;
            yield return null;
        }
    }

    void goToTarget()
    {
        float distanceEntreLeTarget = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(target.position.x, target.position.z-68));
        // Distance is measured in the x-z plane only; under 0.05 the camera snaps into place,
        // otherwise it closes deltaTime × 2 of the gap each frame, about 3% at 60 frames per
        // second.
        if (distanceEntreLeTarget < 0.05f)
        {
            transform.position = new Vector3(target.position.x, transform.position.y, target.position.z - 68);
        }else
        {
            Vector3 targetPosition = new Vector3(target.position.x, transform.position.y, target.position.z - 68);
            transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * 2);
        }
    }

    void playEndLevelSound()
    {
        StartCoroutine(fadeSound(0f));
        audioSourceEndSound.clip = endLevelSound;
        audioSourceEndSound.Play();
    }

    void addOutOfScreenColliderTo()
    {
        Collider[] allScene = FindObjectsOfType<Collider>();
        for (int i = 0; i < allScene.Length; i++)
        {
            int currentLayer = allScene[i].gameObject.layer;
            if (currentLayer == 14 | currentLayer==18 | currentLayer==16 | currentLayer == 13 | currentLayer==23 | currentLayer==27 | currentLayer==20 | currentLayer == 8)
            {
                // The check keeps a collider from getting a second copy of the component.
                if(allScene[i].gameObject.GetComponent<collider_outOfScreen_script>() == null)
                    allScene[i].gameObject.AddComponent<collider_outOfScreen_script>();
            }
        }
    }

    void activeCollider()
    {
        coll.enabled = true;
    }
}
