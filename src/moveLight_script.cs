/*
 * Drives the level's guiding light beam along the children of the "Path" object and restores its
 * state from PlayerPrefs. Awake either hides the beam in Level_7 and restores only the player, or
 * caches child parts, builds the waypoint list, reads the saved index or follow position, and
 * places the light, player and camera. Update fades the beam back in after jumps, advances index
 * when the player nears the beam, ends the level at the last waypoint, and publishes index and
 * position to sceneData. goTo and goToTransform perform the jumps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class moveLight_script : MonoBehaviour
{

    private Transform player;
    private Transform[] pathPos;
    public Transform currentTarget;
    public int index;
    private int lastIndex;

    private Renderer r;
    private Light childLight, endLight;
    /// <summary>
    /// Static, so every instance shares it and the last Awake to run sets it.
    /// </summary>
    public static float startIntensity;

    public AudioClip[] lightReached;

    private GameObject impact;
    private AudioSource audioSource;
    private float pongValue;

    private bool playerDead, stop;

    public bool followingTarget;

    private Transform lightBeamMesh;
    private Transform particleSystemPos;

    private Renderer lightBeamImpactRenderer;
    private Renderer lightBeamImpactRendererChild;
    private Color lightBeamStartColor;
    private Transform lightBeamImpact;
    private Transform lightBeamImpactChild;
    private ParticleSystem ImpactParticles;
    private bool stopIndexIncr;
    private bool stopScript;
    // Use this for initialization

    void Awake()
    {
        player = GameObject.Find("Player").transform;
        //restoring saved values

        if (SceneManager.GetActiveScene().name == "Level_7")
        {
            // In Level_7, the beam and its effects (children 1 to 6) are hidden and only the
            // player's saved position is restored; none of the references in the other branch are
            // cached here.
            transform.GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(false);
            transform.GetChild(3).gameObject.SetActive(false);
            transform.GetChild(4).gameObject.SetActive(false);
            transform.GetChild(5).gameObject.SetActive(false);
            transform.GetChild(6).gameObject.SetActive(false);
            player.position = new Vector3(PlayerPrefs.GetFloat("level_" + SceneManager.GetActiveScene().buildIndex + "_player_PosX"), player.position.y, PlayerPrefs.GetFloat("level_" + SceneManager.GetActiveScene().buildIndex + "_player_PosZ"));
            // A saved z beyond 1400 is replaced by one fixed local position.
            if (PlayerPrefs.GetFloat("level_" + SceneManager.GetActiveScene().buildIndex + "_player_PosZ") > 1400f)
            {
                player.localPosition = new Vector3(-263f, 0f, 1470f);
            }
        }
        else
        {

            r = transform.GetChild(4).GetComponent<Renderer>();
            player = GameObject.Find("Player").transform;
            lightBeamMesh = transform.GetChild(4);
            lightBeamImpact = transform.GetChild(5);
            lightBeamImpactChild = lightBeamImpact.GetChild(0);
            lightBeamImpactRenderer = lightBeamImpact.GetComponent<Renderer>();
            lightBeamImpactRendererChild = lightBeamImpactChild.GetComponent<Renderer>();
            // Read before turnOffLightBeamImpact zeroes the alpha, because Update fades the impact
            // back up to this value.
            lightBeamStartColor = lightBeamImpactRenderer.material.GetColor("_TintColor");
            turnOffLightBeamImpact();
            particleSystemPos = transform.GetChild(1);

            GameObject pathTransform = GameObject.Find("Path");
            int pathChildrenCount = pathTransform.transform.childCount;
            pathPos = new Transform[pathChildrenCount];
            // The waypoints are the Path children in hierarchy order, and index selects among
            // them.
            for (int teller = 0; teller < pathChildrenCount; teller++)
            {
                pathPos[teller] = pathTransform.transform.GetChild(teller);
            }


            // GetInt yields 0 when no index was saved, so a fresh level starts at the first
            // waypoint.
            index = PlayerPrefs.GetInt("level_index_" + SceneManager.GetActiveScene().buildIndex);

            // A saved beam x or z other than 0 means the light was following a free target rather
            // than a waypoint; a saved position with x and z both exactly 0 counts as none.
            if (PlayerPrefs.GetFloat("level_" + SceneManager.GetActiveScene().buildIndex + "_PosX") != 0 ||
              PlayerPrefs.GetFloat("level_" + SceneManager.GetActiveScene().buildIndex + "_PosZ") != 0)
            {
                followingTarget = true;
            }
            else
            {
                followingTarget = false;
            }

            if (SceneManager.GetActiveScene().buildIndex == 7)
            {
                // On build index 7, a saved index above 6 is clamped to 7 and following is turned
                // off.
                if (PlayerPrefs.GetInt("level_index_" + SceneManager.GetActiveScene().buildIndex) > 6)
                {
                    PlayerPrefs.SetInt("level_index_" + SceneManager.GetActiveScene().buildIndex, 7);
                    index = 7;
                    sceneData.currentIndexPath = 7;
                    followingTarget = false;
                }
            }


            if (!followingTarget)
            {
                currentTarget = pathPos[index];
            }
            else
            {

                // In follow mode the light targets itself after moving to the saved x, y and z, so
                // the x/z snap below leaves it where it was placed.
                currentTarget = transform;
                currentTarget.position = new Vector3(PlayerPrefs.GetFloat("level_" + SceneManager.GetActiveScene().buildIndex + "_PosX"), PlayerPrefs.GetFloat("level_" + SceneManager.GetActiveScene().buildIndex + "_PosY"), PlayerPrefs.GetFloat("level_" + SceneManager.GetActiveScene().buildIndex + "_PosZ"));

            }

            audioSource = GetComponent<AudioSource>();
            endLight = transform.GetChild(3).GetComponent<Light>();
            childLight = transform.GetChild(0).GetComponent<Light>();
            startIntensity = childLight.intensity;
            childLight.intensity = 0;
            // Started by name so that turnOffLight can stop it by name.
            StartCoroutine("setIntensityTo", startIntensity);
            impact = transform.GetChild(2).gameObject;
            Vector3 lightPosFix = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);

            transform.position = lightPosFix;



            // Indexes 0 and 1 keep the scene placement. From 2 on, the player is put on the
            // previous waypoint's first child and the light jumps to the saved waypoint. For
            // example, with saved index 5 the player lands at waypoint 4 and the light at waypoint
            // 5, and the camera sits over waypoint 5, 68 units back in z.
            if (index > 1 && !followingTarget)
            {

                if (pathPos[index - 1].GetChild(0) != null)
                {
                    player.position = pathPos[index - 1].GetChild(0).transform.position;

                }
                else
                {
                    player.position = pathPos[index - 1].transform.position;
                }
                goTo(index);
                Camera.main.transform.position = new Vector3(pathPos[index].transform.position.x,
                    Camera.main.transform.position.y, pathPos[index].transform.position.z - 68f);
            }
            else if (followingTarget)
            {
                player.position = new Vector3(PlayerPrefs.GetFloat("level_" + SceneManager.GetActiveScene().buildIndex + "_player_PosX"),
                  player.position.y, PlayerPrefs.GetFloat("level_" + SceneManager.GetActiveScene().buildIndex + "_player_PosZ"));
            }

            // Except on build index 2 and in demo mode, the beam mesh and child 1 are switched on
            // after 2 seconds.
            if (SceneManager.GetActiveScene().buildIndex != 2 && !sceneData.demo)
            {
                StartCoroutine(waitPlayerToMove());
            }

            sceneData.lightBeamPos = transform.position;
            ImpactParticles = transform.GetChild(6).GetComponent<ParticleSystem>();
        }
    }

    void FixedUpdate()
    {
        //light impact test
        lightBeamImpact.Rotate(0f, 0f, 0.5f);
        // Opposite rotations of 0.5 and -0.6 degrees on z per fixed step make the two impact
        // layers turn against each other.
        lightBeamImpactChild.Rotate(0f, 0f, -0.6f);
    }

    // Update is called once per frame
    void Update()
    {



        if (sceneData.cheatActivated)
        {

            if (Input.GetKeyDown(KeyCode.I) && sceneData.cheatActivated)
            {
                stopScript = !stopScript;

            }

            if (stopScript)
            {
                return;
            }

            // level 6 debug shit
            if (SceneManager.GetActiveScene().buildIndex == 6)
            {
                // Holding backButton on build index 6 sends the light and camera to a named
                // pedestal on every frame it is held.
                if (Input.GetButton("backButton"))
                {
                    //var socle cam position
                    goToTransform(GameObject.Find("Socle CameraTargettable (16)").transform);
                    Camera.main.GetComponent<cameraFollow_script>().target = GameObject.Find("Socle CameraTargettable (16)").transform;
                }
            }

            if (SceneManager.GetActiveScene().buildIndex >= 2)
            {
                if (SceneManager.GetActiveScene().buildIndex <= 5)
                {
                    // In build indexes 2 to 5, holding centerButton and pressing backButton skips
                    // ahead one waypoint, and holding backButton and pressing centerButton goes
                    // back one while index is above 2; either way, the player is put on the
                    // waypoint before the new index.
                    if (Input.GetButton("centerButton") && index + 1 < pathPos.Length && pathPos[index + 1] != null)
                    {
                        if (Input.GetButtonDown("backButton"))
                        {
                            index++;
                            player.transform.position = new Vector3(pathPos[index - 1].transform.position.x,
                                player.position.y, pathPos[index - 1].transform.position.z);
                            goTo(index);
                        }

                    }

                    if (Input.GetButton("backButton"))
                    {
                        if (Input.GetButtonDown("centerButton"))
                        {
                            if (index > 2)
                            {
                                index--;
                                player.transform.position = new Vector3(pathPos[index - 1].transform.position.x,
                                    player.position.y, pathPos[index - 1].transform.position.z);
                                goTo(index);
                            }
                        }
                    }
                }
            }

        } // FIN DU CHEAT CODE
        if (!stop)
        {


            // Also returns before the sceneData sync at the end, so nothing is published while the
            // beam is hidden.
            if (!lightBeamMesh.GetComponent<MeshRenderer>().enabled)
            {
                return;
            }

            Color impactColor = lightBeamImpactRenderer.material.GetColor("_TintColor");
            // The test uses <=, so the alpha can end up to 0.01 above the start alpha before the
            // fade stops.
            if (impactColor.a <= lightBeamStartColor.a)
            {


                impactColor.a += 0.01f;
                lightBeamImpactRenderer.material.SetColor("_TintColor", impactColor);
                lightBeamImpactRendererChild.material.SetColor("_TintColor", impactColor);

            }



            lightBeamAnimation();


            if (!followingTarget)
            {

                Vector2 lightBeamPos2d = new Vector2(lightBeamMesh.position.x, lightBeamMesh.position.z);
                Vector2 playerPos2d = new Vector2(player.position.x, player.position.z);
                // Distance is measured on x and z only, between the beam mesh and the player. For
                // example, with 10 waypoints, coming within 4 units at index 8 moves the beam to
                // 9, and at 9 the level ends only within 2 units.
                float dist = Vector2.Distance(lightBeamPos2d, playerPos2d);
                if (dist < 4)
                {
                    // goTo moves the beam, so the next frame measures against the new waypoint.
                    if (index < pathPos.Length - 1)
                    {
                        index++;
                        goTo(index);
                    }
                    else
                    {
                        if (dist < 2)
                        {
                            endLevel();
                        }
                    }

                }
            }
            else
            {
                if (currentTarget != null)
                {
                    Vector3 lightPosFix = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);
                    transform.position = lightPosFix;
                }

            }

            // After turnOffLight sets playerDead, this fade-up stops so that the fade to 0 can
            // take over.
            if (!playerDead)
            {
                Color c = r.material.GetColor("_TintColor");
                if (c.a < 1)
                {
                    c.a += 0.01f;
                }

                if (childLight.intensity < startIntensity)
                {
                    childLight.intensity += 0.1f;
                }

                r.material.SetColor("_TintColor", c);
            }



        }

        // lastIndex holds the previous frame's index, so sceneData.currentIndexPath is written
        // only on frames where index changed.
        if (index != lastIndex)
        {
            sceneData.currentIndexPath = index;
        }
        sceneData.lightBeamPos = transform.position;
        lastIndex = index;
    }


    void endLevel()
    {
        player.SendMessage("endLevel_reached");
        sceneData.endOfLevelReached = true;
        StartCoroutine(endLevel_Grow_ParticleSystem());
        // Marks the level as done under the key "<buildIndex>_completed".
        PlayerPrefs.SetInt(SceneManager.GetActiveScene().buildIndex + "_completed", 1);
        impact.SendMessage("playImpact");
        // Freezes the main block of Update; the cheat keys and the sceneData sync still run.
        stop = true;
        StartCoroutine(setEndlightIntensity(8f));
    }


    IEnumerator endLevel_Grow_ParticleSystem()
    {
        // shape and emission are module handles, so setting their fields changes the particle
        // system directly.
        ParticleSystem ps = transform.GetChild(1).transform.GetChild(0).GetComponent<ParticleSystem>();
        var shape = ps.shape;
        var em = ps.emission;
        // Each step moves inc a fixed share of its remaining gap to 15. Coserp gives 1 -
        // cos(0.075·π/2) ≈ 0.0069, so the first frame takes inc from 0 to about 0.10. Size,
        // lifetime, radius (4.6 rising toward 64.6) and rate (rising toward 22.5 per second) all
        // grow with inc.
        for (float inc = 0; inc < 15; inc = Coserp(inc, 15, 0.075f))
        {
            var main = ps.main;
            main.startSize = Random.Range(2.5f + inc, 4f + inc);
            main.startLifetime = Random.Range(3f + inc, 7f + inc);
            shape.radius = 4.6f + inc * 4;
            em.rateOverTime = inc * 1.5f;
            yield return null;
        }
    }

    void lightBeamAnimation()
    {
        pongValue = Mathf.PingPong(Time.time * 0.2f, 2);
        r.material.mainTextureScale = new Vector2(-4 + pongValue, 0.33f);
        Vector2 currentOffset = r.material.GetTextureOffset("_MainTex");
        currentOffset.x += 0.005f;
        r.material.SetTextureOffset("_MainTex", currentOffset);

    }

    void goTo(int i)
    {
        currentTarget = pathPos[i].transform;
        // The waypoint's first child gives a local x/z offset. The beam, impact, particle root,
        // impact rings and impact particles shift by it, so the beam lands on that child while the
        // root sits 19.28 above the waypoint. Each waypoint therefore needs at least one child.
        Vector3 offsetPosMagnify = pathPos[i].transform.GetChild(0).transform.localPosition;
        turnOffLightBeamImpact();
        transform.position = new Vector3(currentTarget.position.x, currentTarget.position.y + 19.28f, currentTarget.position.z);

        //setting lightbeam parent
        lightBeamMesh.transform.localPosition = new Vector3(offsetPosMagnify.x, lightBeamMesh.transform.localPosition.y, offsetPosMagnify.z);
        impact.transform.localPosition = new Vector3(offsetPosMagnify.x, impact.transform.localPosition.y, offsetPosMagnify.z);
        particleSystemPos.transform.localPosition = new Vector3(offsetPosMagnify.x, particleSystemPos.transform.localPosition.y, offsetPosMagnify.z);
        lightBeamImpact.transform.localPosition = new Vector3(offsetPosMagnify.x, lightBeamImpact.transform.localPosition.y, offsetPosMagnify.z);

        // Alpha 0 and intensity 1 restart the fade-in that Update runs back up.
        Color c = r.material.GetColor("_TintColor");
        c.a = 0;
        r.material.SetColor("_TintColor", c);
        childLight.intensity = 1;
        impact.SendMessage("playImpact");

        audioSource.clip = lightReached[Random.Range(0, lightReached.Length)];
        audioSource.Play();
        // Sets index itself, so callers passing any i keep index in step with the target.
        index = i;


        if (ImpactParticles != null)
        {
            ImpactParticles.Emit(50);
            ImpactParticles.transform.localPosition = new Vector3(offsetPosMagnify.x, ImpactParticles.transform.localPosition.y, offsetPosMagnify.z);
        }
    }

    public void goToTransform(Transform t)
    {
        // Unlike goTo, this uses no child offset and leaves index unchanged.
        currentTarget = t;
        Vector3 lightPosFix = new Vector3(currentTarget.position.x, currentTarget.position.y + 19.28f, currentTarget.position.z);
        transform.position = lightPosFix;
        Color c = r.material.GetColor("_TintColor");
        c.a = 0;
        r.material.SetColor("_TintColor", c);

        turnOffLightBeamImpact();
        childLight.intensity = 1;
        impact.SendMessage("playImpact");
        audioSource.clip = lightReached[Random.Range(0, lightReached.Length)];
        audioSource.Play();

        if (ImpactParticles != null)
        {
            ImpactParticles.Emit(50);
            ImpactParticles.transform.localPosition = new Vector3(currentTarget.position.x, ImpactParticles.transform.localPosition.y, currentTarget.position.z);
        }

    }

    void downIndex()
    {
        // Steps back one waypoint through goTo.
        index--;
        goTo(index);
    }

    void upIndex()
    {
        // Steps forward one waypoint through goTo.
        index++;
        goTo(index);
    }

    void turnOffLight()
    {
        playerDead = true;
        // The fade-in never meets its target exactly, so it still runs: it stops here, or the two
        // fades would hold the light halfway.
        StopCoroutine("setIntensityTo");
        StartCoroutine(setIntensityTo(0));
    }

    void setCurrentTarget(Transform t)
    {
        // Stores the target in sceneData for other scripts before the jump.
        sceneData.currentCameraTarget = t;
        currentTarget = t;
        goToTransform(t);
    }

    void turnOffLightBeamImpact()
    {
        Color c = lightBeamImpactRenderer.material.GetColor("_TintColor");
        // Update later fades both layers back up to the alpha of lightBeamStartColor.
        c.a = 0;

        lightBeamImpactRenderer.material.SetColor("_TintColor", c);
        lightBeamImpactRendererChild.material.SetColor("_TintColor", c);
    }


    IEnumerator setIntensityTo(float f)
    {
        // Returns at once if no light was cached, as in the Level_7 branch of Awake.
        if (childLight == null)
            yield break;
        while (childLight.intensity != f)
        {
            childLight.intensity = Mathf.Lerp(childLight.intensity, f, Time.deltaTime * 0.2f);
            yield return null;
        }
    }

    IEnumerator setEndlightIntensity(float f)
    {
        while (endLight.intensity != f)
        {
            // Ten times slower than the rate in setIntensityTo.
            endLight.intensity = Mathf.Lerp(endLight.intensity, f, Time.deltaTime * 0.02f);

            yield return null;
        }
    }

    void turnOffParticleSystemAndLightBeam()
    {
        lightBeamMesh.gameObject.SetActive(false);
        particleSystemPos.gameObject.SetActive(false);
        lightBeamImpact.gameObject.SetActive(false);
    }

    void turnOnParticleSystemAndLightBeam()
    {
        lightBeamMesh.gameObject.SetActive(true);
        particleSystemPos.gameObject.SetActive(true);
        lightBeamImpact.gameObject.SetActive(true);
    }


    IEnumerator waitPlayerToMove()
    {
        // Until this runs, Update returns early at the renderer check whenever the beam mesh
        // renderer is disabled.
        yield return new WaitForSeconds(2);
        transform.GetChild(4).GetComponent<MeshRenderer>().enabled = true;
        transform.GetChild(1).gameObject.SetActive(true);

    }

    // the moving cool curve internet stuff
    public static float Coserp(float start, float end, float value)
    {
        // For value from 0 to 1, 1 - cos(value·π/2) runs from 0 to 1 and rises slowly at first, so
        // the lerp eases in; for example, value 0.5 gives about 0.29.
        return Mathf.Lerp(start, end, 1.0f - Mathf.Cos(value * Mathf.PI * 0.5f));
    }

}
