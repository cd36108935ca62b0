using System.Collections;
using UnityEngine;

/// <summary>
/// Marks a solved puzzle: opens its door by sliding the two halves of the close script's
/// connectedDoor apart along x. The last puzzle's door stops its coroutines and disables it.
/// </summary>
public class Puzzle_solved_script : MonoBehaviour {

	public float openDistance;

	void Start () {
		StartCoroutine(openDoor());
	}

	IEnumerator openDoor () {
		// A frame later lastPuzzle_CloseDoor has recorded the shut pose at its Start.
		yield return null;
		Transform door = GetComponent<lastPuzzle_CloseDoor>().connectedDoor;
		Transform doorRight = door.GetChild(0);
		Transform doorLeft = door.GetChild(1);
		Vector3 targetPosRight = doorRight.position + Vector3.right * openDistance;
		Vector3 targetPosLeft = doorLeft.position - Vector3.right * openDistance;

		while (doorRight.position != targetPosRight) {
			doorRight.position = Vector3.MoveTowards(doorRight.position, targetPosRight, 0.1f);
			doorLeft.position = Vector3.MoveTowards(doorLeft.position, targetPosLeft, 0.1f);
			yield return null;
		}
	}
}
