using UnityEngine;

/// <summary>
/// Marks a solved puzzle; the last puzzle's door stops its coroutines and disables it.
/// </summary>
public class Puzzle_solved_script : MonoBehaviour {
}
