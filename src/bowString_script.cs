/*
 * Each physics step copies the first child's local position into the line's second point, so
 * moving that child bends the string.
 */
using UnityEngine;

public class bowString_script : MonoBehaviour
{
    private LineRenderer l;
    private Transform middlePos;

    // Use this for initialization
    void Start()
    {
        l = GetComponent<LineRenderer>();
        middlePos = transform.GetChild(0);
    }

    void FixedUpdate()
    {
        l.SetPosition(1, middlePos.localPosition);
    }
}
