/*
 * Closes a two-leaf door linked through connectedDoor. Start records the current leaf positions as
 * targets. initCloseDoor shakes the camera and runs closeDoor, which stops the coroutines of this
 * object's Puzzle_solved_script, then starts smoke and sound and moves both leaves back to their
 * recorded positions. It ends by repeating the sound and shake, then stops the smoke after 2 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class lastPuzzle_CloseDoor : MonoBehaviour { 

    public Transform connectedDoor;

    AudioSource door_audioSource;
    Vector3 targetPosRight;
    Vector3 targetPosLeft;

    Transform doorRight;
    Transform doorLeft;

    ParticleSystem doorSmoke;

    void Start() {
        doorRight = connectedDoor.GetChild(0);
        doorLeft = connectedDoor.GetChild(1);

        door_audioSource = connectedDoor.GetComponent<AudioSource>();

        doorSmoke = connectedDoor.transform.GetChild(5).GetComponent<ParticleSystem>();

        // The targets are where the leaves stand at Start, so closing returns them there after
        // they have been moved away.
        targetPosRight = connectedDoor.GetChild(0).transform.position;
        targetPosLeft = connectedDoor.GetChild(1).transform.position;
    }

    public void initCloseDoor() {
        closeDoorAnim();
    }

    void closeDoorAnim() {
        Camera.main.SendMessage("setIntensity", 2f);
        Camera.main.SendMessage("setQuake", 1f);

        StartCoroutine(closeDoor());
    }

    IEnumerator closeDoor() {
        GetComponent<Puzzle_solved_script>().StopAllCoroutines();

        doorSmoke.Play();
        var em_doorSmoke = doorSmoke.emission;
        em_doorSmoke.enabled = true;

        door_audioSource.Play();

        float progress = 0;

        // The step size equals progress, which grows by 0.025 per frame, so the motion speeds up.
        // Over 40 frames the steps total 0.025 * 780 = 19.5 units, so a leaf moves at most that
        // far.
        while(progress < 1) {
            doorRight.transform.position = Vector3.MoveTowards(doorRight.transform.position, targetPosRight, progress);
            doorLeft.transform.position = Vector3.MoveTowards(doorLeft.transform.position, targetPosLeft, progress);
            progress += 0.025f;
            yield return null;
        }

        door_audioSource.Play();
        Camera.main.SendMessage("setIntensity", 2f);
        Camera.main.SendMessage("setQuake", 1f);

        yield return new WaitForSeconds(2);

        
        doorSmoke.Stop();

        yield break;
    }
}
