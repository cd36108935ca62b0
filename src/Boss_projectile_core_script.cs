/*
 * Drives one boss projectile. initMove starts the move coroutine, which glides the projectile
 * forward with decaying speed and spawns spike objects through initSpikes. It then turns off the
 * colliders and particle emission, keeps spawning spikes briefly, waits, and deactivates the
 * object. The fields dir and speed are written by move and read by initSpikes and replaceOnScreen.
 * A sound plays on every randomVal-th spike.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boss_projectile_core_script : MonoBehaviour {

    Transform spikeParent;

    Vector3 dir;

    float speed;

    IEnumerator movingCoroutine;

    public GameObject spike;

    int spikesInit_count = 0;

    int randomVal;

    public AudioClip[] Sound;

    float pitch = 0;

    int count = 0;

    ParticleSystem ParticleSys;
    ParticleSystem child_ParticleSys;

    void Start() {
        spikeParent = GameObject.Find("Boss_spikes").transform;
        // Random.Range with ints excludes the upper bound, so randomVal is 10 to 28: the number of
        // spikes between two sounds.
        randomVal = Random.Range(10, 29);

        // The pitch is chosen once per projectile and is shared by all of its spike sounds.
        pitch = Random.Range(0.5f, 1f);

        ParticleSys = GetComponent<ParticleSystem>();
        child_ParticleSys = transform.GetChild(0).GetComponent<ParticleSystem>();
    }

    void Update() {
    }

    /// <summary>
    /// Counts the active children of this object's parent, this object included, so a result of 1
    /// means no sibling is active.
    /// </summary>
    int ActiveChildCount() {
        int count = 0;

        Transform parent = transform.parent;

        for (int i = 0; i < parent.childCount; i++) {
            if (parent.GetChild(i).gameObject.activeInHierarchy == true) {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Wraps the projectile to the opposite side of the view. The PlayerPrefs offset narrows the
    /// horizontal edges, and vertical overflow is corrected along z by twice the view height.
    /// </summary>
    void replaceOnScreen() {
        Camera cam = Camera.main;
        float screenH = Screen.height;
        float screenW = Screen.width;

        // For an orthographic camera the view height is twice orthographicSize: a size of 10 with
        // aspect 1.6 gives a view 20 high and 32 wide.
        float height = cam.orthographicSize * 2;
        float width = height * cam.aspect;

        Vector3 finalPos = transform.position;

        Vector3 screenPoint = cam.WorldToScreenPoint(transform.position);

        float offsetX = PlayerPrefs.GetFloat("xOffSet");

        if (screenPoint.x > screenW - offsetX) {
            finalPos.x -= width;
        } else if (screenPoint.x < 0 + offsetX) {
            finalPos.x += width;
        }

        if (screenPoint.y > screenH) {
            finalPos.z -= height * 2;
        } else if (screenPoint.y < 0) {
            finalPos.z += height * 2;
        }

        transform.position = finalPos - dir * speed;
    }

    /// <summary>
    /// Any running move is stopped first, so only one coroutine moves the projectile. Calling this
    /// again restarts the movement with the new parameters.
    /// </summary>
    public void initMove(Vector3 _dir = new Vector3(), int _speed = 0, bool _initWhileMoving = false, bool initDisabled = false) {
        if (movingCoroutine != null) {
            StopCoroutine(movingCoroutine);
            movingCoroutine = null;
        }

        movingCoroutine = move(_dir, _speed, _initWhileMoving, initDisabled);

        StartCoroutine(movingCoroutine);
    }

    IEnumerator move(Vector3 _dir = new Vector3(), int _speed = 0, bool _initWhileMoving = false, bool initDisabled = false) {

        Vector3 offSet;

        // The colliders and scales are reset here because the end of a previous run turned the
        // colliders off.
        GetComponent<Collider>().enabled = true;
        transform.GetChild(0).GetComponent<Collider>().enabled = true;  

        transform.GetChild(0).localScale = Vector3.one;
        transform.localScale = Vector3.one * 3;

        turnParticleSystem(true);

        float progress = 1;

        // With no direction given, dir points from the player, taken at the projectile's height,
        // to the projectile, so the projectile moves away from the player.
        if (_dir == Vector3.zero) {
            offSet = new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z);
            dir = transform.position - offSet;
        } else dir = _dir;

        if (_speed == 0) speed = 8;
        else speed = _speed;

        transform.rotation = Quaternion.LookRotation(dir);

        // Speed decays each frame by a Lerp factor of 8*deltaTime. At 60 fps this is about 13% per
        // frame, so a start speed of 8 drops below 0.1 after about 31 frames, moving 8*33/60 = 4.4
        // units on the first frame.
        while (speed > 0.1f) {
            transform.position += transform.forward * speed * Time.deltaTime * 33;
            speed = Mathf.Lerp(speed, 0, 8 * Time.deltaTime);

            if (_initWhileMoving && !initDisabled) {
                initSpikes();
            }

            yield return null;
        }

        // Once the projectile has stopped, it no longer hits anything.
        GetComponent<Collider>().enabled = false;
        transform.GetChild(0).GetComponent<Collider>().enabled = false;

        // With speed at 0, Map in initSpikes returns 1, so every frame passes the spawn test
        // during the phase that follows.
        speed = 0;

        turnParticleSystem(false);

        // Progress decays by deltaTime each frame. At 60 fps it stays above 0.9 for about 6
        // frames, during which spikes spawn, and reaches 0.1 after about 137 frames.
        while (progress > 0.1f) {

            if (progress > 0.9f && !initDisabled) {
                initSpikes();
            }

            progress = Mathf.Lerp(progress, 0, 1 * Time.deltaTime);
            yield return null;
        }

        yield return new WaitForSeconds(2);

        gameObject.SetActive(false);

        yield break;
    }

    /// <summary>
    /// The components are fetched again on each call, so this works even if move runs before Start
    /// has assigned them.
    /// </summary>
    void turnParticleSystem(bool b) {
        ParticleSys = GetComponent<ParticleSystem>();
        child_ParticleSys = transform.GetChild(0).GetComponent<ParticleSystem>();

        var emission = ParticleSys.emission;
        var emission_child = child_ParticleSys.emission;

        emission.enabled = b;
        emission_child.enabled = b;
    }

    void initSpikes() {

        // Maps speed 0..3 onto a frame interval of 1..4. A speed of 1.5 gives 2.5, and the float
        // modulus then passes only on multiples of 5; at a speed of 3 or more it passes every 4th
        // frame.
        float result = Map(1, 4, 0, 3, speed);

        int active = ActiveChildCount();

        // When this is the only active projectile, spikes spawn every frame and randomVal becomes
        // x/x = 1, so every spike plays a sound. The zero check keeps the division from being 0/0.
        if (active == 1) {
            result = 1;
            if (randomVal == 0) {
                randomVal = Random.Range(10, 29);
            }
            randomVal /= randomVal;
        }
        else {
            randomVal = Random.Range(10, 29);
        }

        // Both passes use the same frame test, so each call spawns two spikes or none.
        for (int i = 0; i < 2; i++) {

            if (Time.frameCount % result == 0) {

                float range = 5;

                // Spikes scatter within a 10-unit square around the projectile on x and z, at a
                // fixed height of 0.1.
                Vector3 initPos = new Vector3(transform.position.x + Random.Range(-range, range), 0.1f, transform.position.z + Random.Range(-range, range));
                GameObject inst = Instantiate(spike, initPos, transform.rotation);
                // A uniform scale of 0.9 to 1.8 is applied, then the height alone is scaled by a
                // further 0.5 to 1.1.
                inst.transform.localScale *= Random.Range(0.9f, 1.8f);
                inst.transform.localScale = new Vector3(inst.transform.localScale.x, inst.transform.localScale.y * Random.Range(.5f, 1.1f), inst.transform.localScale.z);

                // The spike counter runs for the projectile's whole life. The clip index is 0 to
                // 2, so Sound needs at least three entries.
                if (spikesInit_count % randomVal == 0) {
                    AudioSource a = inst.GetComponent<AudioSource>();
                    a.clip = Sound[Random.Range(0, 3)];
                    a.pitch = pitch;
                    a.Play();
                }

                inst.transform.GetChild(0).localEulerAngles = new Vector3(30 + Random.Range(0f, 5f), transform.eulerAngles.y + Random.Range(-5f, 5f), transform.eulerAngles.z + Random.Range(-5f, 5f));

                // All spikes are gathered under the Boss_spikes object found in Start.
                inst.transform.parent = spikeParent; 
                spikesInit_count++;
            }
        }
    }

    /// <summary>
    /// Clamps value to [from2, to2] and maps it linearly onto [from, to]. For example, Map(1, 4, 0,
    /// 3, 1.5) = 3 * 0.5 + 1 = 2.5.
    /// </summary>
    float Map(float from, float to, float from2, float to2, float value) {

        if (value <= from2) return from;

        if (value >= to2) return to;

        return (to - from) * ((value - from2) / (to2 - from2)) + from;
    }
}
