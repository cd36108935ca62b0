/*
 * Raises a fence of child planks when the player comes near. Start drops each plank 6.4 units and
 * waits until the player moves. FixedUpdate then triggers once within 35 units: it plays a player
 * event, points the player at the fence, shakes the camera, and starts moveUpPlanks. That
 * coroutine raises the planks one after another and removes the script once the last one is up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class fencesDistanceTriggered_Script : MonoBehaviour {

    Transform player;
    Transform[] planks;

    bool triggered = false;

    bool wait = false;

    void Start () {
        planks = new Transform[transform.childCount];
        player = GameObject.Find("Player").transform;

        for (int i = 0, max = transform.childCount; i < max; i++) {
            planks[i] = transform.GetChild(i);
            planks[i].position = new Vector3(planks[i].position.x, planks[i].position.y - 6.4f, planks[i].position.z);
        }

        // Until the player's horizontal velocity is nonzero, wait stays true, so the fence cannot
        // trigger while the player stands still.
        StartCoroutine("waitPlayerToMove");
    }

    void FixedUpdate() {

        if (!wait) {
            // While the first plank's first child is on layer 16, the trigger is skipped.
            if (planks[0].GetChild(0).gameObject.layer == 16) return;

            float distance = Vector3.Distance(transform.position, player.position);

            if (distance < 35 && !triggered) {

                player.GetChild(0).GetComponent<Animator>().SetFloat("eventIndex", 0);
                player.GetChild(0).GetComponent<Animator>().Play("player_events");
                player.GetComponent<player_move_script>().lookAtTarget = transform.position;

                StartCoroutine("moveUpPlanks");
                triggered = true;

                Camera.main.SendMessage("setQuake", 2f);
                Camera.main.SendMessage("setIntensity", 1f);
            }
        }
    }

    IEnumerator moveUpPlanks() {

        int index = 0;

        while (index < transform.childCount) {

            // WaitForSeconds resumes no earlier than the next frame, so at most one plank starts
            // per frame.
            StartCoroutine("moveOnePlank", index);
            index++;

            yield return new WaitForSeconds(0.005f);
        }

        // A rise counts frames, not seconds: the last plank, started last, must come near its
        // height before the wait that lets it snap.
        while (planks[planks.Length - 1].position.y < 0.69f - 0.1f) {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        Destroy(GetComponent<fencesDistanceTriggered_Script>());

        yield break;
    }

    IEnumerator waitPlayerToMove() {

        Vector2 playerSpeed = new Vector2(player.GetComponent<Rigidbody>().velocity.x, player.GetComponent<Rigidbody>().velocity.z);

        while (playerSpeed.magnitude == 0) {
            wait = true;
            playerSpeed = new Vector2(player.GetComponent<Rigidbody>().velocity.x, player.GetComponent<Rigidbody>().velocity.z);
            yield return null;
        }

        wait = false;
        yield break;
    }

    IEnumerator moveOnePlank(int i) {
        float targetPosY = 0.69f;

        while (planks[i].position.y < targetPosY - 0.1f) {
            // Each frame halves the gap to the target: a plank starting 6.4 below reaches 0.1 of
            // it after six frames and then snaps.
            planks[i].position = Vector3.Lerp(planks[i].position, new Vector3(planks[i].position.x, targetPosY, planks[i].position.z), 0.5f);
            yield return null;
        }

        planks[i].position = new Vector3(planks[i].position.x, targetPosY, planks[i].position.z);

        // Only the planks at indices 0, 11, 23, 35 and 47 play a sound; the non-short-circuit |
        // gives the same result as ||.
        if (i == 0 | i == 11 | i == 23 | i == 35 | i == 47) {
            planks[i].GetChild(0).gameObject.GetComponent<AudioSource>().Play();
        }

        yield break;
    }
}
