/*
 * Runs a boss enemy whose behaviour is picked each frame from the Animator's current state and a
 * fightStep phase counter. Update caches the state hash and the player's flattened angle and
 * distance, and stateHandler and every coroutine here read those cached values. Hits on layer 17
 * from behind advance fightStep until death at step 5, while front hits make the boss block.
 * Coroutines run the charge, the intro cinematic, the recovery, turning and the alert fade. Public
 * methods such as the sound and particle ones have no caller in this class and are left for
 * outside callers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using HighlightingSystem;
public class Boss_script : MonoBehaviour
{
	private Animator anim;
	private AudioSource audioSource;
	private AudioSource particleFeet_audioSource;
	private Transform Neck;
	private Transform Head;
	private Vector3 targetDir;
	private Vector3 Head_startPosition;
	private Vector3 attackDir;
	private Vector3 deathPos;
	private Vector3 startPos;
	private Quaternion Head_startRotation;
	/// <summary>
	/// Full-path hash of the base-layer state, refreshed in Update before stateHandler runs and
	/// compared with the hashes below; coroutines poll it each frame.
	/// </summary>
	private int currentState;
	private int lastState;
	/// <summary>
	/// Full-path hashes filled in Start with Animator.StringToHash, so they can be compared
	/// directly with fullPathHash.
	/// </summary>
	private int idleState;
	private int searchingState;
	private int protectState;
	private int damageState;
	private int attackState_0;
	private int attackState_1;
	private int attackState_2;
	private int attackState_3;
	private int dashingState;
	private int preRushState;
	private int rushingState;
	private int weakidleState;
	private int movingTowardsState;
	private int waitingForPlayerState;
	private int spikesInit_count;
	/// <summary>
	/// Phase counter: 0 before the intro, 1 to 4 during the fight, and 5 means dead. It is changed
	/// by hit, waitEndOfDamage, the curse branch in Update and the cheat key.
	/// </summary>
	public int fightStep;
	/// <summary>
	/// Angle in degrees (0 to 180) between the boss's forward and the flattened direction to the
	/// player; over 110 counts as a hit from behind.
	/// </summary>
	private float angle;
	private float distance;
	/// <summary>
	/// Per-frame world step of the lunges; set by attack and at the end of rushing, then decayed
	/// toward zero in stateHandler.
	/// </summary>
	private float attackSpeed;
	private float rushingSpeed;
	private float deathShakeIntensity;
	private Renderer exclamationMark;
	private Renderer exclamationMarkChild;
	/// <summary>
	/// Fixed slots: 0-1 damage, 2 alert, 3-5 swoosh, 6-8 protect hit, 9-11 spikes, 12 weak idle, 13
	/// dying, 14 charging, so at least 15 clips are needed. Integer Random.Range excludes its upper
	/// bound.
	/// </summary>
	public AudioClip[] sounds;
	private Color startColor;
	private bool isTurningOver;
	private bool waitEndOfDamageIsRunning;
	private bool exclamationFade;
	private bool startFlag;
	private bool shake_body;
	private ParticleSystem hit_ParticleSys;
	/// <summary>
	/// Front hits so far; in step 1 the boss only lunges after two of them.
	/// </summary>
	private int frontHit_count;
	/// <summary>
	/// Frame numbers (Time.frameCount) of each move's last use, so every cooldown here counts
	/// frames, not seconds.
	/// </summary>
	private int attack0_Cooldown_timer;
	private int attack3_Cooldown_timer;
	private int attack2_Cooldown_timer;
	private int rushing_Cooldown_timer;
	/// <summary>
	/// Handle of the running charge; while it is non-null stateHandler starts no new charge. It is
	/// cleared by rushing itself or by the damage branch.
	/// </summary>
	private IEnumerator rushingCoroutine;
	private Transform projectiles_Pool;
	private Transform spikeParent;
	public GameObject spike;
	public AudioClip bossCurse_clip;
	private GameObject player;
	private GameObject lightBeam;
	private Camera mainCamera;
	/// <summary>
	/// True only in the scene named Level_7, which enables the intro door, the curse scene and the
	/// early start.
	/// </summary>
	private bool firstLevel;
	private bool playerCursed;
	/// <summary>
	/// Finds bones, renderers and scene objects by fixed child index and by object name, so it
	/// depends on that exact hierarchy and on those names existing.
	/// </summary>
	void Start()
	{
		if(SceneManager.GetActiveScene().name == "Level_7")
		{
			firstLevel = true;
		}

		anim = gameObject.GetComponent<Animator>();
		audioSource = gameObject.GetComponent<AudioSource>();
		Neck = transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(2);
		Head = transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(2).GetChild(0);
		Head_startRotation = Head.transform.localRotation;
		Head_startPosition = Head.transform.localPosition;
		exclamationMark = transform.GetChild(3).GetComponent<Renderer>();
		exclamationMarkChild = transform.GetChild(3).transform.GetChild(0).GetComponent<Renderer>();
		startColor = exclamationMark.material.GetColor("_TintColor");

		// Hides the exclamation mark by zeroing only the alpha on both renderers; startColor keeps
		// the full colour for exclamationMarkFade to restore.
		Color c = exclamationMark.material.GetColor("_TintColor");
		c.a = 0;
		exclamationMark.material.SetColor("_TintColor", c);
		exclamationMarkChild.material.SetColor("_TintColor", c);

		// Reference States
		idleState = Animator.StringToHash("BaseLayer.Boss_idle");
		searchingState = Animator.StringToHash("BaseLayer.Boss_searching");
		protectState = Animator.StringToHash("BaseLayer.Boss_protect");
		damageState = Animator.StringToHash("BaseLayer.Boss_damage");
		attackState_0 = Animator.StringToHash("BaseLayer.Boss_attack");
		attackState_1 = Animator.StringToHash("BaseLayer.Boss_attack2");
		attackState_2 = Animator.StringToHash("BaseLayer.Boss_attack3");
		attackState_3 = Animator.StringToHash("BaseLayer.Boss_attack4");
		preRushState = Animator.StringToHash("BaseLayer.Boss_preRush");
		rushingState = Animator.StringToHash("BaseLayer.Boss_rushing");
		movingTowardsState = Animator.StringToHash("BaseLayer.Boss_movingTowards");
		weakidleState = Animator.StringToHash("BaseLayer.Boss_weak_idle");
		waitingForPlayerState = Animator.StringToHash("BaseLayer.Boss_UnTriggered");

		hit_ParticleSys = transform.GetChild(4).GetComponent<ParticleSystem>();
		ParticleSystem.EmissionModule em = hit_ParticleSys.emission;
		em.enabled = false;

		// Every pooled projectile starts inactive. throwProjectiles addresses them by child index,
		// so the pool needs as many children as the largest count thrown.
		projectiles_Pool = GameObject.Find("Boss_Projectiles_Pool").transform;
		for(int i = 0; i < projectiles_Pool.childCount; i++)
		{
			projectiles_Pool.GetChild(i).gameObject.SetActive(false);
		}

		spikeParent = GameObject.Find("Boss_spikes").transform;

		// Spawn point: waitEndOfDamage returns the boss here and measures the player's damage
		// distance from it.
		startPos = transform.position;
		player = GameObject.Find("Player");
		mainCamera = Camera.main;
		particleFeet_audioSource = transform.GetChild(2).GetComponent<AudioSource>();
		lightBeam = GameObject.Find("lightBeam");
	}
  /// <summary>
  /// Forward knockback step per frame in the damage state; hit sets it to 0.2 and stateHandler
  /// lerps it toward zero.
  /// </summary>
  private float damageSpeed = 2.5f;
	/// <summary>
	/// Outside the first level nothing runs until sceneData.currentIndexPath reaches 8. Player
	/// death is handled first, and the state logic runs only while Time.timeScale is exactly 1.
	/// </summary>
	void Update()
	{
		if(sceneData.currentIndexPath < 8 && firstLevel == false)
		{
			return;
		}

		if(sceneData.playerDead)
		{
			// This branch returns every frame the player stays dead, so the 2-second Invoke is
			// queued again on each of those frames.
			if(firstLevel == false)
			{
				Invoke("returnToIdle", 2);
				if (rushingCoroutine != null)
				{
					StopCoroutine(rushingCoroutine);
				}
				return;
			}
			else
			{
				// Cursing player
				if(playerCursed == false && fightStep != 0)
				{
					anim.Play("Boss_cursingPlayer");
					GameObject.Find("Boss_sound").SendMessage("startSwitchSoundToCurse");
					facePlayer();
					playerCursed = true;
					fightStep = 1;

					// setCamera
					Transform cinematicTarget = GameObject.Find("Cinematic_Target").transform;
					// The camera target is placed halfway between the player and the boss so both
					// stay framed.
					cinematicTarget.position = Vector3.Lerp(sceneData.playerPos, transform.position, 0.5f);
					mainCamera.GetComponent<cameraFollow_script>().target = cinematicTarget;
					if (rushingCoroutine != null)
					{
						StopCoroutine(rushingCoroutine);
					}
				}
				else
				{
					// Using the boss's own height for the target keeps the turn about the vertical
					// axis.
					Vector3 targetPos = new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z);
					facePlayer(targetPos);
					return;
				}
			}
		}

		if(Input.GetKeyDown(KeyCode.P) && sceneData.cheatActivated == true)
		{
			fightStep++;
		}

		if(Time.timeScale == 1)
		{
			// fullPathHash matches the Start hashes because those were built from full paths
			// beginning with BaseLayer.
			currentState = anim.GetCurrentAnimatorStateInfo(0).fullPathHash;
			// The player is flattened to the boss's height, so angle and distance are horizontal.
			// Example: boss at (0,2,0) and player at (30,0,40) give targetDir (30,0,40) and
			// distance 50.
			targetDir = new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z) - transform.position;
	    angle = Vector3.Angle(targetDir, transform.forward);

			distance = Vector3.Distance(transform.position, new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z));

			stateHandler();
			lastState = currentState;
		}
	}

	private void returnToIdle()
	{
		anim.Play("Boss_idle");
	}

	/// <summary>
	/// One behaviour per frame from the current state, with fightStep picking the logic inside the
	/// idle states. Movement is written straight to transform.position.
	/// </summary>
	private void stateHandler()
	{
		// death
		if(anim.GetBool("isDead"))
		{
			// shake toggles this. The intensity grows 0.001 per frame, so after 100 frames the x
			// jitter reaches ±0.1; otherwise the boss stays pinned at deathPos.
			if(shake_body == true)
			{
				deathShakeIntensity += 0.001f;
				transform.position = deathPos + new Vector3(Random.Range(-deathShakeIntensity, deathShakeIntensity), 0, 0);
			}
			else
			{
				transform.position = deathPos;
			}
		}
		else if(currentState == waitingForPlayerState) // UnTriggered
		{
			// The intro starts once within 50 units; startFlag latches so later frames in this
			// state do not start waitEndOfDamage again.
			if(distance < 50 && startFlag == false && waitEndOfDamageIsRunning == false)
			{
				StartCoroutine(waitEndOfDamage());
				startFlag = true;
			}
		}
		else if(currentState == idleState || currentState == weakidleState)
		{
			if(fightStep == 0)
			{

			}
			else if(fightStep == 1)
			{
				// Step 1: a screen crossing sets state 1. Otherwise the boss tracks the player
				// and, after two front hits, lunges within 10 units once more than 100 frames have
				// passed since the last lunge.
				if(sceneData.playerHasCrossedScreen == true)
				{
					anim.SetInteger("state", 1);
				}
				else if(anim.GetInteger("state") == 0 && isTurningOver == false)
				{
					facePlayer();

					if(frontHit_count >= 2 && distance < 10 && Time.frameCount - attack0_Cooldown_timer > 100)
					{
						attack();
						attack0_Cooldown_timer = Time.frameCount;
					}
				}
			}
			else if(fightStep == 2 || fightStep == 3)
			{
				// Steps 2 and 3 wait 50 frames after attack0_Cooldown_timer. A charge needs the
				// player over 30 units away, within 80 degrees and no charge running. Otherwise,
				// unless state is 2, attack3 plays every 100 frames (or at once if never used),
				// with close lunges under 15 units in between.
				if(Time.frameCount - attack0_Cooldown_timer > 50 && currentState != protectState)
				{
					if(distance > 30 && rushingCoroutine == null && angle < 80)
					{
						if(currentState != attackState_0)
						{
							if(rushingCoroutine != null)
							{
								rushingCoroutine = null;
							}
							rushingCoroutine = rushing();
							StartCoroutine(rushingCoroutine);
							rushing_Cooldown_timer = Time.frameCount;
						}
					}
					else if(anim.GetInteger("state") != 2)
					{
						if(Time.frameCount - attack3_Cooldown_timer > 100 || attack3_Cooldown_timer == 0)
						{
							facePlayer();
							anim.Play("Boss_attack3");
							attack3_Cooldown_timer = Time.frameCount;
							anim.SetInteger("state", 0);
						}
						else
						{
							facePlayer();
							if(distance < 15)
							{
								attack();
							}
						}
					}
				}
			}
			else if(fightStep == 4)
			{
				// Step 4 is idle while waitEndOfDamage runs. attack2 fires on a screen crossing at
				// most every 300 frames; otherwise a lunge within 25 units and 80 degrees, every
				// 150 frames.
				if(waitEndOfDamageIsRunning == false)
				{
					if(sceneData.playerHasCrossedScreen == true && Time.frameCount - attack2_Cooldown_timer > 300)
					{
						anim.Play("Boss_attack2");
						attack2_Cooldown_timer = Time.frameCount;
					}
					else
					{
						facePlayer();
						if(distance < 25 && angle < 80 && Time.frameCount - attack0_Cooldown_timer > 150)
						{
							attack();
							attack0_Cooldown_timer = Time.frameCount;
						}
					}
				}
			}
		}
		else if(currentState == searchingState)
		{
			// Once the player is within 100 degrees, the mark fades in and state goes back to 0.
			// isTurningOver suppresses this check while turningOver runs.
			if(angle < 100 && isTurningOver == false)
			{
				if(exclamationFade == false)
				{
					StartCoroutine(exclamationMarkFade());
				}
				anim.SetInteger("state", 0);
			}

			if(Input.GetButtonDown("xButton"))
			{
				isTurningOver = true;
				StartCoroutine(turningOver());
			}
		}
		else if(currentState == damageState)
		{
			// Being hit ends any charge and puts state back to 0.
			if(rushingCoroutine != null)
			{
				StopCoroutine(rushingCoroutine);
				rushingCoroutine = null;
				anim.SetInteger("state", 0);
			}

			// Knockback shrinks each frame. Example at 60 fps: 0.2 becomes 0.2*(1-5/60) ≈ 0.183
			// next frame.
			transform.position = transform.position + transform.forward * damageSpeed;
			damageSpeed = Mathf.Lerp(damageSpeed, 0, 5 * Time.deltaTime);
		}
		else if(currentState == movingTowardsState)
		{
				movement();
		}
		else if(currentState == attackState_0)
		{
			// During the basic lunge the boss re-aims at a quarter of the normal speed, and only
			// while the player is not behind it.
			if(angle < 110)
			{
				facePlayer(Vector3.zero, 0.125f);
			}

			// Decay rate: 8 near or past the screen edge (checkIfIsOnScreen true), else 2; step 3
			// quarters it and step 4 fixes it at 2.25. Example: 0.5 in step 4 at 60 fps becomes
			// 0.5*(1-2.25/60) ≈ 0.481.
			float damp = 2;
			if(checkIfIsOnScreen(transform.position))
			{
				damp = 8;
			}
			else
			{
				damp = 2;
			}

			if(fightStep == 3)
			{
				damp *= 0.25f;
			}
			else if(fightStep == 4)
			{
				damp = 2.25f;
			}

			attackSpeed = Mathf.Lerp(attackSpeed, 0, damp * Time.deltaTime);
			transform.position = transform.position + attackDir * attackSpeed;
		}
		else if(currentState == attackState_1)
		{
				movement();
		}
		else if(currentState == attackState_2)
		{
			facePlayer();
		}
		else if(currentState == attackState_3)
		{
			// attack4 moves along the current forward, slowing at rate 4 near the edge and 1
			// elsewhere.
			transform.position = transform.position + transform.forward * attackSpeed;
			float damp = 1;
			if(checkIfIsOnScreen(transform.position))
			{
				damp = 4;
			}
			else
			{
				damp = 1;
			}
			attackSpeed = Mathf.Lerp(attackSpeed, 0, damp * Time.deltaTime);
		}
	}

	private void movement()
	{
	}

	/// <summary>
	/// True when the projection falls outside an inner rectangle: within 400 px plus the saved
	/// xOffSet of the left or right edge, or within 600 px of the bottom or top. Example: width
	/// 1920 and xOffSet 0 make x below 400 or above 1520 true.
	/// </summary>
	private bool checkIfIsOnScreen(Vector3 PosToCheck)
	{
		Vector3 onScreen = Camera.main.WorldToScreenPoint(PosToCheck);
		float xOffSet = PlayerPrefs.GetFloat("xOffSet");
		bool answer = false;
		float distanceOffsetX = 400;
		float distanceOffsetY = 600;
		if(onScreen.x < (distanceOffsetX + xOffSet) || onScreen.x > (Screen.width - (distanceOffsetX + xOffSet)) || onScreen.y < distanceOffsetY || onScreen.y > (Screen.height - distanceOffsetY))
		{
			answer = true;
		}
		else
		{
			answer = false;
		}

		return answer;
	}

	/// <summary>
	/// Clamps the projection into a rectangle inset 200 px (plus xOffSet) horizontally and 300 px
	/// vertically. It maps back at the same screen depth and flattens the result to the boss's
	/// height. Example: x = 50 with xOffSet 0 becomes x = 200.
	/// </summary>
	private Vector3 checkIfTargetIsOnScreen(Vector3 PosToCheck)
	{
		Vector3 _onScreen = Camera.main.WorldToScreenPoint(PosToCheck);
		float xOffSet = PlayerPrefs.GetFloat("xOffSet");
		float distanceOffsetX = 200;
		float distanceOffsetY = 300;
		if(_onScreen.x < (distanceOffsetX + xOffSet))
		{
			_onScreen.x = (distanceOffsetX + xOffSet);
		}
		else if(_onScreen.x > (Screen.width - (distanceOffsetX + xOffSet)))
		{
			_onScreen.x = Screen.width - (distanceOffsetX + xOffSet);
		}

		if(_onScreen.y < distanceOffsetY)
		{
			_onScreen.y = distanceOffsetY;
		}
		else if(_onScreen.y > (Screen.height - distanceOffsetY))
		{
			_onScreen.y = Screen.height - distanceOffsetY;
		}

		PosToCheck = Camera.main.ScreenToWorldPoint(_onScreen);
		PosToCheck = new Vector3(PosToCheck.x, transform.position.y, PosToCheck.z);
		return PosToCheck;
	}
  /// <summary>
  /// Subtracted from angle in the body turn factor. Quaternion.Lerp clamps t, so the body stops
  /// turning within 35 degrees while the head and neck keep turning.
  /// </summary>
  private float facingOffset = 35;
	/// <summary>
	/// Head turns while angle is under 90, neck under 50, and body always. angle is always the
	/// cached player angle, even when another _targetPos is given, and a _rotationSpeed of 0 means
	/// 1.
	/// </summary>
	private void facePlayer(Vector3 _targetPos = new Vector3(), float _rotationSpeed = 0)
  {
		if(anim.GetBool("isDead"))
		{
			// When dead, only the head is set to a fixed tilt and nothing else turns.
			Head.transform.localEulerAngles = new Vector3(30.238f, 0, 0);
			return;
		}

    Vector3 _targetDir = _targetPos - transform.position;
    // A zero _targetPos, the default, uses the flattened player direction cached in Update.
    if(_targetPos == Vector3.zero)
    {
			_targetDir = targetDir;
    }

    if(_rotationSpeed == 0 )
    {
      _rotationSpeed = 1;
    }

    Quaternion lookRotation = Quaternion.LookRotation(_targetDir);

    if(angle < 90)
    {
      Head.rotation = Quaternion.Lerp(Head.rotation, lookRotation, 3.5f * _rotationSpeed * Time.deltaTime);
    }

    if(angle < 50)
    {
      Neck.rotation = Quaternion.Lerp(Neck.rotation, lookRotation, 1.5f * _rotationSpeed * Time.deltaTime);
    }

    // Map gives 0.5 at distance 0, falling to 0.05 at 50 or beyond. Example: distance 25 and angle
    // 95 give damp 0.275, and the factor at 60 fps is 0.275*(95-35)/60 = 0.275.
    float damp = Map(0.5f, 0.05f, 0, 50, distance);
		if(sceneData.playerDead == false)
		{
      transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, damp * (angle - facingOffset) * _rotationSpeed * Time.deltaTime);
		}
		else
		{
      transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, 0.5f * Time.deltaTime);
		}
  }

  /// <summary>
  /// Called every windup frame in step 3. It spawns one spike within 5 units of the boss on x and
  /// z, then moves it back along forward by 2-0.5 = 1.5 units.
  /// </summary>
  private void initSpikes()
  {
		if(Time.frameCount%1 == 0)
	  {
      float offsetInitSpikePos = 5;
	    Vector3 spikePos = new Vector3(transform.position.x + Random.Range(-offsetInitSpikePos, offsetInitSpikePos), 0.1f, transform.position.z + Random.Range(-offsetInitSpikePos, offsetInitSpikePos));
	    spikePos -= transform.forward * 2 - transform.forward * 0.5f;
	    GameObject new_spike = Instantiate(spike, spikePos, transform.rotation);
	    new_spike.transform.parent = spikeParent;
	    // Uniform scale of 0.9 to 1.8, then the height alone is rescaled by 0.5 to 1.1.
	    new_spike.transform.localScale *= Random.Range(0.9f, 1.8f);
	    new_spike.transform.localScale = new Vector3(new_spike.transform.localScale.x, new_spike.transform.localScale.y * Random.Range(0.5f, 1.1f), new_spike.transform.localScale.z);

			// Only every third spike plays a clip, drawn from slots 9 to 11.
			if(spikesInit_count%3 == 0)
			{
				AudioSource newSound = new_spike.GetComponent<AudioSource>();
				newSound.clip = sounds[Random.Range(9, 12)];
				newSound.pitch = Random.Range(0.7f, 1f);
				newSound.Play();
			}

	    // The child tilts 30 to 35 degrees about x, with yaw and roll jittered ±5 around the
	    // boss's.
	    new_spike.transform.GetChild(0).localEulerAngles = new Vector3(30 + Random.Range(0f, 5f), transform.eulerAngles.y + Random.Range(-5f, 5f), transform.eulerAngles.z + Random.Range(-5f, 5f));

			spikesInit_count++;
		}
  }

  // rushing
	IEnumerator rushing()
{
    Vector3 rushing_targetPos = checkIfTargetIsOnScreen(new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z));

    Vector3 initPos = transform.position;

    Vector3 previousPos = transform.position;

    float chargingOffset = 0;
    bool stop = false;
    while(currentState != preRushState)
    {
			anim.SetInteger("state", 2);
      yield return null;
    }

    while(currentState == idleState || currentState == preRushState)
    {
      // Within 50 degrees the target follows the player. Wider, outside Level_7, it uses the
      // player's position from before the last screen transition.
      if(angle < 50)
      {
        facePlayer();
        rushing_targetPos = checkIfTargetIsOnScreen(new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z));
      }
			else if(SceneManager.GetActiveScene().name != "Level_7")
			{
        rushing_targetPos = checkIfTargetIsOnScreen(new Vector3(sceneData.playerBeforeScreenTransitionPos.x, transform.position.y, sceneData.playerBeforeScreenTransitionPos.z));
			}
      else
      {
        facePlayer();
        rushing_targetPos = checkIfTargetIsOnScreen(new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z));
      }

			// init spikes
			if(fightStep == 3)
			{
				initSpikes();
			}

      // The quake is four times chargingOffset, which grows 0.005 per frame, so after 60 frames it
      // is about 0.3 and the quake about 1.2.
      mainCamera.SendMessage("setQuake", chargingOffset * 4);
      chargingOffset += 0.005f;
      if(Time.timeScale == 1)
      {
      	// The jitter accumulates, so the boss drifts during the windup until initPos is restored
      	// below.
      	transform.position += new Vector3(Random.Range(-chargingOffset, chargingOffset), 0, 0);
      }
      yield return null;
    }

    // The rotation is taken before initPos is restored, so it aims from the drifted position.
    Quaternion rushing_targetRotation = Quaternion.LookRotation(rushing_targetPos - transform.position);
    transform.position = initPos;
    transform.rotation = rushing_targetRotation;

    // Each frame covers 4*deltaTime of the remaining gap. At 60 fps that is about 6.7%, so from 60
    // units away the first step is about 4 units.
    while(Vector3.Distance(transform.position, rushing_targetPos) > 10 && currentState == rushingState && stop == false)
    {
      previousPos = transform.position;
      transform.position = Vector3.Lerp(transform.position, rushing_targetPos, 4 * Time.deltaTime);
      yield return null;
    }

    // The length of the last frame's step seeds attackSpeed, so the follow-up lunge carries the
    // charge's momentum.
    attackSpeed = Vector3.Distance(transform.position, previousPos);

    // attack overrides the carried speed with 2.5 in step 3 and 0.5 in step 4, and keeps it
    // otherwise.
    attack();
    stop = true;
    anim.SetInteger("state", 0);

    // The handle is cleared only after idle returns, so stateHandler cannot start another charge
    // during the lunge.
    while(currentState != idleState)
    {
      yield return null;
    }

    rushingCoroutine = null;
	}
  // !!rushing


	IEnumerator exclamationMarkFade()
	{
		exclamationFade = true;
		// sound
		audioSource.pitch = 0.5f;
		audioSource.pitch += 0.0000175f;
		audioSource.clip = sounds[2];
		audioSource.Play();

		exclamationMark.material.SetColor("_TintColor", startColor);
		exclamationMarkChild.material.SetColor("_TintColor", startColor);
		Color newColor = exclamationMark.material.GetColor("_TintColor");
		while(newColor.a > 0)
		{
			newColor.a = Mathf.MoveTowards(newColor.a, 0, 0.5f * Time.deltaTime);
			exclamationMark.material.SetColor("_TintColor", newColor);
			exclamationMarkChild.material.SetColor("_TintColor", newColor);
			// Resets the mark's world rotation each frame so it does not turn with the boss.
			exclamationMark.transform.eulerAngles = new Vector3(0, 0, 0);
			yield return null;
		}
		newColor.a = 0;
		exclamationMark.material.SetColor("_TintColor", newColor);
		exclamationMarkChild.material.SetColor("_TintColor", newColor);
		exclamationFade = false;
	}

  /// <summary>
  /// After 0.2 s, unless a hit landed, the boss turns toward where the player was then, at
  /// 4*deltaTime per frame, until within 0.1 degrees. It stops early with the mark once the live
  /// angle drops under 50 degrees; a full turn sets state 1. Every exit clears isTurningOver.
  /// </summary>
  IEnumerator turningOver()
  {
    yield return new WaitForSeconds(0.2f);
    if(currentState == damageState)
    {
      isTurningOver = false;
      yield break;
    }

    anim.SetInteger("state", 0);
    Vector3 turningOver_targetDir = new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z) - transform.position;
    Vector3 turningOver_targetPos = new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z) - transform.position;
    Quaternion turningOver_targetRotation = Quaternion.LookRotation(turningOver_targetPos);
    float turningOver_angle = Vector3.Angle(turningOver_targetDir, transform.forward);

    while(turningOver_angle > 0.1f)
    {
      if(turningOver_angle < 90)
      {
        Head.rotation = Quaternion.Lerp(Head.rotation, turningOver_targetRotation, 3.5f * Time.deltaTime);
      }

      if(turningOver_angle < 50)
      {
        Neck.rotation = Quaternion.Lerp(Neck.rotation, turningOver_targetRotation, 1.5f * Time.deltaTime);
      }

      transform.rotation = Quaternion.Lerp(transform.rotation, turningOver_targetRotation, 4 * Time.deltaTime);
      turningOver_angle = Vector3.Angle(turningOver_targetDir, transform.forward);

      if(angle < 50)
      {
        anim.SetInteger("state", 0);
        if(exclamationFade == false)
        {
          StartCoroutine(exclamationMarkFade());
        }
        isTurningOver = false;
        yield break;
      }
      yield return null;
    }

    isTurningOver = false;
    anim.SetInteger("state", 1);
  }

  /// <summary>
  /// No lunge while in the damage state. Step 3 plays attack4 at 2.5; otherwise attack plays with
  /// speed 0 in step 1 and 0.5 in step 4. attackDir freezes the basic lunge's heading.
  /// </summary>
  private void attack()
  {
    if(currentState != damageState)
    {
			if(fightStep == 3)
			{
				anim.Play("Boss_attack4");
				attackSpeed = 2.5f;
			}
			else
			{
      	anim.Play("Boss_attack");

				if(fightStep == 1)
				{
					attackSpeed = 0;
				}
				else if(fightStep == 4)
				{
					attackSpeed = 0.5f;
				}
			}
      attackDir = transform.forward;
    }
  }

	/// <summary>
	/// Emits hit particles for one second.
	/// </summary>
	IEnumerator Emit_hit_Particles()
	{
		ParticleSystem.EmissionModule em = hit_ParticleSys.emission;
		em.enabled = true;
		yield return new WaitForSeconds(1);
		em.enabled = false;
	}


  public void turnOnEmission_BodyParticles()
  {
    ParticleSystem.EmissionModule em = hit_ParticleSys.emission;
    em.enabled = true;
  }

	public void turnOffEmission_BodyParticles()
  {
    ParticleSystem.EmissionModule em = hit_ParticleSys.emission;
    em.enabled = false;
  }

	/// <summary>
	/// Fades the camera's third child to black, then after 22.5 s sends loadLevelFromStart_noSound
	/// with 2 to the object named menu.
	/// </summary>
	public void loadFirstLevel()
	{
		Transform blackExtra = mainCamera.transform.GetChild(2);
		blackExtra.SendMessage("setSpriteTo", "black");
		blackExtra.SendMessage("fadeTo", 255f);
		blackExtra.SendMessage("setSpeed", 0.05f);
		Invoke("loadFirstLevel_invoke", 22.5f);
	}

	private void loadFirstLevel_invoke()
	{
		GameObject.Find("menu").SendMessage("loadLevelFromStart_noSound", 2);
	}

  /// <summary>
  /// Started by a back hit. The 0.1 s wait lets the Animator enter damage; then it waits out the
  /// damage and turns to the player until within 30 degrees.
  /// </summary>
  IEnumerator BackAtFacingPlayer()
  {
    yield return new WaitForSeconds(0.1f);
    while(currentState == damageState)
    {
      yield return null;
    }

    while(angle > 30)
    {
			facePlayer();
      yield return null;
    }
  }

	/// <summary>
	/// Only in the first level with the player dead: particle burst, light quake, and the boss
	/// moves to the world origin.
	/// </summary>
	public void disappear()
	{
		if(firstLevel == true && sceneData.playerDead == true)
		{
			StartCoroutine(Emit_hit_Particles());
			mainCamera.SendMessage("setQuake", 0.2f);
			mainCamera.SendMessage("setIntensity", 1f);
			transform.position = Vector3.zero;
		}
	}

	/// <summary>
	/// Runs as the intro (any step but 4) and as the step-4 recovery. Both end with a quake,
	/// attack2 and a negative setHealth on the player. waitEndOfDamageIsRunning pauses step-4 logic
	/// and blocks a second intro start.
	/// </summary>
	IEnumerator waitEndOfDamage()
	{
		waitEndOfDamageIsRunning = true;
		if(fightStep != 4)
		{
			player.GetComponent<player_move_script>().lookAtTarget = transform.position;
			Animator player_anim = player.transform.GetChild(0).GetComponent<Animator>();
			player_anim.SetFloat("eventIndex", 0);
			player_anim.Play("player_events");
			mainCamera.SendMessage("setQuake", 3f);
			mainCamera.SendMessage("setIntensity", 1f);
			// The player accelerates 0.00125 per frame up to 0.1, which takes 80 frames from rest.
			// After frame 110 it brakes five times as fast and stops the walk animation at zero.
			float playerSpeed = 0;
		  anim.SetBool("triggered", true);
			hit_ParticleSys.Play();

			ParticleSystem.EmissionModule em = hit_ParticleSys.emission;
			em.enabled = true;

			if(firstLevel == true)
			{
				// In the first level the intro disables Puzzle 4's solved script and starts its
				// door closing.
				GameObject.Find("Puzzle 4").GetComponent<Puzzle_solved_script>().enabled = false;
				GameObject.Find("Puzzle 4").GetComponent<lastPuzzle_CloseDoor>().initCloseDoor();
			}

			yield return new WaitForSeconds(0.9f);

			sceneData.cinematicMod = true;

			player_anim.SetInteger("state", 0);
			yield return new WaitForSeconds(3.5f);
			player_anim.SetInteger("state", 1);
			playerSpeed = 0;
		  int walkingTimer = Time.frameCount;
		  while(Time.frameCount - walkingTimer < 120)
		  {
				player.transform.position = player.transform.position + player.transform.forward * playerSpeed;
				player.GetComponent<player_move_script>().lookAtTarget = transform.position;
				if(Time.frameCount - walkingTimer > 110)
				{
					facePlayer();
					if(playerSpeed > 0 )
					{
						playerSpeed -= 0.00125f * 5;
					}
					else
					{
						player_anim.SetInteger("state", 0);
					}
				}
				else if(playerSpeed < 0.1f)
				{
					playerSpeed += 0.00125f;
				}
		    yield return null;
		  }
		}
		else
		{
			// Recovery waits for the damage state to begin and end. The boss then hides at the
			// origin for one second with a particle burst, returns to startPos, and gets a fresh
			// lunge cooldown.
			while(currentState != damageState)
			{
				yield return null;
			}

			while(currentState == damageState)
			{
				yield return null;
			}

			Quaternion targetRotation = Quaternion.LookRotation(targetDir);
			transform.rotation = targetRotation;
			transform.position = Vector3.zero;
			StartCoroutine(Emit_hit_Particles());
			mainCamera.SendMessage("setQuake", 0.2f);
			mainCamera.SendMessage("setIntensity", 1f);
			yield return new WaitForSeconds(1);
			transform.position = startPos;
			attack0_Cooldown_timer = Time.frameCount;
		}

		mainCamera.SendMessage("setQuake", 3f);
		mainCamera.SendMessage("setIntensity", 1f);
		anim.Play("Boss_attack2");
		attack2_Cooldown_timer = Time.frameCount;
		StartCoroutine(Emit_hit_Particles());
		// Damage is 80 at startPos and falls linearly to 0 at 200 units. Example: 50 units away
		// gives 60, so setHealth gets -60.
		float centerDistance = Vector3.Distance(new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z), startPos);
		float mapped_centerDistance = Map(80, 0, 0, 200, centerDistance);

		if(fightStep == 0)
		{
			yield return new WaitForSeconds(0.2f);
		}
		sceneData.cinematicMod = false;
		player.GetComponent<player_move_script>().setHealth(0, -(int)mapped_centerDistance, startPos, true);
		waitEndOfDamageIsRunning = false;
		// The intro moves the fight from step 0 to step 1.
		if(fightStep == 0)
		{
			fightStep = 1;
		}
	}

	/// <summary>
	/// Triggers and collisions both go through hit.
	/// </summary>
	void OnTriggerEnter(Collider coll)
	{
		hit(coll);
	}

	void OnCollisionEnter(Collision coll)
	{
		hit(coll.collider);
	}

	/// <summary>
	/// Only layer 17 counts, and not while in damage or dead. A hit from behind (angle over 110)
	/// means damage and knockback, and advances fightStep; step 4 starts the recovery and step 5 is
	/// death. From the front, unless mid-lunge, the boss blocks and counts the hit.
	/// </summary>
	void hit(Collider coll)
	{
		if(coll.gameObject.layer == 17)
		{
			if(currentState == damageState)
			{
				return;
			}

			if(anim.GetBool("isDead"))
			{
				return;
			}

			if(angle > 110)
			{

				anim.Play("Boss_damage");
				StartCoroutine(Emit_hit_Particles());
				StartCoroutine(BackAtFacingPlayer());
				damageSpeed = 0.2f;
				fightStep++;
				// Set now because anim.Play shows in the Animator state only on a later frame; it
				// keeps stateHandler and hit from treating this frame as pre-damage.
				currentState = damageState;

				mainCamera.SendMessage("setIntensity", 1f);
				mainCamera.SendMessage("setQuake", 2f);
				rushing_Cooldown_timer = Time.frameCount;

				if(fightStep == 4)
				{
					StartCoroutine(waitEndOfDamage());
					anim.SetInteger("fightStep", 1);
				}
				else if(fightStep == 5)
				{
					anim.SetBool("isDead", true);
					// The lightBeam advances 23 s after death; deathPos pins the boss in place
					// meanwhile.
					Invoke("upIndex", 23);
					deathPos = transform.position;
					GameObject.Find("Boss_sound").SendMessage("StartendGameFadeOut");
				}
			}
			else if(currentState != attackState_0)
			{
				frontHit_count++;
				attack0_Cooldown_timer = Time.frameCount;
				// In the first level a block during step 1 moves the fight to step 2.
				if(firstLevel == true && fightStep == 1)
				{
					fightStep = 2;
				}

				anim.Play("Boss_protect");

				mainCamera.SendMessage("setIntensity", 1f);
				mainCamera.SendMessage("setQuake", 1f);
			}
		}

	}

  /// <summary>
  /// Linear remap of value from [from2, to2] onto [from, to], clamped at both ends, where from may
  /// exceed to. Example: Map(0, 18, 0, 70, 35) gives 9.
  /// </summary>
  float Map(float from, float to, float from2, float to2, float value)
  {
    if(value <= from2)
    {
      return from;
    }
    else if(value >= to2)
    {
      return to;
    }
    else
    {
      return (to - from) * ((value - from2) / (to2 - from2)) + from;
    }
  }

	public void removeHighlighter()
	{
		Destroy(GetComponent<Highlighter>());
	}

  public void playDamageSound()
  {
    audioSource.pitch = 1;
    audioSource.clip = sounds[Random.Range(0, 2)];
    audioSource.Play();
  }

  public void playSwooshSound()
  {
    audioSource.pitch = 1;
    audioSource.clip = sounds[Random.Range(3, 6)];
    audioSource.Play();
  }

  public void playProtectHitSound()
  {
    audioSource.pitch = 0.5f;
		audioSource.pitch += 0.0000175f;
    audioSource.clip = sounds[Random.Range(6, 9)];
    audioSource.Play();
  }

  public void playWeakIdleSound()
  {
		audioSource.pitch = 1.0f;
    audioSource.clip = sounds[12];
    audioSource.Play();
  }

  public void playDyingSound()
  {
		audioSource.pitch = 1.0f;
    audioSource.clip = sounds[13];
    audioSource.Play();
  }

  public void playCharginSound()
  {
		audioSource.pitch = 1.0f;
    audioSource.clip = sounds[14];
    audioSource.Play();
  }

	public void triggerCursingCube()
	{
		GameObject cursingCube = GameObject.Find("Cube_Cursing");
		cursingCube.transform.position = player.transform.GetChild(0).position;
		cursingCube.GetComponent<Animator>().SetBool("Triggered", true);
	}

	public void turnOnDeadPlayerParticle()
	{
		GameObject.Find("PlayerDead_particle_emitter").GetComponent<ParticleSystem>().Play();
		player.transform.GetChild(0).GetComponent<Animator>().SetBool("gettingCursed", true);
		player.GetComponent<HighlighterSpectrum>().fadeToColor();
	}

	/// <summary>
	/// Each call flips the death shake on or off.
	/// </summary>
	public void shake()
	{
		shake_body = !shake_body;
	}


	public void playBodyFeetParticleAudio()
	{
		particleFeet_audioSource.Play();
	}

  public void upIndex()
  {
    lightBeam.SendMessage("upIndex");
    lightBeam.SendMessage("turnOnParticleSystemAndLightBeam");
    lightBeam.GetComponent<moveLight_script>().followingTarget = false;
  }

	/// <summary>
	/// Does nothing once the player is cursed. It places each pooled projectile at the boss's x and
	/// z and launches it along the player direction rotated about the vertical. Step 1 marks them
	/// small; step 3 forces three big ones.
	/// </summary>
	public void throwProjectiles(int projectile_count)
	{
		if(playerCursed == true)
		{
			return;
		}

		bool big = false;
		bool small = false;
		int speed = 0;

    if(fightStep == 1)
    {
      small = true;
    }
    else if(fightStep == 3)
    {
      projectile_count = 3;
      big = true;
      speed = 12;
    }

    // A 27-projectile ring gets speed 5. Counts 1 and 3, including every step-3 throw, take 0 to
    // 18 by distance over 0 to 70 units, replacing step 3's 12; other counts keep their speed.
    if(projectile_count == 27)
    {
      speed = 5;
    }
    else if(projectile_count == 1)
    {
			speed = (int)Map(0, 18, 0, 70, distance);
    }
		else if(projectile_count == 3)
		{
			speed = (int)Map(0, 18, 0, 70, distance);
		}

		for(int i = 0; i < projectile_count; i++)
		{
			projectiles_Pool.GetChild(i).transform.position = new Vector3(transform.position.x, projectiles_Pool.GetChild(i).transform.position.y, transform.position.z);
			// Integer division: 27 projectiles step 360/27 = 13 degrees, covering 0 to 338; 7
			// would step 51.
			float newAngle = (360/projectile_count) * i;

      if(projectile_count == 3)
      {
        // For i = 0, 1, 2 this gives -13, 0 and 13 degrees, a narrow fan.
        newAngle = 13 * i - 13; // 0 13 -13
      }
			Vector3 _targetDir = Quaternion.AngleAxis(newAngle, Vector3.up) * targetDir;
			projectiles_Pool.GetChild(i).gameObject.SetActive(true);
			projectiles_Pool.GetChild(i).GetComponent<Boss_projectile_core_script>().initMove(_targetDir, speed, big, small);
		}
	}
}
