/*
 * Runs a player character: reading input, moving, falling, landing, grabbing boxes, attacking,
 * drawing a bow, taking damage and wrapping across screen edges. Each Update reads the animator's
 * layer-0 state hash first. Unless a cinematic, the level end or death is in progress, Update then
 * casts for ground, runs isGroundedEvent, inputHandler, movement, stateHandler and clothHandler,
 * and calls lastCatch last. movement and the input code only set speed and dir; FixedUpdate turns
 * them into rigidbody velocity and adds gravity, along world z or world y depending on
 * fallingForward. The collision and trigger callbacks and several coroutines share the same flags,
 * so they can snap the player onto floors, finish landings or teleport it by one screen. lastCatch
 * saves the previous frame's state, grounding, angle and position for the next frame's
 * comparisons, so it must run after every handler.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class player_move_script : MonoBehaviour {
	
	/// <summary>
	/// Raw horizontal and vertical axes, read once per Update while the player is alive; the
	/// attack, bow and ground branches turn the player from it.
	/// </summary>
	private Vector2 joystick;
	/// <summary>
	/// Planar movement direction: x drives world x and y drives world z. FixedUpdate multiplies it
	/// by speed to get velocity, so zeroing either component stops motion on that axis.
	/// </summary>
	private Vector2 dir ;
	
	/// <summary>
	/// Grows by one per Update while a bow state is active and is clamped to 0..80. Pressing b to
	/// draw resets it to 0.
	/// </summary>
	[HideInInspector]
	public  float arrowSpeed;
	
	
	/// <summary>
	/// Stays zero, so Start places the player at y 7.5 to fall in from above.
	/// </summary>
	private Vector3 startPos = Vector3.zero;
	
	[HideInInspector]
	public Vector3 lookAtTarget;
	
	
	/// <summary>
	/// Position at the end of the previous Update. automaticJump and the turn-back code cast down
	/// from just behind it to find the platform just left, and initRespawnPos uses it as the
	/// respawn base.
	/// </summary>
	private Vector3 lastPos;
	
	/// <summary>
	/// angle is in radians from Atan2(x, y) of the stick, so 0 faces +z and pi/2 faces +x.
	/// lastAngle holds the previous frame's value for clothHandler.
	/// </summary>
	private float lastAngle;
	private float angle ;
	/// <summary>
	/// Forward speed along dir. Negative values move the player backwards, for example the -20 bow
	/// recoil or a wall bounce.
	/// </summary>
	private float speed ;
	/// <summary>
	/// Speed used while in the action state. It is set when a jump dash starts, copied into speed
	/// every frame of the dash and decayed there.
	/// </summary>
	private float dashingSpeed;
	/// <summary>
	/// Lunge speed of an attack: 30, or 15 with rightButton held, or 0 when no floor lies ahead. It
	/// decays while attacking.
	/// </summary>
	private float attackingSpeed;
	/// <summary>
	/// Ground speed cap, recomputed each frame from stick magnitude: 23 at full deflection, eased
	/// down toward 3 with rightButton held.
	/// </summary>
	private float maxSpeed = 23F;
	
	/// <summary>
	/// Speed applied while eventIndex is 4. playEventAnim sets it, and uses -5 when no value is
	/// passed.
	/// </summary>
	[HideInInspector]
	public float recoilHitSword ;
	
	/// <summary>
	/// Knockback speed set by setHealth. The event and falling branches of movement apply it and
	/// decay it toward zero.
	/// </summary>
	[HideInInspector]
	public float damageSpeed;
	private Rigidbody rb ;
	private Collider c;
	
	
	private Camera mainCamera;
	
	/// <summary>
	/// Set each Update by a linecast 100 units straight down against layer 8 only, so floor that is
	/// only on layer 23 does not count.
	/// </summary>
	private bool isGrounded;
	private bool lastIsGrounded;
	/// <summary>
	/// Marks that a landing has been handled. The falling branch of movement skips its landing
	/// choice while it is set and clears it the next frame.
	/// </summary>
	private bool landingFlag;
	
	/// <summary>
	/// Frame on which Start ran. FixedUpdate skips screen-edge clamping for the first 55 frames
	/// after it.
	/// </summary>
	private int frameCount;
	
	/// <summary>
	/// Chooses the fall mode. When false, gravity moves the player along -z (or +z with
	/// reverseGravity) and y velocity is zeroed. When true, gravity pulls world y down instead.
	/// </summary>
	private bool fallingForward; 
	/// <summary>
	/// Makes the next screen exit during a forward fall respawn the player at previousRespawnPos,
	/// and counts as a respawn even on the first exit.
	/// </summary>
	private bool tookDamageBeforeFalling;
	
	/// <summary>
	/// Flips the sign of z gravity. It is set when a wall lies between the player and the respawn
	/// depth, and cleared on landing or on any screen crossing.
	/// </summary>
	private bool reverseGravity;
	
	/// <summary>
	/// lastPlatStepped is the collider under the spot just left, as recorded by initRespawnPos.
	/// currentPlat is the collider found straight below by CalculateDistToGround, or null when that
	/// cast hits nothing.
	/// </summary>
	private Collider lastPlatStepped;
	private Collider currentPlat;

	/// <summary>
	/// Height of the collider's bottom above the top of the bounds of whatever is straight below,
	/// rounded to four decimals. It keeps its old value when the cast hits nothing.
	/// </summary>
	private float distToGround ;
	/// <summary>
	/// Eases from start to end along a quarter sine: value 0.5 gives sin(pi/4), about 0.707 of the
	/// way, and value 1 gives end.
	/// </summary>
	public static float Sinerp(float start, float end, float value){
        return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
    }
	
	/// <summary>
	/// Accumulates every fixed step while in the falling state: by 2 in z mode, or by fallingInc in
	/// y mode. It is reset to 0 in any other state, and landing resets it too.
	/// </summary>
	private float gravity ;
	/// <summary>
	/// Frame of the last wall step-up. stateHandler does not drop to idle within 10 frames of it.
	/// </summary>
	private int ignoreThisFrameVelocity;
	
	/// <summary>
	/// Predicted landing point from calculateLandingPos. Vector3.zero means there is none, and the
	/// landing choice in movement tests for that.
	/// </summary>
	private Vector3 screenLandingPos;
	
	/// <summary>
	/// True while a landing coroutine is waiting. It stops movement from switching the player into
	/// the forward fall.
	/// </summary>
	private bool waitIsTouchingSomethingIsRunning;
	/// <summary>
	/// Set when an airborne dash is lifted to its landing height. While it is set, the next landing
	/// skips landDown.
	/// </summary>
	private bool pushedUpFlag;
	/// <summary>
	/// Set when a forward fall has been entered or forced. While set, the falling branch skips its
	/// landing choice. The landing paths and exitWallException clear it.
	/// </summary>
	private bool fallingForwardFlag;

	private bool putOnFloorFlag;
	private bool isGettingDamage;
	/// <summary>
	/// Set once an automatic jump or fall has started, and cleared by collisions and landing.
	/// OnCollisionExit only starts another automatic jump while it is clear.
	/// </summary>
	private bool automaticJumpFlag;
	
	Animator anim;

	/// <summary>
	/// timerAttack is the fixedTime of the last attack. timerAttackLimit is the minimum gap before
	/// the next attack press is accepted.
	/// </summary>
	private float timerAttack;
	private float timerAttackLimit = 0.2F;
	/// <summary>
	/// True until the first forward landing in OnCollisionStay. Until then y gravity uses 1% of
	/// gravity instead of 10%.
	/// </summary>
	private bool startAnim = true;
   
	public Cloth cape;
	public Cloth robe;

	 //Variables lié aux états
    private int currentState;
	/// <summary>
	/// Full-path hashes of animator states, computed in Start and compared with the fullPathHash of
	/// layer 0 read at the top of each Update.
	/// </summary>
	private int actionState;
	private int fallingState;
	private int lastState;
	private int deathState ;
	private int deadState;
	private int endState;
	private int leavingLevelState;
	private int attackingState;
	private int eventState;
	private int grabState;
	private int bendingBowState;
	private int bowBendedState;
	private int firingBowState;

	/// <summary>
	/// Frame of the last damage that changed health. isTakingDamage reports true for 20 frames
	/// after it, and setHealth ignores new hits within 10 frames.
	/// </summary>
	private int damageCoolDown ;
	/// <summary>
	/// Prevents a second backToRunState from starting while one is waiting.
	/// </summary>
	private bool backToRunStateIsRunning;
	/// <summary>
	/// Once set, Update skips all normal control and runs only the end-of-level sequence.
	/// </summary>
	private bool endOfLevelReached;
	
	private bool lastRayCastHit;
	/// <summary>
	/// Set when a jump dash crosses a screen edge, so the dash switches to running as soon as the
	/// player is grounded. Cleared after two grounded frames outside the falling and action states.
	/// </summary>
	private bool hasCrossScreenDashing;
	
	/// <summary>
	/// Counts bottom-edge exits during a fall that come more than 0.4 s apart. Above 1 the next
	/// crossing respawns the player. Grounded frames reset it.
	/// </summary>
	private int outOfScreenCount;
	private float outOfScreenCountTimer;
	
	/// <summary>
	/// One clip is picked at random on each screen crossing, so the array needs at least one entry.
	/// </summary>
	public AudioClip[] outOfScreenSounds;
	private AudioSource audioSource ;
	public AudioClip bounceSound;
	public AudioClip wallHitSound;
	
	/// <summary>
	/// Scaled and positioned each fixed step from the player's height above ground.
	/// calculateLandingPos also moves it to the predicted landing spot.
	/// </summary>
	private Transform shadowPlayer;
	public GameObject runSmoke;
	private Transform popUp;
	/// <summary>
	/// Receives SetIntensity on landing, with the accumulated gravity or 130 just after a screen
	/// crossing.
	/// </summary>
	private GameObject smokeEmitter;
	
	private bool firstLevel;
	
	/// <summary>
	/// Hidden when a dash with a non-zero actionIndex crosses a screen edge.
	/// </summary>
	private TrailRenderer dash_TrailRenderer;
	
	/// <summary>
	/// respawnPos is where a failed fall puts the player back. previousRespawnPos is the one before
	/// it, used when the fall began with damage.
	/// </summary>
	private Vector3 respawnPos;
	private Vector3 previousRespawnPos;

	/// <summary>
	/// Culling mask layers 9 and 10 are shown only during a z-mode fall and hidden everywhere else.
	/// </summary>
	private Camera playerCam;

	/// <summary>
	/// Optional. It stays null when the scene has no "lightBeam", and the end-of-level and
	/// screen-crossing code then cannot use it.
	/// </summary>
	private GameObject lightBeam;
	/// <summary>
	/// Receives setHealth messages with the damage value.
	/// </summary>
	private Transform hb;
	private GameObject handSword;
	
	private GameObject handBow;
	
	private GameObject backSword;
	private GameObject backBow;
	
	/// <summary>
	/// Gate weapon use. switchActiveSword and switchActiveBow only show a hand weapon when the
	/// matching flag is set.
	/// </summary>
	public bool hasSword;
	public bool hasBow;
	
	/// <summary>
	/// Side of the grabbed box the player holds, as a unit axis. Its larger component fixes the
	/// only axis pushing can move along.
	/// </summary>
	private Vector2 grabbingDir;
	
	private float enLevelUpSpeed = 0.1f;
	
	/// <summary>
	/// Yaw the knockback keeps the player facing, set by setHealth.
	/// </summary>
	private Vector3 damageRotationEulerAngles;
	/// <summary>
	/// Per-step growth of y gravity during a forward fall: 0.05 until the first landing, then 0.5.
	/// </summary>
	private float fallingInc = 0.05F;
	
	/// <summary>
	/// currentGrab is the box reparented under the player. currentGrabBox is half its renderer
	/// size. fakeGrab is child 2, a copy of the box's mesh placed one screen away while grabbing.
	/// </summary>
	private Transform currentGrab;
	private Vector3 currentGrabBox;
	private GameObject fakeGrab;
	
	/// <summary>
	/// Original parent of the grabbed box, restored on drop.
	/// </summary>
	private Transform cgFather;
	
	/// <summary>
	/// Hidden while falling forward and shown again after landing or crossing a screen.
	/// </summary>
	private GameObject ghostMaster;
	
	private ParticleSystem transition_ParticleSys;
	private ParticleSystem transitionDust_ParticleSys;
	private ParticleSystem landing_ParticleSys;
	
	/// <summary>
	/// When false, FixedUpdate stops moving the shadow so it stays at the spot calculateLandingPos
	/// predicted. landing turns it back on 0.1 s later.
	/// </summary>
	private bool updateShadowPlayer=true;
	
	/// <summary>
	/// Makes sure speed is reversed only once when death comes with knockback.
	/// </summary>
	private bool deadFlag;
	/// <summary>
	/// Frame of the last bow draw. A new draw needs at least 30 frames after it.
	/// </summary>
	private int bowFrameInit;

	/// <summary>
	/// Records the frame count in sceneData before any Start runs.
	/// </summary>
	void Awake () {
		sceneData.firstFrame = Time.frameCount;
	}
	// Use this for initialization
	void Start () {
		


		// Start caches the animator on child 0 and many scene objects found by name.
		// GameObject.Find returns null for a missing name, and the chained GetComponent or
		// transform access then throws, so the scene must contain each named object.
		anim = this.transform.GetChild(0).GetComponent<Animator>();
		rb = this.GetComponent<Rigidbody>();
		
		c = this.GetComponent<Collider>();

		dash_TrailRenderer = GameObject.Find("player_trail").GetComponent<TrailRenderer>();
		
		hb = GameObject.Find("hb").transform;
		
		// The player starts facing down the screen, toward -z.
		dir.Set(0, -1);
		
		actionState = Animator.StringToHash("BaseLayer.player_actions");
		fallingState = Animator.StringToHash("BaseLayer.player_falling");
		deathState = Animator.StringToHash("BaseLayer.player_dying");
		deadState = Animator.StringToHash("BaseLayer.player_dead");
		leavingLevelState = Animator.StringToHash("BaseLayer.player_leavingLevel");
		endState = Animator.StringToHash("BaseLayer.player_end");
		attackingState = Animator.StringToHash("BaseLayer.player_attacking");
		eventState = Animator.StringToHash("BaseLayer.player_events");
		grabState = Animator.StringToHash("BaseLayer.player_grab");
		bendingBowState = Animator.StringToHash("BaseLayer.player_bendingBow");
		bowBendedState = Animator.StringToHash("BaseLayer.player_bowBended");
		firingBowState = Animator.StringToHash("BaseLayer.player_firingBow");
		
		
		audioSource = GetComponent<AudioSource>();
		
		playerCam = GameObject.Find("playerCam").GetComponent<Camera>();
		
		popUp = GameObject.Find("PopUp").transform;
		
		smokeEmitter = GameObject.Find("smokeEmitter");
		
		
		// The player begins inside the falling state with fallingForward set, so y gravity drops
		// it from 7.5 onto the floor, and OnCollisionStay performs the first landing.
		anim.Play("player_falling");
		fallingForward = true;
		sceneData.playerIsFalling = true;
		this.transform.position = new Vector3(this.transform.position.x, startPos.y + 7.5F, this.transform.position.z);

		
		mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		
		
		shadowPlayer = GameObject.Find("shadowPlayer").transform;
		// In Level_7 the shadow is hidden. OnTriggerExit and FixedUpdate also skip screen wrapping
		// and edge clamping in this scene.
		if(SceneManager.GetActiveScene().name == "Level_7") {
			shadowPlayer.GetComponent<Renderer>().enabled = false;
			firstLevel = true;
		}
		
		timerAttack = Time.fixedTime;
		
		handSword = GameObject.Find("sword");
		backSword = GameObject.Find("backSword");
		
		handBow = GameObject.Find("bow");
		
		backBow = GameObject.Find("backBow");
		

		if(GameObject.Find("lightBeam") != null){
			lightBeam = GameObject.Find("lightBeam");
			
			// With index 0 the beam's child 4 renderer and child 1 start hidden. The first screen
			// crossing reveals them and plays event 0 facing the beam.
			if(lightBeam.GetComponent<moveLight_script>().index == 0){
				lightBeam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled = false;
				lightBeam.transform.GetChild(1).gameObject.SetActive(false);
			} 
		}
		
		//affichage ou non de la holder de l'épée et de l'arc
		fakeGrab = this.transform.GetChild(2).gameObject;
		fakeGrab.SetActive(false);
		
		// A beam that is following a target gives the player the sword. Otherwise a player without
		// the sword gets its hand sword, back bow and child-path holder hidden.
		if(lightBeam != null && lightBeam.GetComponent<moveLight_script>().followingTarget){
			handSword.SetActive(false);
			this.transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).gameObject.SetActive(true);
			hasSword = true;
		} else if(!hasSword){
			handSword.SetActive(false);
			backBow.SetActive(false);
			this.transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).gameObject.SetActive(false);
		}
		
		
		if(!hasBow){
			backBow.SetActive(false);
			handBow.SetActive(false);
		}
		
		
		sceneData.playerPos = this.transform.position;
		sceneData.playerCollider = this.GetComponent<Collider>();
		
		ghostMaster = GameObject.Find("ghostMaster");
		
		// Each of the three particle systems is started with emission off and its shape bound to
		// this object's SkinnedMeshRenderer. The module structs write through to the system, so
		// em.enabled = false takes effect. EmitTransitionParticle later switches emission on
		// briefly.
		transition_ParticleSys = GameObject.Find("Particle_System_Screen_Transition").GetComponent<ParticleSystem>();
		transition_ParticleSys.Play();
		var em = transition_ParticleSys.emission;
		var sh = transition_ParticleSys.shape;
		sh.skinnedMeshRenderer = this.GetComponent<SkinnedMeshRenderer>();
		em.enabled = false;
		
		transitionDust_ParticleSys = GameObject.Find("Particle_System_Screen_Transition_solidDust").GetComponent<ParticleSystem>();
		transitionDust_ParticleSys.Play();
		var em2 = transitionDust_ParticleSys.emission;
		var sh2 = transitionDust_ParticleSys.shape;
		sh2.skinnedMeshRenderer = this.GetComponent<SkinnedMeshRenderer>();
		em2.enabled = false;
		
		landing_ParticleSys = GameObject.Find("Particle_System_Landing").GetComponent<ParticleSystem>();
		landing_ParticleSys.Play();
		var em3 = landing_ParticleSys.emission;
		var sh3 = landing_ParticleSys.shape;
		sh3.skinnedMeshRenderer = this.GetComponent<SkinnedMeshRenderer>();
		em3.enabled = false;
		
		frameCount = Time.frameCount;
		
		sceneData.playerDead = false;
		sceneData.cinematicMod = false;
		
		// Puts any held weapons away: the hand weapons are hidden and the back holders shown.
		switchActiveSword(false);
		switchActiveBow(false);
	}
	
	/// <summary>
	/// Shows the hand sword, the back bow and the child-path holder while hiding that holder's
	/// child 3. It then plays event 0 toward the main camera, so movement's event branch slows the
	/// player and turns it to face the camera.
	/// </summary>
	void ActivateSword () {
		handSword.SetActive(true);
		backBow.SetActive(true);
		this.transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).gameObject.SetActive(true);
		this.transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).GetChild(3).gameObject.SetActive(false);
		anim.SetFloat("eventIndex", 0);
		anim.Play("player_events");
		lookAtTarget = mainCamera.transform.position;
	}

	// Update is called once per frame
	void Update () {

		// The state is read before anything else because every handler compares against it. A
		// state started by anim.Play during this Update only appears here on a later frame, so the
		// rest of this frame still sees the old state.
		currentState = anim.GetCurrentAnimatorStateInfo(0).fullPathHash;
		
		// In a cinematic, speed eases to zero at rate 2.75 while FixedUpdate keeps applying it, so
		// the player glides to a stop. The early return also skips lastCatch and the sceneData
		// updates.
		if(sceneData.cinematicMod){
			speed = Mathf.Lerp(speed, 0, Time.deltaTime * 2.75F);
			return;
		}
		
		if(endOfLevelReached){
			

			// beamPos is the beam's x and z at the player's height, so the end state pulls the
			// player horizontally toward the beam at rate 2 per second.
			Vector3 beamPos = new Vector3(lightBeam.transform.position.x, this.transform.position.y, lightBeam.transform.position.z);

			if (currentState == endState) {
				
					this.transform.position = Vector3.Lerp(this.transform.position, beamPos, Time.deltaTime * 2.0F);
			} else if (currentState == leavingLevelState) {
				// lastState equals endState only on the first frame of leavingLevel, so the fade
				// is scheduled once.
				if(lastState == endState)
					Invoke ("fadeToWhite", 10.0F);
				
				// Above height 75 a level load is requested: the menu's child 2 for build index 7,
				// level 0 with PlayerPrefs cleared in demo mode, otherwise the next build index.
				// The check repeats on every frame above 75.
				if(this.transform.position.y >= 75F){
					if (SceneManager.GetActiveScene().buildIndex == 7) {
						GameObject.Find ("menu").transform.GetChild (2).gameObject.SetActive (true);
					} else if (sceneData.demo) {
						int demoIndex = 0;
						GameObject.Find("loadingFade").SendMessage("loadLevel", demoIndex);
						PlayerPrefs.DeleteAll();
					} else {
						GameObject.Find ("loadingFade").SendMessage ("loadLevel", SceneManager.GetActiveScene ().buildIndex + 1);
					}
				}
							// beamPos keeps the current height, so enLevelUpSpeed is added to y every
							// frame: the climb per frame, eased from 0.1 toward 0.5.
							if(enLevelUpSpeed < 4F){
								enLevelUpSpeed = Mathf.Lerp(enLevelUpSpeed, 0.5F, 0.025F * Time.deltaTime);
							}
							
							this.transform.position = beamPos + Vector3.up * enLevelUpSpeed;
				
			}
			
		} else if(currentState != deathState && currentState != deadState && Time.timeScale != 0  && !sceneData.playerDead) {
			
		 	joystick = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
			
		
			isGrounded = Physics.Linecast(this.transform.position, new Vector3(this.transform.position.x, this.transform.position.y - 100.0F, this.transform.position.z), 1<<8);

			if(currentState == fallingState){
				sceneData.setPlayerIsFalling(true);
			} else {
				sceneData.setPlayerIsFalling(false);
			}

			CalculateDistToGround();
			
			
			// The order matters: the ground cast and distance come first so automaticJump and the
			// input checks use this frame's values. inputHandler sets speed, dir and animations
			// before movement reads them.
			isGroundedEvent();

			/// INPUTS ///
			inputHandler();

			/// MOVEMENT ///
			movement();
			
			/// ANIMATIONS STATES ///
			stateHandler();
            
			/// CLOTH HANDLER ///
			clothHandler();
			

		} else {
			
			// Death with pending knockback reverses speed once, so the body slides away from its
			// facing.
			if(damageSpeed != 0 && !deadFlag){
				speed *= -1F;
				deadFlag = true;
			}
			
			// Probes for floor one unit ahead along the current velocity. The slide eases out only
			// while there is floor there and no blocked screen edge; otherwise it stops at once.
			Vector3 backCheckPos = this.transform.position + rb.velocity.normalized;
			
			bool backCheckFloor = Physics.Raycast(backCheckPos, -Vector3.up, offSetY() * 1.1F, 1<<8 | 1<<23);
			if(backCheckFloor && !checkOutOfScreenColl()) {
				speed = Mathf.Lerp(speed, 0, Time.deltaTime * 5F);
			} else {
				speed = 0;
			}
			
		}
		// The position and grab are published on every frame except cinematic ones, including
		// while dead.
		sceneData.playerPos = this.transform.position;
		sceneData.currentGrab = currentGrab;
		
		lastCatch();
	}
	
	
	
	
	/// <summary>
	/// FixedUpdate converts speed and dir into velocity, adds gravity, and sizes and places the
	/// shadow.
	/// </summary>
	void FixedUpdate() {
		
		
		Vector3 velocity = rb.velocity;

		Vector2 pos =   Camera.main.WorldToScreenPoint(this.transform.position);
		
		
		// The edge clamp is skipped in Level_7, while grabbing, and during the first 55 frames
		// after Start.
		if(SceneManager.GetActiveScene ().name != "Level_7" && !anim.GetBool("isGrabbing") && Time.frameCount - frameCount > 55){
			// The clamp only acts when checkOutOfScreenColl reports that the spot one screen over
			// is occupied. Then any dir component pushing into a 16-pixel (plus xOffSet) or
			// 14-pixel margin is clamped to point inward. Example: at pos.x 10 with offset 0, a
			// dir.x of -0.7 becomes 0.
			if(checkOutOfScreenColl()){
				
				float screenXOffSet = PlayerPrefs.GetFloat("xOffSet");
				
				float marginX = 16;
				float marginY = 14;
				
				if (pos.x < marginX + screenXOffSet)
					dir.x = Mathf.Clamp(dir.x, 0F, 1F);
				else if (pos.x > Screen.width - (marginX + screenXOffSet))
					dir.x = Mathf.Clamp(dir.x, -1F, 0F);

				if (pos.y < marginY)
					dir.y = Mathf.Clamp(dir.y, 0F, 1F);
				else if (pos.y > Screen.height - marginY)
					dir.y = Mathf.Clamp(dir.y, -1F, 0F);
				
			}
		}
		

		
		// z motion is scaled by linX = Map(1, 1.5, 0.5, 1, |dir.y|). |dir.y| up to 0.5 gives 1, 1
		// gives 1.5, and 0.75 gives 1.25.
		velocity.x = dir.x * speed;
        float linX = Map(1F, 1.5F, 0.5F, 1F, Mathf.Abs(dir.y));
        velocity.z = dir.y * speed * linX;
		
		
	


		// In z mode, gravity is added to velocity along -z (or +z with reverseGravity) and y is
		// zeroed. In forward mode, y keeps the rigidbody's own velocity and loses 1% of gravity
		// per step before the first landing, or 10% after.
		if(!fallingForward){
			if(reverseGravity){
				velocity.z += gravity;
			} else {
				velocity.z -= gravity;
			}
			
			velocity.y = 0;
		} else {
			if(startAnim){
				velocity.y -= gravity * 0.01F;
			} else {
				velocity.y -= gravity * 0.1F;
			}
		}
		
		
		// While falling, dir decays by 0.92 per fixed step, to about 0.43 of its value after 10
		// steps. gravity keeps growing, and any other state resets it to 0.
		if(currentState == fallingState){
			dir.x *= 0.92F;
			dir.y *= 0.92F;
			
			if(!fallingForward){
				gravity += 2;
			} else {
			
				gravity += fallingInc;
			}
			
		} else {
			gravity = 0;
		}

		rb.velocity = velocity;



		// Shadow scale is Map(1.5, 0.8, 2.5, finalShadowScale, distance): distance up to 2.5 gives
		// 1.5, and distance at or past the limit gives 0.8. Airborne uses the 3D distance with
		// limit 60; grounded uses the vertical gap with limit 10, so a 6.25 gap gives 1.15.
		float finalShadowScale = 60.0F;
		CalculateDistToGround();
		
		float shadowDistance = Vector3.Distance(this.transform.position, shadowPlayer.position);
		if (isGrounded == true && currentState != fallingState) {
		
            shadowDistance = this.transform.position.y - shadowPlayer.position.y;
			finalShadowScale = 10;
		}

		float shadowScale = Map(1.5F, 0.8F, 2.5F, finalShadowScale, shadowDistance);

		shadowPlayer.localScale =  Vector3.one *  shadowScale;
		
		

		// transform y minus offSetY is the collider's bottom, and minus distToGround is the floor
		// top, so the shadow sits one unit above the floor under the player.
		if(updateShadowPlayer){
			shadowPlayer.position = new Vector3(this.transform.position.x, this.transform.position.y - (distToGround + offSetY() - 1), this.transform.position.z);
		}


		}
	
	
	/// <summary>
	/// Two grounded frames in a row outside falling and action reset the fall counter and the
	/// cross-screen dash flag. Stepping off ground outside the falling state starts automaticJump.
	/// </summary>
	void isGroundedEvent(){
		
		if(isGrounded && lastIsGrounded){
			if(currentState != fallingState && currentState != actionState){
			
				outOfScreenCount = 0;
				hasCrossScreenDashing = false;
			}
		} else if(!isGrounded && lastIsGrounded){
			if(currentState != fallingState){
				automaticJump();
			}
		}
		
		
		
	}



	/// <summary>
	/// Runs when the player leaves ground. It first records a respawn point from the platform under
	/// a spot 0.6 units behind the previous position. Then it either falls plainly, cancels a grab,
	/// bow or attack into a fall, or starts a jump dash. It does nothing once health is at or below
	/// zero.
	/// </summary>
	void automaticJump(){
		
		
		
		if(sceneData.playerHealth <= 0){
			return;
		}
		
		
		RaycastHit lastPlatHit;

		bool lastPlatCheck = Physics.Raycast(lastPos - this.transform.forward * 0.6F, -Vector3.up, out lastPlatHit, 100, (1<<23) | (1<<8) );
		
		automaticJumpFlag = true;

		if(lastPlatCheck){
		
			initRespawnPos(lastPlatHit.collider);
		}

		
		// Walking slowly means rightButton is held at a speed below 8 while not grabbing. That, or
		// recent damage, turns the edge into a fall with no dash.
		bool walkingSlowly =  Input.GetButton ("rightButton") && speed < 8F && !anim.GetBool("isGrabbing");
		
		
		
		if( isTakingDamage() || walkingSlowly) {
			
			initFall();
			checkFallingForward();
			if(isTakingDamage()){
				tookDamageBeforeFalling = true;
			}
			
		} else if(anim.GetBool("isGrabbing") || usingBow() || currentState == attackingState){
		
			if(!isGrounded){
				anim.Play("player_falling");
				
				initFall();
				if(rb.velocity.z > 0){
					fallingForward = true;
				}
			}
			
			switchActiveSword(false);
			switchActiveBow(false);
			
			if(anim.GetBool("isGrabbing")){
				dropGrabbedObject();
			}

		} else if(currentState != actionState) {
			
			if(this.transform.childCount >= 4 && this.transform.GetChild(3) != null){
				this.transform.GetChild(3).parent = popUp;
			}

			
			// jumpSpeedMP = Map(1, 0.6, 0.1, 1, |dir.y|), so moving along z shortens the dash. A
			// running jump (state 2) without rightButton gets 40 times the factor: with |dir.y|
			// 0.55 that is 0.8, giving 32. Walking gets 20, and rightButton or speed at most 0.8
			// halve each value.
			float jumpSpeedMP = Map(1F, 0.6F, 0.1F, 1F, Mathf.Abs(dir.y));
			
			if(Input.GetButton("rightButton") || speed <= 0.8F){
				dashingSpeed = anim.GetInteger("state") == 2  ? 25 * jumpSpeedMP : 12.5F * jumpSpeedMP;
			}else{
				dashingSpeed = anim.GetInteger("state") == 2  ? 40 * jumpSpeedMP : 20F * jumpSpeedMP;
			}

			playActionAnim(0);
			
			bool rbCheck = Physics.Raycast(this.transform.position + rb.velocity.normalized  * 10, -Vector3.up, 3.5F, (1<<23) | (1<<8) );
			
			
		}


		switchActiveSword(false);
		switchActiveBow(false);
		
		
	}
	
	
	
	/// <summary>
	/// At most one branch runs per frame, in priority order: a press, bow draw, bow release,
	/// attack, grab press, grab release, grab held, and the stray-grab cleanup.
	/// </summary>
	void inputHandler(){
		
		
		
		// An accepted a press does nothing, but it still blocks every lower branch for that frame.
		if(Input.GetButtonDown("aButton") && currentState != fallingState && currentState != actionState &&  currentState != eventState && !anim.GetBool("isGrabbing") && !usingBow()){
			
		}else if(Input.GetButtonDown("bButton") && currentState != actionState &&  currentState != eventState && isGrounded && !anim.GetBool("isGrabbing") && currentState != attackingState && hasBow && currentState != fallingState && distToGround < 0.1F && Time.frameCount - bowFrameInit > 30){
			// A draw needs the player grounded and within 0.1 of the floor, with the bow, and more
			// than 30 frames since the last draw. It resets arrow charge and the fire flag and
			// brings the bow to hand.
			arrowSpeed = 0;
			bowFrameInit = Time.frameCount;
			anim.SetBool("fireArrow", false);
			anim.Play("player_bendingBow");
			
			switchActiveBow(true);
			switchActiveSword(false);
		}else if(Input.GetButtonUp("bButton") && usingBow()){
			if(currentState == bowBendedState){
				anim.SetBool("fireArrow", true);
				dir = new Vector2(this.transform.forward.x, this.transform.forward.z);
				
				if(!checkOutOfScreenColl()){
					speed = -20F;
				}
			} else {
				anim.Play("player_idle");
				anim.SetInteger("state", 0);
				if(speed > 18){
					switchActiveBow(false);
					anim.Play("player_running");
					anim.SetInteger("state", 2);
				}else if(speed > 10){
					anim.Play("player_walking");
					anim.SetInteger("state", 1);
				}
			}
			
			
			
		} else if(Input.GetButtonDown("xButton") && distToGround < 1.5F && currentState != fallingState && isGrounded && currentState != eventState && lastIsGrounded && Time.fixedTime - timerAttack > timerAttackLimit && !anim.GetBool("isGrabbing") && !usingBow() && hasSword){
			
			// An attack needs the sword, grounded on two frames, within 1.5 of the floor, and the
			// attack gap elapsed. The player is snapped onto the floor first.
			switchActiveSword(true);
			switchActiveBow(false);
			
			
			putOnFloor();
			
			
			// A press between 0.2 and 0.7 s after the previous attack advances attackIndex from 0
			// to 1 and raises the gap to 0.7 s. The following press then lands after 0.7 s and
			// starts over at 0.
			if(Time.fixedTime - timerAttack < 0.7F){
				anim.SetFloat("attackIndex", anim.GetFloat("attackIndex") + 1);
				timerAttackLimit = 0.7F;
				if(anim.GetFloat("attackIndex") > 1){
					anim.SetFloat("attackIndex", 0);
					timerAttackLimit = 0.2F;
				}
			} else {
				anim.SetFloat("attackIndex", 0);
				timerAttackLimit = 0.2F;
			
			}
			
			if(joystick.magnitude > 0.5F){
				angle = Mathf.Atan2(joystick.x, joystick.y);
				this.transform.eulerAngles = new Vector3(0, angle*Mathf.Rad2Deg, 0);
			}
			
			
			timerAttack = Time.fixedTime;
			anim.Play("player_attacking", 0, 0);
			
			
			
			// The lunge only happens when floor lies within 1.2 times offSetY below a point 2.2
			// units ahead, so an attack does not carry the player off a ledge.
			Vector3 rDir = this.transform.position  + this.transform.forward * 2.2F;
			bool centerCheck = Physics.Raycast(rDir, -Vector3.up, offSetY() * 1.2F, (1<<8) | (1<<23));
			
			if(centerCheck) {
				
				if(!Input.GetButton("rightButton")){
					attackingSpeed = 30;
				} else {
					attackingSpeed = 15;
				
				}
			} else {
				attackingSpeed = 0;
			}
			
			// With no stick input the lunge goes straight ahead along the facing.
			if(joystick.magnitude == 0){
				dir.Set(this.transform.forward.x, this.transform.forward.z);
			}
		
		} else if(Input.GetButtonDown("yButton") && isGrounded && currentState != actionState && currentState != eventState && currentState != fallingState && !usingBow() && currentState != attackingState) {
			// Casts 3 units along the last facing angle on layer 23. Only box colliders continue:
			// the tag check controls the grab animation and side, but the reparenting and fakeGrab
			// setup below run for any box collider hit.
			RaycastHit hit;
			int layerMask = 1<<23;
			
			bool rCheck = Physics.Raycast(this.transform.position, new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)), out hit, 3.0F, layerMask);
			

			if(rCheck && hit.collider.GetType() == typeof(BoxCollider)){
				if(hit.collider.tag == "pushable" || hit.collider.tag == "cameraTargettable"){
					anim.Play("player_grab");
					anim.SetBool("isGrabbing",  true);
					
					Vector3 b = hit.collider.bounds.size * 0.5F;
					Vector3 playerSize =  c.bounds.size;
					
					Vector3 testTransform = this.transform.position;
					// The side is picked from where the player stands relative to the box's x
					// extent, then by z. The player is turned to face the box, and grabbingDir
					// points from the player toward it.
					if(this.transform.position.x < hit.transform.position.x - b.x ){
						grabbingDir.Set(1, 0);
						this.transform.eulerAngles = new Vector3(0, 90, 0);
						testTransform.x = hit.transform.position.x - (b.x + playerSize.x);
					}else if(this.transform.position.x > hit.transform.position.x + b.x ){
						grabbingDir.Set(-1, 0);
						dir.y = 0;
						this.transform.eulerAngles = new Vector3(0, -90, 0);
						testTransform.x = hit.transform.position.x + (b.x + playerSize.x);
					}else if(this.transform.position.z > hit.transform.position.z){
						this.transform.eulerAngles = new Vector3(0, 180, 0);
						grabbingDir.Set(0, -1);
						testTransform.z = hit.transform.position.z + (b.z + playerSize.z * 2);
					}else {
						this.transform.eulerAngles = new Vector3(0, 0, 0);
						grabbingDir.Set(0, 1);
						testTransform.z = hit.transform.position.z - (b.z + playerSize.z);
					}
					
				}
				speed = 0;
				dir.Set(0, 0);
				
				switchActiveSword(false);
				switchActiveBow(false);

				// The box becomes a child of the player so it moves with it. dropGrabbedObject
				// restores cgFather.
				cgFather = hit.collider.gameObject.transform.parent;
				
				currentGrab = hit.transform;
				currentGrab.transform.parent = this.transform;
				
				currentGrabBox = currentGrab.GetComponent<Renderer>().bounds.size * 0.5F;
				
				fakeGrab.SetActive(true);
				
				// vertExtentFG is the full visible height in world units and horzExtentFG the
				// width. The copy is offset by one width in x or two heights in z, the same
				// amounts OnTriggerExit moves the player when crossing an edge.
				Vector3 fakeGrabPos = currentGrab.position;
				
				float vertExtentFG = Camera.main.orthographicSize * 2.0F;
    			float horzExtentFG = vertExtentFG * Camera.main.aspect;
				
				if(grabbingDir.x == 1){
					fakeGrabPos.x -= horzExtentFG;
				} else if(grabbingDir.x == -1){
					fakeGrabPos.x += horzExtentFG;
				} else if(grabbingDir.y == 1){
					fakeGrabPos.z -= vertExtentFG * 2F;
				}else if(grabbingDir.y == -1){
					fakeGrabPos.z += vertExtentFG * 2F;
				}
				
				
				fakeGrab.name = "fakeGrab (" + currentGrab.name +")";
				// The mesh is instantiated so the copy has its own mesh. Renderer.material also
				// gives the copy its own material instance, so the bright emission and zero
				// metallic do not change the original box.
				Mesh meshCopy = currentGrab.GetComponent<MeshFilter>().sharedMesh;
				Mesh mesh = Instantiate(meshCopy);
				fakeGrab.GetComponent<MeshFilter>().sharedMesh = mesh;
				
				fakeGrab.transform.position = fakeGrabPos;
				fakeGrab.transform.localScale = currentGrab.transform.localScale;
				fakeGrab.transform.rotation = currentGrab.transform.rotation;
				fakeGrab.transform.parent = this.transform;

				fakeGrab.GetComponent<fakeGrab_script>().linkedObj = currentGrab;
				fakeGrab.GetComponent<fakeGrab_script>().father = cgFather;
				
				fakeGrab.GetComponent<Renderer>().material = currentGrab.GetComponent<Renderer>().material;
				fakeGrab.GetComponent<Renderer>().material.SetColor("_EmissionColor", new Color(5, 5, 5));
				
				fakeGrab.GetComponent<Renderer>().material.SetFloat("_Metallic", 0);
				

				// The copy takes the box's layer so it collides and gets detected the same way.
				fakeGrab.layer = currentGrab.gameObject.layer;
				

			}
			
		} else if(Input.GetButtonUp("yButton")){
			
			// Releasing y always clears the grab flag, and drops the box when one is held.
			anim.SetBool("isGrabbing", false);
			if(currentGrab != null){
				dropGrabbedObject();
			}
			
		} else if(Input.GetButton("yButton")){
			

		
			// While y is held, a box still parented to the player keeps the grab animation
			// playing. A layer-18 box that has been unparented elsewhere ends the grab.
			if(currentGrab != null){

				if(currentGrab.transform.parent == this.transform && currentState != grabState){
					anim.Play("player_grab");
				} else if(currentGrab.transform.parent != this.transform && anim.GetBool("isGrabbing") && currentGrab.gameObject.layer == 18){
					anim.SetBool("isGrabbing", false);
				}
			}
		} else if(!Input.GetButton("yButton") && currentGrab != null){
			if(currentGrab.transform.parent == this.transform){
				dropGrabbedObject();
				anim.SetBool("isGrabbing", false);
			}
		}
	}
	
	/// <summary>
	/// Unlinks and hides the copy and gives the box back to its original parent. It needs
	/// currentGrab to be non-null.
	/// </summary>
	void dropGrabbedObject(){


		fakeGrab.name = "fakeGrab";
		fakeGrab.GetComponent<fakeGrab_script>().linkedObj = null;
		fakeGrab.GetComponent<fakeGrab_script>().father = null;

		fakeGrab.SetActive(false);
		currentGrab.transform.parent = cgFather;

		currentGrab = null;


	}
	
	/// <summary>
	/// Finishes a z-mode landing. If nothing is touched one unit ahead along the velocity
	/// (half-height box) and the player is near the floor, it lands at once if grounded; otherwise
	/// it waits frame by frame until the probe is clear. landingFlag is set before landing, so
	/// landing skips its animation, smoke and gravity reset.
	/// </summary>
	IEnumerator waitIsTouchingSomething(){
		if(!isTouchingSomething(this.transform.position + rb.velocity.normalized, new Vector3(c.bounds.size.x, c.bounds.size.y * 0.5F, c.bounds.size.z)) && distToGround < 0.2F){
			if(isGrounded){
				waitIsTouchingSomethingIsRunning = false;
				landingFlag = true;
				fallingForwardFlag = false;
				landing();
			}
			
			
			
			yield break;
		}
		waitIsTouchingSomethingIsRunning = true;
	
		while(isTouchingSomething(this.transform.position + rb.velocity.normalized, new Vector3(c.bounds.size.x, c.bounds.size.y * 0.5F, c.bounds.size.z)) && distToGround < 0.2F){
			yield return null;
		}
		
		
		waitIsTouchingSomethingIsRunning = false;
		landingFlag = true;
		fallingForwardFlag = false;
		landing();
		
		yield break;
		
	}
	
	
	/// <summary>
	/// Handles a landing more than 1.5 units above the floor. The target is floor height, 2 units
	/// further toward -z. With diffY 3 the player must move 7.4 units toward -z before being set at
	/// ground height, 2 units below its starting z. Only the grounded path clears the running flag.
	/// </summary>
	IEnumerator landDown(){

		waitIsTouchingSomethingIsRunning = true;
		Vector3 landingPos = new Vector3(this.transform.position.x, this.transform.position.y - distToGround, this.transform.position.z - 2F);
		float diffY = distToGround;
		
		bool wait = true;
		while(wait){
			
			Vector3 limit = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z + diffY * 1.8F);
			if(limit.z < landingPos.z){
				this.transform.position = new Vector3(this.transform.position.x, landingPos.y, landingPos.z);
				wait = false;
			}
			
			yield return null;
			
		}
		
		
		while(isTouchingSomething(this.transform.position, new Vector3(c.bounds.size.x, c.bounds.size.y * 0.5F, c.bounds.size.z))){
			yield return null;
		}
		
		
		
		if(isGrounded){
			waitIsTouchingSomethingIsRunning = false;
			landing();
			
		}
	}
	
	/// <summary>
	/// Used when the player is above the predicted landing z. It waits until the player passes
	/// below that z, then waits while overlapping something. If no overlap was ever seen, it moves
	/// the player forward by half the remaining distance: 4 units away gives +2 z.
	/// </summary>
	IEnumerator landUp(){
		waitIsTouchingSomethingIsRunning = true;

		bool wait = true;
		bool adjustLandingPos = true;
		while(wait){
			if(this.transform.position.z < screenLandingPos.z){
				wait = false;
			}
			yield return null;
		}
		while(isTouchingSomething(this.transform.position, new Vector3(c.bounds.size.x, c.bounds.size.y * 0.5F, c.bounds.size.z))){
			adjustLandingPos = false;
			yield return null;
		}
		if(isGrounded){
			
			
			if(adjustLandingPos){
				float d = Vector3.Distance(this.transform.position, screenLandingPos);

				this.transform.position += Vector3.forward * (d / 2);
			}

			waitIsTouchingSomethingIsRunning = false;
			landing();
			
		}
	}
	
	
	
	/// <summary>
	/// Starts a fall. Within 1.5 of the floor while grounded, the player is snapped back onto it
	/// instead. An overlap zeroes sideways motion. Speeds below 5 are multiplied by 5: 3 becomes
	/// 15, 0 stays 0, and -2 becomes -10.
	/// </summary>
	void initFall(){
		
		if(sceneData.playerHealth <= 0){
			return;
		}
		CalculateDistToGround();
		if(distToGround < 1.5F && isGrounded){
			putOnFloor();
			
		} else {
			anim.Play("player_falling");
		}
		
		if(isTouchingSomething(this.transform.position, new Vector3(c.bounds.size.x, c.bounds.size.y * 0.5F, c.bounds.size.z))){
		    dir.Set(0, dir.y);
		}
		
		if(speed < 5){
			speed *= 5;
		}
		
	}
	
	void movement(){
		
		// On the first frame after a dash ends, the fall starts at nearly the dash speed: Lerp
		// with deltaTime 1/60 turns 32 into about 31.47. An airborne z-mode fall freezes the
		// shadow at the predicted landing spot.
		if(currentState != actionState && lastState == actionState) {
			initFall();
			speed = Mathf.Lerp(dashingSpeed, 0, 1 * Time.deltaTime);
			
		
			checkFallingForward();
			
			if(!isGrounded && !fallingForward){
				updateShadowPlayer = false;
				calculateLandingPos();
			}


			pushedUpFlag = false;
		} else if(currentState == fallingState) {
				
			// Knockback is applied in a fall only when x velocity exceeds 20 within 70 frames of
			// the damage. After that speed is clamped to ±45 and eased toward zero at rate 2.
			if(damageSpeed != 0){
				if(rb.velocity.x > 20 && Time.frameCount - damageCoolDown < 70 ){
					speed = damageSpeed;
					damageSpeed = 0;
				}
		
			}
			
			speed = Mathf.Clamp(speed, -45F, 45F);
			speed = Mathf.Lerp(speed, 0, Time.deltaTime * 2);

			// On the frame a z-mode fall becomes grounded, one landing coroutine is chosen. landUp
			// runs if the player is past a predicted landing, landDown if the player is high above
			// the floor without a push-up, and waitIsTouchingSomething otherwise.
			if(!landingFlag && !fallingForwardFlag){
				
				if(!lastIsGrounded && isGrounded){
					



					if(!fallingForward) {

						CalculateDistToGround();
						

						if(this.transform.position.z > screenLandingPos.z && screenLandingPos != Vector3.zero){
							StartCoroutine(landUp());

						} else if(distToGround > 1.5F && !pushedUpFlag){
							StartCoroutine(landDown());
							
						} else {
							StartCoroutine(waitIsTouchingSomething());
						}
						

					}
				} else if(isGrounded && !waitIsTouchingSomethingIsRunning){
					// Grounded without a landing coroutine waiting, the player switches to the
					// forward fall and the ghost is hidden.
					fallingForward = true;
					ghostMaster.SetActive(false);
				} else if(!isGrounded){
					calculateLandingPos();
					if(this.transform.position.y < screenLandingPos.y && !fallingForward){

						float landYDiff = screenLandingPos.y - this.transform.position.y;
						this.transform.position =  new Vector3(this.transform.position.x, screenLandingPos.y, this.transform.position.z - landYDiff * 1.8F);
					}
					
				}
				// In a z-mode fall the collider is a trigger, so the player passes through
				// geometry, and camera layers 9 and 10 are shown. In a forward fall the collider
				// is solid and those layers are hidden.
				if(!fallingForward){
					c.isTrigger = true;
					
					playerCam.cullingMask |= (1<<9); 
					playerCam.cullingMask |= (1<<10); 
					
				} else {
					c.isTrigger = false;
					playerCam.cullingMask &= ~(1 << 9);
					playerCam.cullingMask &= ~(1 << 10);
				}
				
			} else {
				// After a landing is handled, the player is made solid again. If moving toward +z,
				// a forward ray at height -0.18 finds the next layer-8 ledge, and a ray down from
				// height 20, two units past it, finds its top. The player is snapped onto that top
				// at the hit z when z plus 1.8 times its height above that top passes the hit
				// point.
				landingFlag = false;
				
				c.isTrigger = false;
				
				
				playerCam.cullingMask &= ~(1 << 9);
				playerCam.cullingMask &= ~(1 << 10);
				
				
				if(rb.velocity.z > 0){
					
					RaycastHit hitDownPF;

		
					bool hitDownPFCheck = Physics.Raycast(new Vector3(this.transform.position.x, -0.18F, this.transform.position.z), Vector3.forward, out hitDownPF, Mathf.Infinity, 1<<8);
					if(hitDownPFCheck){
						Vector3 aboveLedge = new Vector3(hitDownPF.point.x, 20F, hitDownPF.point.z) + this.transform.forward * 2;
						
						RaycastHit hit;
						
						bool hitCheck = Physics.Raycast(aboveLedge, -Vector3.up, out hit, Mathf.Infinity, (1<<23) | (1<<8));
						if(hitCheck) {
							float newHeightForFall = hit.collider.bounds.center.y + hit.collider.bounds.size.y * 0.5F + offSetY();
							
							float currentDiffY = this.transform.position.y - (hit.collider.bounds.center.y + hit.collider.bounds.size.y * 0.5F + offSetY());
							
							Vector3 limitTest = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z + currentDiffY * 1.8F);
							if(limitTest.z > hit.point.z){
								this.transform.position =  new Vector3(this.transform.position.x, newHeightForFall, hit.point.z);
							}
						
						}
					}
					
				}
				
			}
			
		} else if(anim.GetBool("isGrabbing")) {
			
			// Pulling a box named pushCube ramps speed by 0.5 per frame until it reaches 6, and
			// caps it at maxSpeed.
			if(currentGrab != null){
				string grabName = currentGrab.gameObject.name;
				if(grabName.StartsWith("pushCube", System.StringComparison.Ordinal) && currentGrab.transform.parent == this.transform){
					if(speed < 6){
						speed += 0.5F;
					} else if(speed > maxSpeed){
						speed = maxSpeed;
					}
				}
			}
			
			float pushDiff;
			// Motion is locked to the grab axis. pushDiff is |stick - grabbingDir| on that axis.
			// With grabbingDir.x 1, stick 0.5 gives 0.5 (pushing, index 1), 0 gives 1 (index 0),
			// and -0.5 gives 1.5 (pulling, index 2).
			if(Mathf.Abs(grabbingDir.x) > Mathf.Abs(grabbingDir.y)){
				dir.y = 0;
				dir.x = joystick.x;
				pushDiff = Mathf.Abs(joystick.x - grabbingDir.x);
			} else {
				dir.x = 0;
				dir.y = joystick.y;
				pushDiff = Mathf.Abs(joystick.y - grabbingDir.y);
			}
			
			// While pulling, the player's own screen edge is checked. Otherwise the box's position
			// with its half-size is checked, and a blocked edge stops all motion.
			if(pushDiff > 1){
				if(currentGrab != null && checkOutOfScreenColl()){
					speed = 0;
				}
				anim.SetFloat("pushingIndex", 2);
			} else if(pushDiff == 1){
				anim.SetFloat("pushingIndex", 0);
				if(currentGrab != null && checkOutOfScreenColl(currentGrab.position, currentGrabBox)){
					speed = 0;
				}
			} else if(pushDiff < 1){
				if(currentGrab != null && checkOutOfScreenColl(currentGrab.position, currentGrabBox)){
					speed = 0;
				}
				anim.SetFloat("pushingIndex", 1);
			}
			
		} else if(usingBow()) {
			
			// While using the bow, speed eases out at rate 1, or 2 with rightButton, over floor
			// and away from a blocked edge; otherwise it stops. Each frame adds one to the arrow
			// charge, so at 60 fps the cap of 80 takes about 1.3 s.
			Vector3 bowCheckPos = this.transform.position + rb.velocity.normalized;
			bool bowCheckFloor = Physics.Raycast(bowCheckPos, -Vector3.up, offSetY() * 1.1F, (1<<8) | (1<<23));
			if(bowCheckFloor && !checkOutOfScreenColl()){
				float bowSlowDown = 1F;
				if(Input.GetButton("rightButton")){
					bowSlowDown = 2F;
				}
				speed = Mathf.Lerp(speed, 0, Time.deltaTime * bowSlowDown);
			} else {
				speed = 0;
			}
			
			if(joystick.magnitude > 0.1F){
				angle = Mathf.Atan2(joystick.x, joystick.y);
				this.transform.eulerAngles = new Vector3(0, angle*Mathf.Rad2Deg, 0);
			}
			
			arrowSpeed++;
			arrowSpeed = Mathf.Clamp(arrowSpeed, 0, 80);
			
		} else if(currentState == eventState) {
			// Event 0 without knockback eases all three speeds to zero at rate 7. With knockback,
			// speed follows the decaying damageSpeed along the damage facing. A non-zero
			// lookAtTarget turns the player toward it at its own height.
			if(anim.GetFloat("eventIndex") == 0){
				
				if(damageSpeed  == 0){
					speed = Mathf.Lerp(speed, 0, 7 * Time.deltaTime);
					dashingSpeed = Mathf.Lerp(dashingSpeed, 0, 7 * Time.deltaTime);
					attackingSpeed = Mathf.Lerp(attackingSpeed, 0, 7 * Time.deltaTime);
				} else {

					if(!checkOutOfScreenColl()){
						speed = damageSpeed;
					}
					damageSpeed = Mathf.Lerp(damageSpeed, 0, 2.5F * Time.deltaTime);
					this.transform.eulerAngles = damageRotationEulerAngles;
					dir = new Vector2(this.transform.forward.x, this.transform.forward.z);
				}
				
				if(lookAtTarget != Vector3.zero){
					lookAtTarget.y = this.transform.position.y;
					this.transform.LookAt(lookAtTarget);
				}
				
			} else if(anim.GetFloat("eventIndex") == 1){
				// Event 1 is the damage event. Speed follows damageSpeed, which decays at rate
				// 2.5, and the player keeps facing damageRotationEulerAngles.
				if(!checkOutOfScreenColl()){
					speed = damageSpeed;
				}
				damageSpeed = Mathf.Lerp(damageSpeed, 0, 2.5F * Time.deltaTime);
				this.transform.eulerAngles = damageRotationEulerAngles;
				dir = new Vector2(this.transform.forward.x, this.transform.forward.z);
			}  else if(anim.GetFloat("eventIndex") == 2){
				// Events 2 and 3 stop the player, and 3 also resets the movement state to idle.
				// Event 4 applies recoilHitSword.
				speed = 0;
			} else if(anim.GetFloat("eventIndex") == 3){
				speed = 0;
				anim.SetInteger("state", 0);
			} else if(anim.GetFloat("eventIndex") == 4){
				speed = recoilHitSword;
			} else if(anim.GetFloat("eventIndex") == 5){
				
				// Event 5 is a skid. It eases speed and dash speed out at rate 4 over floor one
				// unit ahead, or stops at once without floor. It also starts a fall when more than
				// 1.5 units above the floor.
				Vector3 cDir = this.transform.position  + this.transform.forward * 1;
				bool centerCheck = Physics.Raycast(cDir, -Vector3.up, offSetY() * 1.5F, (1<<8) | (1<<23));
				if(centerCheck) {
					speed = Mathf.Lerp(speed, 0, Time.deltaTime * 4);
					dashingSpeed = Mathf.Lerp(dashingSpeed, 0, Time.deltaTime * 4);
				}  else {
					speed = 0;
					dashingSpeed = 0;
				}
				
				if(distToGround > 1.5F){
					initFall(); 
				}
			} 

		} else if(currentState == attackingState) {
			// The attack lunge decays at rate 5 while floor lies 2 units ahead, and is zeroed as
			// soon as there is none.
			speed = attackingSpeed;
			
			Vector3 centerDir = this.transform.position  + this.transform.forward * 2;
			bool centerCheck = Physics.Raycast(centerDir, -Vector3.up, offSetY() * 1.1F, (1<<8) | (1<<23));
			
			if(centerCheck) {							
				attackingSpeed = Mathf.Lerp(attackingSpeed, 0, 5 * Time.deltaTime);
			}  else {
				attackingSpeed = 0;
			}
			
		} else if(currentState == actionState) {

			
			// A dash that crossed a screen edge switches to running once grounded within 0.2.
			// speed copies dashingSpeed, which decays at rate 1.
			CalculateDistToGround();

			if(hasCrossScreenDashing && isGrounded && distToGround < 0.2F){
				anim.Play("player_running");
			}
			
			speed = dashingSpeed;
			
			dashingSpeed = Mathf.Lerp(dashingSpeed, 0F, Time.deltaTime);
			if(!isGrounded){
				
				// When airborne and moving toward +z this is the same ledge snap as in the falling
				// branch, with layer 14 added to the top cast and a factor of 2.2 instead of 1.8.
				if(rb.velocity.z > 0){

					RaycastHit hitDown;

			
					bool hitDownCheck = Physics.Raycast(new Vector3(this.transform.position.x, -0.18F, this.transform.position.z), Vector3.forward, out hitDown, Mathf.Infinity, 1<<8);

					if(hitDownCheck){
						Vector3 aboveLedge = new Vector3(hitDown.point.x, 20F, hitDown.point.z) + this.transform.forward * 2;

						RaycastHit hit;
						
						bool hitCheck = Physics.Raycast(aboveLedge, -Vector3.up, out hit, Mathf.Infinity, (1<<23) | (1 << 8) | (1 << 14));
						if(hitCheck) {
							float newHeightForFall = hit.collider.bounds.center.y + hit.collider.bounds.size.y * 0.5F + offSetY();
							
							float currentDiffY = this.transform.position.y - (hit.collider.bounds.center.y + hit.collider.bounds.size.y * 0.5F + offSetY());
							
							Vector3 limitTest = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z + currentDiffY * 2.2F);
							if(limitTest.z > hit.point.z){
								this.transform.position =  new Vector3(this.transform.position.x, newHeightForFall, hit.point.z);
							}
						}
					}
					
				}
				
			}
			// Airborne and moving toward -z, the player is lifted to the predicted landing height
			// only when 0 to 40 units past it in z. pushedUpFlag then keeps landDown from running
			// on that landing.
			if(rb.velocity.z < 0 && !isGrounded){
				
					calculateLandingPos();
					
					
					float checkDiffDestination = this.transform.position.z - screenLandingPos.z;
					if(this.transform.position.y < screenLandingPos.y && checkDiffDestination < 40F && checkDiffDestination > 0){

						pushedUpFlag = true;
						float landYDiff = screenLandingPos.y - this.transform.position.y;
						this.transform.position =  new Vector3(this.transform.position.x, screenLandingPos.y, this.transform.position.z - landYDiff * 1.8F);
					}
					
			}



			// dist = Map(1, 0.8, 0.6, 2, |stick - dir|) scales the dash each frame. A gap up to
			// 0.6 keeps it, 1.3 gives 0.9, and 2 or more gives 0.8. No stick gives 1 and
			// rightButton gives 0.9. The result is clamped to 0.5..30, so a dash starting at 40
			// drops to 30 after its first frame.
			Vector2 newJ = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
			float dist = Vector2.Distance(newJ, dir);
     		 	dist = Map(1F, 0.8F, 0.6F, 2F, dist);
			if(joystick.magnitude < 0.1F){
				dist = 1;
			}
			if (Input.GetButton ("rightButton")) {
				dashingSpeed *= 0.9F;
			} else {
				dashingSpeed *= dist;
			}
			
			dashingSpeed = Mathf.Clamp(dashingSpeed, 0.5F, 30);

		} else if(
				currentState != actionState && 
				currentState != fallingState && 
				currentState != attackingState && 
				currentState != eventState && 
				!fallingForward && isGrounded) {
			
			// A box still referenced here is reparented and then dropped, which returns it to its
			// original parent.
			if(currentGrab != null){
				
				Transform t = this.transform;
				currentGrab.transform.parent = t;
				
				if(t){
					dropGrabbedObject();
				}	
			}
			
	
		
			if(joystick.magnitude > 0.1F  && !landingFlag){
				
				angle = Mathf.Atan2 (joystick.x, joystick.y);
				
				float acceleration, newMaxSpeedLerp;
				
				// The new direction only takes effect once the player is moving. diffAngle is the
				// angle between the current facing and the stick.
				if(speed > 0){
					dir = joystick.normalized;
					
				
					
					float diffAngle = Vector2.Angle(new Vector2(this.transform.forward.x, this.transform.forward.z), new Vector2(joystick.x, joystick.y));	
					
					
					Vector3 rDir = this.transform.position  + this.transform.forward * 2.2F;
					bool centerCheck = Physics.Raycast(rDir, -Vector3.up, offSetY() *  1.2F, (1<<8) | (1<<23));
					
					bool running = diffAngle > 80 || Input.GetButton("rightButton");
					bool turnedBack = false;
			
					// A sharp turn (over 80 degrees) or rightButton while running fast (velocity
					// over 15, state 2, not damaged) does not turn the player. With floor ahead it
					// skids (event 5). Off a ledge higher than 1.5 it dashes along the velocity at
					// 40 times jumpSpeedMP. Otherwise it snaps to the floor. The skid-free case
					// also records a respawn point.
					if(running) {
						if(rb.velocity.magnitude > 15 && !isTakingDamage() && anim.GetInteger("state") == 2){
							turnedBack = true;
							if(centerCheck) {
								
								playEventAnim(5);
								
								dir = new Vector2(rb.velocity.x, rb.velocity.z).normalized;
							} else {
								if(currentState != actionState && distToGround > 1.5F){
									
									if(this.transform.childCount >= 4 && this.transform.GetChild(3) != null){
										this.transform.GetChild(3).parent = popUp;
									}
									
									dir = new Vector2(rb.velocity.x, rb.velocity.z).normalized;
									
									float jumpSpeedMP = Map(1F, 0.8F, 0.1F, 1F, Mathf.Abs(dir.y));
						
									dashingSpeed = 40F * jumpSpeedMP;
									
									playActionAnim(0);
									
								} else {
									putOnFloor();
								}
								
								RaycastHit lastPlatHit;
								bool lastPlatCheck = Physics.Raycast(lastPos - this.transform.forward * 0.6F, -Vector3.up, out lastPlatHit, 100, (1<<23) | (1<<8) );
								if(lastPlatCheck){
									initRespawnPos(lastPlatHit.collider);
								}

								switchActiveSword(false);
								switchActiveBow(false);
							}
						
						}
						
					}
					// Without a skid or dash, a turn over 120 degrees stops the player before it
					// faces the stick.
					if(!turnedBack){
						if(diffAngle > 120){
							 speed = 0;
						
						 }
						this.transform.eulerAngles = new Vector3(0, angle*Mathf.Rad2Deg, 0);
					}
				}
				
				// A stick past 0.6 sets the cap to magnitude times 23, so 0.8 gives 18.4, or eases
				// it toward 3 with rightButton held. A weaker stick shrinks the cap by 0.8 per
				// frame down to 3 and halves the acceleration.
				if(joystick.magnitude > 0.6F){
					float speedMap = Mathf.Clamp(joystick.magnitude, 0, 1);
					
					if(Input.GetButton("rightButton") || (speed > 10F && joystick.magnitude < 0.3F)){
						maxSpeed = Mathf.Lerp(maxSpeed, 3, 6 * Time.deltaTime);
					}else {
						maxSpeed = speedMap * 23;
					}
					
					acceleration = 1;
					
				}else {
					
					if(maxSpeed > 3) {
						maxSpeed *= 0.8F;
					} else {
						maxSpeed = 3;
					}
					
					
					acceleration = 0.5F;
				}
				
				// speed gains the acceleration once per frame, 25% less from standstill or
				// reverse, and is snapped down to the cap when above it. The gain is per frame, so
				// the run-up time depends on the frame rate.
				if(speed < maxSpeed) {
					if(speed <= 0){
						acceleration *= 0.75F;
					}
					speed += acceleration;
				} else if(speed > maxSpeed) {
					speed = maxSpeed;
				}
				
			}  else {
				
				// With no input the player stops at once after an action with index 1. Otherwise
				// speed moves to zero at 100 per second: from 23 at 60 fps that takes about 14
				// frames.
				if(lastState == actionState && anim.GetFloat("actionIndex") == 1){
					speed = 0;
				} else {
					speed = Mathf.MoveTowards(speed, 0, Time.deltaTime * 100);
				}
			}
		}
	}
	

	void stateHandler(){
		
		// While grounded, the animator state follows actual velocity: 2 to 10 is walking (1), 10
		// or more is running (2), and below 2 is idle unless a step-up happened within the last 10
		// frames. Starting to run kicks up smoke and puts away any weapon not in use or being
		// pressed for.
		if(isGrounded) {
			if(rb.velocity.magnitude > 2 && rb.velocity.magnitude < 10) {
				anim.SetInteger("state", 1);
				} else if(rb.velocity.magnitude >= 10) {
					if(anim.GetInteger("state") != 2){
						InstantiateRunSmoke();
						
						if(currentState != attackingState && !usingBow()){
							if(!Input.GetButtonDown("xButton")){
								switchActiveSword(false);	
							}
							
							if(!Input.GetButton("bButton")){
								switchActiveBow(false);		
							}
						}
					}
					
				anim.SetInteger("state", 2);
				} else  if(Time.frameCount - ignoreThisFrameVelocity > 10){
				anim.SetInteger("state", 0);
			}
		}

	}

	/// <summary>
	/// Moving toward +z while airborne, the player switches to the forward fall when there is floor
	/// under its current x and y at the respawn depth.
	/// </summary>
	void checkFallingForward(){
		if(rb.velocity.z > 0 && !isGrounded){
			bool floorCheck = Physics.Raycast(new Vector3(this.transform.position.x, this.transform.position.y, respawnPos.z), -Vector3.up, Mathf.Infinity, (1<<8) | (1<<23));
			if(floorCheck){
				fallingForward = true;
				fallingForwardFlag = true;
				ghostMaster.SetActive(false);
			}

		}

	}
	
	/// <summary>
	/// Runs when a dash touches low ground. A turn over 120 degrees between velocity and stick at
	/// speed above 15 becomes a skid. Otherwise, after 0.05 s and still grounded within 0.2 and
	/// undamaged, it resumes idle below 1, walking above 5 or running above 15. Between 1 and 5 it
	/// leaves the state as it is.
	/// </summary>
	IEnumerator backToRunState(){
		backToRunStateIsRunning = true;
		
		float turnAngle = Vector2.Angle(new Vector2(rb.velocity.x, rb.velocity.z), new Vector2(joystick.x, joystick.y));
		
		
		if( turnAngle > 120 && speed > 15){
			
			playEventAnim(5);
			
			dir = new Vector2(rb.velocity.x, rb.velocity.z).normalized;
			
			 backToRunStateIsRunning = false;
			yield break;
			
		}
		
		yield return new WaitForSeconds(0.05F);
		
		CalculateDistToGround();
		
		if(isGrounded && distToGround < 0.2F && !isTakingDamage()){
			if(speed < 1){
				anim.Play("player_idle");
			} else if(speed > 15){
				anim.Play("player_running");
			} else if(speed > 5) {
				anim.Play("player_walking");
			}
			
		}
		backToRunStateIsRunning = false;
		
		yield break;
	}

	void clothHandler(){
	
		// Atan2 angles lie in -180..180 degrees and the difference is not wrapped, so turning from
		// 179 to -179 counts as 358 degrees.
		float angleDeg = angle * Mathf.Rad2Deg;
		float lastAngleDeg = lastAngle * Mathf.Rad2Deg;
		float diff = Mathf.Abs(angleDeg - lastAngleDeg);
		
		if(diff >= 30 && speed > 18){
	
			InstantiateRunSmoke();
			
		}
	
	}
	
	/// <summary>
	/// Must run after every handler, since the next frame compares against these values to detect
	/// leaving ground, leaving a state and the turn size.
	/// </summary>
	void lastCatch(){
		lastAngle = angle;
		lastIsGrounded = isGrounded;
		lastState = currentState;
		lastPos = this.transform.position;
	}
	
	IEnumerator resetCloth(){
		yield break;
	}
	
	/// <summary>
	/// Predicts where a z-mode fall lands. A -z ray at height -0.18 (straight down when grounded)
	/// on layer 8 finds the floor. A -z ray at height 0.18 on layer 23 finds a raised surface. The
	/// landing is set onto that surface's top only when the angle between the two top front edges
	/// is under 155 degrees. A floor miss clears the prediction, and a surface miss leaves the old
	/// value.
	/// </summary>
	void calculateLandingPos(){
		Vector3 raycastIn = new Vector3(this.transform.position.x, -0.18F, this.transform.position.z);
		RaycastHit hitLand;
		
		bool landRaycast = Physics.Raycast(raycastIn, -Vector3.forward, out hitLand, Mathf.Infinity, 1<<8);
		
		if(isGrounded ){
			raycastIn = this.transform.position;
			landRaycast = Physics.Raycast(raycastIn, -Vector3.up, out hitLand, Mathf.Infinity, 1<<8);
		}
		
		if(landRaycast){
			Vector3 landStartAir = new Vector3(this.transform.position.x, 0.18F, this.transform.position.z);
			RaycastHit landAirRayHit;
			bool landAirRay = Physics.Raycast(landStartAir, -Vector3.forward, out landAirRayHit, Mathf.Infinity, 1<<23);

			// The shadow is placed 0.6 above the hit floor, 3 units short of the hit in z, and is
			// moved onto the raised surface when one is found.
			shadowPlayer.position = new Vector3(this.transform.position.x, hitLand.point.y + 0.6F, hitLand.point.z - 3);
	
			if(landAirRay){
				Vector3 newLandStart = new Vector3(this.transform.position.x, hitLand.collider.bounds.center.y + hitLand.collider.bounds.size.y * 0.5F, hitLand.collider.bounds.center.z + hitLand.collider.bounds.size.z * 0.5F);
				Vector3 airLandTotal =  new Vector3(this.transform.position.x, landAirRayHit.collider.bounds.center.y + landAirRayHit.collider.bounds.size.y * 0.5F, landAirRayHit.collider.bounds.center.z + landAirRayHit.collider.bounds.size.z * 0.5F);
				float landAirRayAngles = Mathf.Atan2(airLandTotal.y - newLandStart.y, airLandTotal.z - newLandStart.z) * Mathf.Rad2Deg;
				
				shadowPlayer.position = new Vector3(this.transform.position.x, airLandTotal.y + 0.6F, airLandTotal.z - 3);
				float angleLimit = 155;
				
				if(isGrounded){
					landAirRayAngles = Mathf.Atan2(airLandTotal.y - (0.18F), airLandTotal.z - this.transform.position.z) * Mathf.Rad2Deg;
				
				}
				
				if(landAirRayAngles < angleLimit && landAirRayHit.collider.gameObject.layer == 23){
					screenLandingPos = new Vector3(this.transform.position.x, airLandTotal.y + offSetY() , airLandTotal.z);
				}
			}
		} else {
			
			screenLandingPos = Vector3.zero;
		}
	}
	
	
	
	
	void OnBecameInvisible () {
		
	}
	
	void startCoroutineResetCloth(){
		
	}
	
	
	
	

	/// <summary>
	/// The respawn point is the previous position pulled back against the motion by 0.2 times
	/// speed: dir (0, 1) at speed 20 gives 4 units back in z. The point before it is kept in
	/// previousRespawnPos for falls that began with damage.
	/// </summary>
	void initRespawnPos(Collider coll){

		
		previousRespawnPos = respawnPos;
		
		respawnPos = lastPos;
		respawnPos.x -= dir.x * (speed * 0.2F);
		respawnPos.z -= dir.y * (speed * 0.2F);  
		
		lastPlatStepped = coll;
		
	}
	

	/// <summary>
	/// Restarts the action state from time 0 even when it is already playing. actionIndex selects
	/// the variant, and the movement code reads it.
	/// </summary>
	void playActionAnim(int i){
		
		 anim.SetFloat("actionIndex", i);
		anim.Play("player_actions", 0, 0);
	}
	
	
	void playAttackAnim(int i){
		anim.SetFloat("attackingIndex", i);
		anim.Play("player_attacking");
	}
	

	
	/// <summary>
	/// A recoil argument of 0 stands for the default of -5, so an explicit zero recoil cannot be
	/// passed. The event state is replayed on layer 0 with eventIndex set, and movement reads that
	/// index.
	/// </summary>
	public void playEventAnim(int i, int _recoilHitSword = 0){
		if(_recoilHitSword == 0){
			recoilHitSword = -5;
		} else {
			recoilHitSword = _recoilHitSword;
		}
		
		anim.SetFloat("eventIndex", i);
		anim.Play("player_events", 0); 
	}
	
	
	/// <summary>
	/// Spawns two smoke puffs 2 units below the player, scattered up to 0.5 in x and z and rotated
	/// 90 degrees about x.
	/// </summary>
	void InstantiateRunSmoke(){
		for(int i = 0; i < 2;i++){
			float spread = 0.5F;
			
			
			Vector3 pos = new Vector3(this.transform.position.x + Random.Range(-spread, spread), this.transform.position.y - 2.0F, this.transform.position.z + Random.Range(-spread, spread));
			GameObject smoke = Instantiate(runSmoke, pos , Quaternion.identity);
			smoke.transform.eulerAngles = new Vector3(90F, 0.0F, 0.0F);
		}
	}
	
	/// <summary>
	/// With no collider, it casts down 100 from pos (the player when pos is zero) on layers 8 and
	/// 23. It then sets only the player's y so the collider bottom rests on the hit bounds' top; x
	/// and z stay. With a collider, the player moves to pos's x and z on that collider's top. A
	/// missed cast changes nothing. The parameter c hides the field c.
	/// </summary>
	void putOnFloor(Collider c = null, Vector3 pos = default(Vector3)){
		
		if(pos == Vector3.zero){
			pos = this.transform.position;
		}
		
		if(c == null){
			RaycastHit floorHit;
			
			bool floorCheck = Physics.Raycast(pos, -Vector3.up, out floorHit, 100, (1<<8) | (1<<23));
			if(floorCheck) {
				
			
				this.transform.position = new Vector3(this.transform.position.x, floorHit.collider.bounds.center.y + floorHit.collider.bounds.size.y * 0.5F + offSetY(), this.transform.position.z);
		
			
			}
		}else {
			
			this.transform.position = new Vector3(pos.x, c.bounds.center.y + c.bounds.size.y * 0.5F + offSetY(), pos.z);
		
		}
	}

	/// <summary>
	/// True during the damage event and for 20 frames after the last damage that changed health.
	/// </summary>
	bool isTakingDamage(){
		bool damageState = currentState == eventState && anim.GetFloat("eventIndex") == 1;
		if(damageState || Time.frameCount - damageCoolDown < 20){
			return true;
		}
		return false;
	}



	/// <summary>
	/// Ground layers: a dash touching ground within 0.2 starts backToRunState. diffY is the
	/// player's height above the hit collider's top, rounded to two decimals.
	/// </summary>
	void OnCollisionEnter(Collision collision) {
		if(collision.gameObject.layer == 8 ||collision.gameObject.layer == 23){
			
			if(currentState == actionState){
				CalculateDistToGround();
				if(distToGround < 0.2F && !backToRunStateIsRunning){

					StartCoroutine(backToRunState());
				}
			}
			
			
			automaticJumpFlag = false;
			
	
			if(currentState != fallingState && !usingBow() && currentGrab == null){
				
				float diffYRaw = this.transform.position.y - (collision.collider.bounds.center.y + collision.collider.bounds.size.y * 0.5F + offSetY());
				float diffY = (float)System.Math.Round(diffYRaw, 2);
				
				// Between 1.5 below and 1 above the top, this is a step. The checks are skipped at
				// a blocked screen edge. A forward ray from 0.2 above the feet that hits this same
				// collider moves the player forward by the hit distance. If the player is still
				// below the top, it is snapped onto it: feet 0.4 below the top give diffY -0.4 and
				// a step up.
				if(diffY < 1.0F && diffY > -1.5F) {
					
					
					
					if(!checkOutOfScreenColl()){
						
						Vector3 wallCheckPos =  new Vector3(this.transform.position.x, this.transform.position.y - (offSetY() - 0.2F), this.transform.position.z);
						
						
						
						RaycastHit hit;
						
						bool wallCheck = Physics.Raycast(wallCheckPos, this.transform.forward, out hit, Mathf.Infinity, 1<<8 | 1<<23);
						if(wallCheck){
							if(hit.collider == collision.collider){
								
								this.transform.position = this.transform.position + this.transform.forward * hit.distance;
								InstantiateRunSmoke();
								ignoreThisFrameVelocity = Time.frameCount;
							}
						}
						
						float diffYRaw2 = this.transform.position.y - (collision.collider.bounds.center.y + collision.collider.bounds.size.y * 0.5F + offSetY());
						diffYRaw2 = (float)System.Math.Round(diffYRaw2, 2);
						
						
						
						if(diffYRaw2 < 0){ 
							putOnFloorFlag = true;
							
							putOnFloor(collision.collider);
						}
					
					}
				} else if(diffY < -1.5 && currentState == actionState) {
					
					// Hitting ground more than 1.5 above the feet during a dash bounces the
					// player: dir is reflected off the contact normal in x and z and the camera
					// shakes 0.2, but only when grounded.
					audioSource.clip = wallHitSound;
					audioSource.Play();

					if(isGrounded){

						dir = Vector2.Reflect(dir, new Vector2(collision.contacts[0].normal.x, collision.contacts[0].normal.z));
						angle = Mathf.Atan2 (dir.x, dir.y);
						this.transform.eulerAngles = new Vector3(0, angle*Mathf.Rad2Deg, 0);
						
						mainCamera.SendMessage("setQuake", 0.2F);
						
					}
				}
				
				
			}
		}  else if(collision.gameObject.layer == 14 || collision.gameObject.layer == 13) { //wall
			
			// The same dash bounce off layers 13 and 14. A contact normal with no x or z part
			// instead sets fallingForwardFlag.
			if(currentState == actionState){
				audioSource.clip = wallHitSound;
				audioSource.Play();
				if(isGrounded){
					dir = Vector2.Reflect(dir, new Vector2(collision.contacts[0].normal.x, collision.contacts[0].normal.z));
					angle = Mathf.Atan2 (dir.x, dir.y);

					if(new Vector2(collision.contacts[0].normal.x, collision.contacts[0].normal.z) == Vector2.zero){
						fallingForwardFlag = true;
					}

					this.transform.eulerAngles = new Vector3(0, angle*Mathf.Rad2Deg, 0);
					
					mainCamera.SendMessage("setQuake", 0.2F);
					
				} 
			}
			// A forward fall hitting one of these layers while grounded switches back to z mode.
			// If the respawn depth lies behind the player and a layer 23, 18, 14 or 13 collider is
			// between the feet and it, gravity is reversed. Otherwise exitWallException waits for
			// the wall to clear.
			if(fallingForward && currentState == fallingState && isGrounded){
				if(respawnPos.z < this.transform.position.z){
					
					Vector3 feetPos = new Vector3(this.transform.position.x, this.transform.position.y - offSetY(), this.transform.position.z);
					RaycastHit wallHit;
					int wallMask = (1<<23 | 1<<18 | 1<<14 | 1<<13);
					
					bool wallBetween = Physics.Linecast(feetPos , new Vector3(this.transform.position.x, feetPos.y, respawnPos.z), out wallHit, wallMask);
					if(wallBetween){
						
						reverseGravity = true;
					}
					
				} else {
					StartCoroutine(exitWallException());
				}
				
				
				
				fallingForward = false;
				fallingForwardFlag = true;
				c.isTrigger = false;
			}
		}
	}
	
	
	/// <summary>
	/// Leaving low ground (0 to 1.5 above the floor) outside the opening jump dash snaps the player
	/// back onto the floor with smoke. The player is first nudged 0.65 forward when almost stopped.
	/// Higher up, it starts automaticJump unless one has already started.
	/// </summary>
	void OnCollisionExit(Collision collision) {
		CalculateDistToGround();
		
		
		if(collision.gameObject.layer == 8 || collision.gameObject.layer == 23  ){
			if(distToGround < 1.5F && distToGround > 0) {
				
				if(currentState == actionState && anim.GetFloat("actionIndex") == 0){
					return;
				}
				
				if(rb.velocity.magnitude <= 0.3F) {
				this.transform.position = this.transform.position + this.transform.forward * 0.65F;
				}
				

				InstantiateRunSmoke();
				
				
				
				putOnFloor();
			} else if(distToGround > 1.5F && !automaticJumpFlag) {
				automaticJump();
			}
		} else if(collision.gameObject.layer == 14 || collision.gameObject.layer == 13) {
			
			
			// Leaving a wall during a reversed-gravity fall with a solid collider and the flag set
			// returns the player to the forward fall.
			if(reverseGravity &&  	currentState == fallingState &&
									!c.isTrigger && 
									fallingForwardFlag){
				if(isGrounded || reverseGravity){
						fallingForward = true ;
						c.isTrigger = false;
						fallingForwardFlag = false;
				}
				
			} 
		}
		
	
	}


	/// <summary>
	/// Waits frame by frame until nothing on layers 13 or 14 lies within 100 units below the
	/// player, then makes it solid again and clears the flag.
	/// </summary>
	IEnumerator exitWallException() {
		bool wait = true;
		while(wait) {
			RaycastHit hitEW;
	
			bool hitEWCheck = Physics.Raycast(this.transform.position, this.transform.TransformDirection(Vector3.down), out hitEW, 100.0F, 1<<13 | 1<<14 );
 		    if(!hitEWCheck){
				wait = false;
			}
			

			yield return null;
		}
		
		
		fallingForwardFlag = false;
		c.isTrigger = false;
		
		yield break;
	}

	void OnCollisionStay(Collision collision) {
			
		
		
		if(collision.gameObject.layer == 8 || collision.gameObject.layer == 23 ){
			
			// During an undamaged forward fall, touching ground within 0.5 lands the player.
			// landingFlag is set after the call, so landing still plays its animation and smoke.
			// startAnim is cleared, raising y gravity to 10%.
			if(currentState == fallingState && fallingForward && isGrounded && !isTakingDamage()){

				CalculateDistToGround();

				if(distToGround <= 0.5F){
					landing();
					
					landingFlag = true;
					startAnim = false;
					fallingForwardFlag = false;
				} else {
					automaticJumpFlag = true;
				}
			
			}
		}
		
		
	}

	/// <summary>
	/// Keeps the crossed-screen flag for 0.1 s, so a landing in that window uses smoke intensity
	/// 130.
	/// </summary>
	IEnumerator setPlayerHasCrossedScreenBackToFalse(){
		yield return new WaitForSeconds(0.1F);
		sceneData.playerHasCrossedScreen = false;
	}

	/// <summary>
	/// Leaving a layer-29 trigger means the player crossed a screen edge. The crossing is ignored
	/// without a camera, in Level_7 or during event 3. Otherwise the player is either wrapped one
	/// screen over or respawned.
	/// </summary>
	void OnTriggerExit(Collider collider) {
		if(collider.gameObject.layer == 29){
			
			

			if(mainCamera == null || SceneManager.GetActiveScene ().name == "Level_7"){
				return;
			}
			
			if(currentState == eventState && anim.GetFloat("eventIndex") == 3){
				return;
			}
			
			
			float screenH = Screen.height;
			float screenW =  Screen.width;

			reverseGravity = false;
			
			
			// vertExtent is the full visible height in world units and horzExtent the width. With
			// orthographic size 10 and aspect 16/9 they are 20 and about 35.6, so a right exit
			// moves x by -35.6 and a top exit moves z by -40.
			float vertExtent = mainCamera.orthographicSize * 2.0F;
    		float horzExtent = vertExtent * mainCamera.aspect;
		
			sceneData.playerHasCrossedScreen = true;
			
			sceneData.playerBeforeScreenTransitionPos = this.transform.position;
			StartCoroutine(setPlayerHasCrossedScreenBackToFalse());
			Vector3 dest = this.transform.position;
			Vector3 screenPos = mainCamera.WorldToScreenPoint(this.transform.position);
			
			
			
			Vector3 lastWorldPointXY = mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
			float screenXOffSet = PlayerPrefs.GetFloat("xOffSet");
			bool exitedBottom = false;
			
			if(screenPos.x > screenW - screenXOffSet){
				dest.x -= horzExtent;
			} else if(screenPos.x < screenXOffSet){
				dest.x += horzExtent;
			}
			
			if(screenPos.y > screenH){
				dest.z -= vertExtent  *2;
			} else if(screenPos.y < 0){
					// A bottom exit in z mode moves z up by two heights, minus this frame's z
					// travel. In a forward fall it moves z to 118 past the world z of the screen's
					// top-right corner.
					exitedBottom = true;
					if(!fallingForward){
						dest.z += vertExtent * 2;
						
						dest.z -= rb.velocity.z * Time.deltaTime;
					}else if(fallingForward){
						dest.z = lastWorldPointXY.z + 118;

						
					}
					
					// A bottom exit while falling counts toward a respawn only when more than 0.4
					// s has passed since the previous bottom exit. It also puts the collider's
					// bottom at y 0. The timer is updated on every bottom exit.
					if(currentState == fallingState){
						
						if((outOfScreenCountTimer - Time.fixedTime) < -0.4F){
							outOfScreenCount++;
							
							this.transform.position = new Vector3(this.transform.position.x, offSetY(), this.transform.position.z);
							fallingForwardFlag = false;
						}
					}
					
					
					outOfScreenCountTimer = Time.fixedTime;					
			}
			
			// Only a real change of destination plays a sound, starts the transition particles and
			// moves the player.
			if(dest != this.transform.position){
				


				
				audioSource.clip = outOfScreenSounds[Random.Range(0, outOfScreenSounds.Length)];
				audioSource.Play();
				
				StartCoroutine(EmitTransitionParticle(0.3F, transition_ParticleSys));
				StartCoroutine(EmitTransitionParticle(0.4F, transitionDust_ParticleSys));
				
				// A respawn happens on the second counted fall or on a damaged forward fall. Later
				// rules win: a respawn point off screen uses the path node before the current
				// index, and this overrides the previous point used for damage, which overrides
				// the top of a moving platform.
				if(outOfScreenCount > 1 || (tookDamageBeforeFalling && fallingForward)){
			
					Vector3 respawnScreenPos = mainCamera.WorldToScreenPoint(respawnPos);

					
					
					bool resetToSpawnPoint = false;
					
					if(respawnScreenPos.x > screenW || respawnScreenPos.x < 0 || respawnScreenPos.y > screenH || respawnScreenPos.y < 0){
						lightBeam.SendMessage("downIndex");
						resetToSpawnPoint = true;
					}
					
					
				
					if(lastPlatStepped != null && lastPlatStepped.gameObject.tag == "movingPlat"){
						respawnPos = new Vector3(lastPlatStepped.transform.position.x, lastPlatStepped.bounds.center.y + lastPlatStepped.bounds.size.y * 0.5F + offSetY(), lastPlatStepped.transform.position.z);
					}
					
					if(tookDamageBeforeFalling){
						respawnPos = previousRespawnPos;
						
					}
					
					
					if(resetToSpawnPoint){
						
						respawnPos = GameObject.Find("Path").transform.GetChild(sceneData.currentIndexPath - 1).position;
					}
	

				
					// The respawn resets the fall to a solid, standing state with no speed,
					// velocity or gravity, shakes the camera and applies damage -10. setHealth
					// ignores that damage if another hit landed in the last 10 frames.
					this.transform.position = respawnPos;
					
					updateShadowPlayer = true;
					
					c.isTrigger = false;
					tookDamageBeforeFalling = false;
					
					playerCam.cullingMask &= ~(1 << 9);
					playerCam.cullingMask &= ~(1 << 10);
					
					speed = 0;
					rb.velocity = Vector3.zero;
					gravity = 0;
					
					startCoroutineResetCloth();
					
					landingFlag = true;
					
					fallingForward = false;
					ghostMaster.SetActive(true);
					
					mainCamera.SendMessage("setIntensity", 1F);
					mainCamera.SendMessage("setQuake", 0.5F);

					
					setHealth(-10, 0);
					
			
					// These values stand until the next Update reads the animator again and
					// recomputes grounding. Until then they affect the physics callbacks that run
					// in between.
					currentState = eventState;
					lastIsGrounded = true;
					isGrounded = true;
				} else {
					
					
					
					// On a plain wrap the player switches back to z mode if there is no floor at
					// the respawn depth or gravity exceeds 10. Only x and z move, and gravity
					// keeps 80% of its value.
					mainCamera.SendMessage("setIntensity", 1F);
					
					bool floorAtRespawnDepth = Physics.Raycast(new Vector3(this.transform.position.x, this.transform.position.y, respawnPos.z), -Vector3.up, Mathf.Infinity, (1<<23) | 1<<8);
					
					if(!floorAtRespawnDepth){
						fallingForward = false;
						
					} else if(gravity > 10){
						fallingForward = false;
					}
					
					ghostMaster.SetActive(true);
					
					this.transform.position = new Vector3(dest.x, this.transform.position.y, dest.z);


					gravity *= 0.8F;
					
					// After a bottom exit during a fall, a ray along the camera's forward from
					// half a screen above the camera finds the floor. The player is placed on it
					// and the landing prediction is cleared.
					if(currentState == fallingState && exitedBottom){
						
						
						Vector3 viewRayStart = new Vector3(this.transform.position.x, mainCamera.transform.position.y + vertExtent * 0.5F, mainCamera.transform.position.z);
						RaycastHit floorHit;
						bool floorCheck = Physics.Raycast(viewRayStart, mainCamera.transform.TransformDirection(Vector3.forward), out floorHit, Mathf.Infinity, (1<<8) | (1<<23));
						
						

						if(floorCheck){
							
							screenLandingPos = Vector3.zero;
							
							this.transform.position = new Vector3(this.transform.position.x, floorHit.point.y + offSetY(), floorHit.point.z);
						}
						
					}
					
					exitedBottom = false;
					
					
					// A grabbed box is reparented to the player again so it travels along.
					if(anim.GetBool("isGrabbing")){
						
						currentGrab.transform.parent = this.transform;
					}
					
					// A jump dash (index 0) crossing the edge can switch to running on landing.
					// Other actions hide the dash trail.
					if(currentState == actionState){
						if(anim.GetFloat("actionIndex") == 0){
							hasCrossScreenDashing = true;
						} else {
							dash_TrailRenderer.enabled = false;
						}
					}
					
					
					transform.GetChild(0).SendMessage("damageMaterialBright", 7F);
				
				
					// The first crossing while the beam's parts are hidden reveals them and turns
					// the player toward the beam with event 0 and no knockback.
					if(lightBeam != null && lightBeam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled == false){
						lightBeam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled = true;
						lightBeam.transform.GetChild(1).gameObject.SetActive(true);
						
						playEventAnim(0);
						
						damageSpeed = 0;
						
						
						lookAtTarget = lightBeam.transform.position;
					}
					
				}
 
			}
			
		}

	}
	
	

	/// <summary>
	/// Waits two frames (plus 0.1 s for the landing system, matched by name), then emits for
	/// waitingTime seconds.
	/// </summary>
	IEnumerator EmitTransitionParticle(float waitingTime, ParticleSystem ps){
		
		if(ps.name == landing_ParticleSys.name){
			yield return new WaitForSeconds(0.1F);
		}
		yield return null;
		
		yield return null;
		
		var em = ps.emission;
		em.enabled = true;

		
		yield return new WaitForSeconds(waitingTime);
		
		em.enabled = false;
	}

	void OnTriggerEnter(Collider collider) {
		if(collider.gameObject.layer == 14 || collider.gameObject.layer == 13) {
			
			// A wall trigger bounces the player by reversing speed, unless it is moving toward -z
			// faster than 7. At a z velocity of -10 there is no bounce.
			if(rb.velocity.z > -7){
				audioSource.clip = wallHitSound;
				audioSource.Play();
				speed *= -1;
				this.transform.eulerAngles = new Vector3(0, angle*Mathf.Rad2Deg, 0);
			}
		} 
	}
	
	void CalculateDistToGround(){
		RaycastHit hitDown;

		
		bool hitDownCheck = Physics.Raycast(this.transform.position, -Vector3.up, out hitDown, Mathf.Infinity, (1<<8) | (1<<23));
		if(hitDownCheck){
			currentPlat = hitDown.collider;
			// Height of the collider bottom above the hit bounds' top. With transform y 5.5,
			// offSetY 1.5 (bottom at 4) and a top at 3, the result is 1.0. Inside a platform the
			// result is negative.
			float diffYRaw = this.transform.position.y - (hitDown.collider.bounds.center.y + hitDown.collider.bounds.size.y * 0.5F + offSetY());
			diffYRaw = (float)System.Math.Round(diffYRaw, 4);
			
			distToGround = diffYRaw;
			
		} else {
			currentPlat = null;
		}
	}
	
	/// <summary>
	/// Tests a box for overlaps with four vertical linecasts. pos defaults to the collider center
	/// and b to twice the collider size. When grabbing, layer 27 is added to the mask.
	/// </summary>
	bool isTouchingSomething(Vector3 pos = default(Vector3), Vector3 b = default(Vector3)){
		
		if(pos == Vector3.zero){
			pos = c.bounds.center;
		}
		
		if(b == Vector3.zero){
			b = c.bounds.size *  2;
		}
		
		Vector3 cornerOffset =  b;
		
		cornerOffset.z *= 0.5F;
		cornerOffset.x *= 0.5F;
		
		Vector3 center = new Vector3(pos.x, pos.y , pos.z);
		
		
		bool[] results = new bool[17 + 4];
		
		Vector3[] directions = new Vector3[16];
		
		for(int i = 0; i < 16; i += 4){
			
			
			// Builds four rings of corners at ±b.x/2 and ±b.z/2. Their heights are center.y minus
			// b.y, minus b.y/2, plus 0 and plus b.y/2, for i = 0, 4, 8 and 12.
			directions[i] =  new Vector3(center.x + cornerOffset.x, center.y - cornerOffset.y + cornerOffset.y / 8 * i, center.z - cornerOffset.z);
			directions[i + 1] =  new Vector3(center.x - cornerOffset.x, center.y - cornerOffset.y + cornerOffset.y / 8 * i, center.z - cornerOffset.z);
			
			directions[i + 2] = new Vector3(center.x - cornerOffset.x, center.y - cornerOffset.y + cornerOffset.y / 8 * i, center.z + cornerOffset.z);
			directions[i + 3] = new Vector3(center.x + cornerOffset.x, center.y - cornerOffset.y + cornerOffset.y / 8 * i, center.z + cornerOffset.z);
			
		}

		int layerMask = 1<<23 | 1<<18 | 1<<14 | 1<<13;
			if(anim.GetBool("isGrabbing")){
				
			layerMask = 1<<27 | 1<<23 | 1<<18 | 1<<14 | 1<<13;
		}
		
		// The linecasts start 4 times b.y above the top ring. Without a grab, the bottom ring is
		// raised 1.5, so the lines stop 1.5 units higher.
		float sizeDownCheck = cornerOffset.y * 4;
		
		int ignoreToCheckGround = 0;
		
		
		if(!anim.GetBool("isGrabbing")){
			ignoreToCheckGround = 4;
			directions[0].y += 1.5F;
			directions[1].y += 1.5F;
			directions[2].y += 1.5F;
			directions[3].y += 1.5F;
			
			
			}
		
		// Four vertical linecasts run from above the top ring (raised by 4 * cornerOffset.y) down
		// to the bottom corners. They catch anything inside the box's footprint on the masked
		// layers.
		results[17] = Physics.Linecast(new Vector3(directions[12].x, directions[12].y + sizeDownCheck, directions[12].z), directions[0], layerMask);
		results[18] = Physics.Linecast(new Vector3(directions[13].x, directions[13].y + sizeDownCheck, directions[13].z), directions[1], layerMask);
		results[19] = Physics.Linecast(new Vector3(directions[14].x, directions[14].y + sizeDownCheck, directions[14].z), directions[2], layerMask);
		results[20] = Physics.Linecast(new Vector3(directions[15].x, directions[15].y + sizeDownCheck, directions[15].z), directions[3], layerMask);
	
		// Only slots 17 to 20 are ever written, so the answer is whether any of the four linecasts
		// hit. The start index does not change it.
		for(int i = ignoreToCheckGround; i < results.Length;i++){
			
			if(results[i]){
				return true;
			}
		}
	
	
		return false;
	
	}
	
	/// <summary>
	/// Maps value from the range from2..to2 onto from..to, clamping at both ends. Note the output
	/// range comes first: Map(1, 1.5, 0.5, 1, 0.75) gives 1.25.
	/// </summary>
	float Map(float from, float to,float from2,float to2, float value){
	    if (value <= from2) {
	        return from;
	    } else if (value >= to2) {
	        return to;
	    } else {
			return (to - from) * ((value - from2)/(to2 - from2)) + from;
		}
	}
	
	
	
	/// <summary>
	/// Flags the animator as dead, then waitEndOfDamage waits 0.2 s, or 0.4 s if the damage event
	/// is playing. It starts a fall once if the player is still above the floor, hides camera
	/// layers 9 and 10 and eases speed to zero.
	/// </summary>
	void playDeadAnimation(){
		anim.SetBool("isDead", true);
		StartCoroutine(waitEndOfDamage());
	}
	
	IEnumerator waitEndOfDamage(){
		yield return new WaitForSeconds(0.1F);
		if(currentState == eventState && anim.GetFloat("eventIndex") == 1){
			yield return new WaitForSeconds(0.2F);
		}
		yield return new WaitForSeconds(0.1F);
		bool fallStarted = false;
		while(distToGround > 0.1F){
			if(currentState != fallingState && !fallStarted){
				initFall();
				fallStarted = true;
			}
			yield return null;
		}
		
		playerCam.cullingMask &= ~(1 << 9);
		playerCam.cullingMask &= ~(1 << 10);
		
		while(speed != 0){
			speed = Mathf.Lerp(speed, 0, 2.5F * Time.deltaTime);
			yield return null;
		}
		yield break;
	}
	
	/// <summary>
	/// Faces the beam at the player's height, plays the end state and stops. Setting the flag hands
	/// Update to the end-of-level branch.
	/// </summary>
	void endLevel_reached(){
	
		Vector3 pos = lightBeam.transform.position;
		Vector3 newPos = new Vector3(pos.x, this.transform.position.y, pos.z);
		
		this.transform.LookAt(newPos);
		anim.Play("player_end");
		endOfLevelReached = true;
		
		speed = 0;
		mainCamera.SendMessage("playEndLevelSound");
	}
	
	/// <summary>
	/// Also sets the end flag, so normal control stops with the player idle.
	/// </summary>
	void stopPlayer(){
		rb.velocity = Vector3.zero;
		speed = 0;
		anim.SetInteger("state", 0);
		anim.Play("player_idle");

		endOfLevelReached = true;
	}
	
	/// <summary>
	/// Sends fade messages to the main camera's child 2.
	/// </summary>
	void fadeToWhite(){
		Transform fader = mainCamera.transform.GetChild(2);
		
		fader.SendMessage("setSpriteTo", "white");
		fader.SendMessage("fadeTo", 255F);
		fader.SendMessage("setSpeed", 0.25F);
		
	}
	
	/// <summary>
	/// Without the sword flag the back sword is still shown, and only the hand sword stays hidden.
	/// </summary>
	void switchActiveSword(bool b){
	
		if(b && hasSword){
			handSword.SetActive(true);
			backSword.SetActive(false);
		} else {
			handSword.SetActive(false);
			backSword.SetActive(true);
		}
	}
	
	/// <summary>
	/// The back bow is only shown when the player has the bow.
	/// </summary>
	void switchActiveBow(bool b){
		if(b && hasBow){
			handBow.SetActive(true);
			backBow.SetActive(false);
		} else {
			handBow.SetActive(false);
			if(hasBow){
				backBow.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Event 2 stops the player in movement, and the landing particles emit for 0.1 s.
	/// </summary>
	void landingAnimation(){

		playEventAnim(2);
		StartCoroutine(EmitTransitionParticle(0.1F, landing_ParticleSys));
	}
	
	/// <summary>
	/// Finishes any landing. The animation, smoke and gravity reset only run when landingFlag is
	/// clear. The smoke intensity is the accumulated gravity, or 130 right after a screen crossing.
	/// Every path restores the solid collider, the ghost, the shadow (after 0.1 s) and the faster y
	/// gravity, and snaps the player onto the floor.
	/// </summary>
	void landing(){
		
		if(!landingFlag){
			
			if(!isTakingDamage()){
				landingAnimation();
			}
			
			if(sceneData.playerHasCrossedScreen){
				if(gravity != 0){
					smokeEmitter.SendMessage("SetIntensity", 130f);
				}	
			} else {
				if(gravity != 0){
					smokeEmitter.SendMessage("SetIntensity", gravity);
				}
			}
			gravity = 0;
		}
		

		
		c.isTrigger = false;
			
		playerCam.cullingMask &= ~(1 << 9);
		playerCam.cullingMask &= ~(1 << 10);
		
		fallingForward = false;
		automaticJumpFlag = false;
				
		ghostMaster.SetActive(true);
		dir.x = 0;
		landingFlag = false;
		screenLandingPos = Vector3.zero;
		
		Invoke("setUpdateShadow", 0.1F);
		
		fallingInc = 0.5F;
		
		putOnFloor();

		reverseGravity = false;
		
	}
	
	void setUpdateShadow(){
		updateShadowPlayer = true;
	}
	
	/// <summary>
	/// Holds damage back until the falling state ends, then applies it.
	/// </summary>
	IEnumerator waitLandingToDamage(int damageValue, int _damageSpeed){
		while(currentState == fallingState){
			yield return null;
		}
		
			setHealth(damageValue, _damageSpeed);
		
		
		
		yield break;
	}

	/// <summary>
	/// Damage values are negative, for example -10 on respawn. With an attacker position, the
	/// player faces the attacker at its own height. A boss hit keeps that yaw for knockback, and
	/// other hits use the current velocity heading from Atan2(x, z).
	/// </summary>
	public void setHealth(int damageValue, int _damageSpeed, Vector3 attackerPos = default(Vector3), bool boss = false){

		if(Time.frameCount - damageCoolDown < 10){
			return;
		}
		
		if(attackerPos != Vector3.zero){
			attackerPos.y = this.transform.position.y;
			
			float lDamageAngle = Mathf.Atan2(rb.velocity.x, rb.velocity.z) * Mathf.Rad2Deg;
			
			this.transform.LookAt(attackerPos);
		
			if(boss){
				damageRotationEulerAngles = new Vector3(this.transform.eulerAngles.x, this.transform.eulerAngles.y, this.transform.eulerAngles.z);

			} else {
				damageRotationEulerAngles = new Vector3(this.transform.eulerAngles.x, lDamageAngle, this.transform.eulerAngles.z);
			}
		} else {
			damageRotationEulerAngles = this.transform.eulerAngles;
		}
		
		
	
		damageSpeed = _damageSpeed;
		
		
		// A hit while dead, already damaged or in cooldown only keeps a quarter of its knockback.
		if(currentState == deadState || isTakingDamage() ||  Time.frameCount - damageCoolDown < 10){
			damageSpeed *= 0.25F;

			return;
		}
		
		CalculateDistToGround();
		// A hit while more than 1.0 above a floor during a fall is deferred until the fall ends.
		if(distToGround > 1.0F && isGrounded && currentState == fallingState){
			
			StartCoroutine(waitLandingToDamage(damageValue, _damageSpeed));
			

			
			return;
		}
		
		if(currentGrab != null){
			dropGrabbedObject();
			
		} 
		
		anim.SetBool("isGrabbing", false);

		// The state is set locally so this frame's remaining code treats the player as in an
		// event.
		currentState = eventState;

		// The damage event plays only for non-positive values while health remains. Only a
		// non-zero value is sent to the health bar and starts the cooldown.
		if(damageValue <= 0 && sceneData.playerHealth > 0){
			playEventAnim(1);

		}

		if(damageValue != 0) {
			
			hb.SendMessage("setHealth", damageValue);
			
			damageCoolDown = Time.frameCount;
		}
	}
	
	/// <summary>
	/// Distance from the transform down to the collider's bottom. With transform y 5, collider
	/// center 5.5 and height 3, the result is 1.
	/// </summary>
	float offSetY(){
		return this.transform.position.y - c.bounds.center.y + c.bounds.size.y * 0.5F;
	}
	
	bool usingBow(){
		if(currentState == bendingBowState || currentState == bowBendedState || currentState == firingBowState){
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Reports whether crossing the nearby screen edge would land the player or a box inside
	/// something. It only acts within 200 pixels of an edge, plus xOffSet horizontally; elsewhere
	/// it is false.
	/// </summary>
	bool checkOutOfScreenColl(Vector3 _currentPos = default(Vector3), Vector3 box = default(Vector3)){
		
		if(_currentPos == Vector3.zero){
			_currentPos = this.transform.position;
		}
	
		if(box == Vector3.zero){
			box = new Vector3(1, 2.7593915F, 1);
		}

		Vector3 originalPos = _currentPos;
		
		Vector2 pos =   Camera.main.WorldToScreenPoint(_currentPos);
		
		
		float screenXOffSet = PlayerPrefs.GetFloat("xOffSet");
		if (pos.x < 200 + screenXOffSet || 
			pos.x > Screen.width -  (200 + screenXOffSet) ||
			pos.y < 200 ||
			pos.y > Screen.height - 200
			 ){
			
			
			// The probe steps one box width along dir. x takes priority, and z steps twice the box
			// depth.
			if(anim.GetBool("isGrabbing")){

				if(dir.x > 0){
					_currentPos.x += box.x;
					
				} else if(dir.x < 0){
					_currentPos.x -= box.x;

				} else if(dir.y < 0){
					_currentPos.z -= box.z * 2 ;

				} else if(dir.y > 0){
					_currentPos.z += box.z * 2 ;

				}
			} else {

				if(dir.x > 0){
					_currentPos.x += box.x;
					
				} else if(dir.x < 0){
					_currentPos.x -= box.x;

				} else if(dir.y < 0){
					_currentPos.z -= box.z * 2 ;

				} else if(dir.y > 0){
					_currentPos.z += box.z * 2 ;

				}
			}


			Vector3 _absoluteMax = mainCamera.WorldToScreenPoint((_currentPos));
			
			float screenH = Screen.height;
			float screenW =  Screen.width;

			
			// vertExtent is doubled to match the two-height z jump OnTriggerExit makes. The box
			// depth is shrunk to 99% for the test.
			float vertExtent = Camera.main.orthographicSize * 2.0F;
    		float horzExtent = vertExtent * mainCamera.aspect;
			
			vertExtent *= 2;
			box = new Vector3(box.x, box.y, box.z * 0.99F);
			
		// Within 10 pixels of an edge, the spot one screen over, where OnTriggerExit would place
		// the player, is tested for overlap. A hit returns true, so callers stop or clamp the
		// motion.
		if(_absoluteMax.x > screenW - (10 + screenXOffSet)){
					Vector3 offSetTest = new Vector3(originalPos.x - horzExtent, originalPos.y, originalPos.z);
					
				if(isTouchingSomething(offSetTest, box)){
						return true;
					}
				
				
				
			} else if(_absoluteMax.x < (10 + screenXOffSet)){
				Vector3 offSetTest = new Vector3(originalPos.x + horzExtent, originalPos.y, originalPos.z);
					
				if(isTouchingSomething(offSetTest, box)){
						return true;
					}
				
					
					
				} else if(_absoluteMax.y > screenH - 10){ 
				
					Vector3 offSetTest = new Vector3(originalPos.x, originalPos.y, originalPos.z - vertExtent);
					
					if(isTouchingSomething(offSetTest, box)){
						return true;
					}
					
					
				} else if(_absoluteMax.y < 10){
					Vector3 offSetTest = new Vector3(originalPos.x, originalPos.y, originalPos.z + vertExtent);
					if(isTouchingSomething(offSetTest, box)){
						return true;
					}
					
				} 
			
			return false;
			
			
		}
		return false;


		
	}

}
