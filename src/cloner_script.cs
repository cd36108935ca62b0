/*
 * Lays out every child in a row along the chosen axis, spacing them by this object's renderer
 * bounds size on that axis minus minusOffSet. The component also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class cloner_script : MonoBehaviour
{
    private int childCount;
    public Axis axis;
    public enum Axis { x, y, z };
    private float offSet;
    public float minusOffSet;

    void Start()
    {
        print(gameObject.name);
    }

    void Update()
    {
    }

    void placeClones()
    {
        childCount = transform.childCount;
        Renderer r = GetComponent<Renderer>();
        Vector3 scale = r.bounds.size;


        if (axis == Axis.x)
        {
            offSet = scale.x;
        }
        else if (axis == Axis.y)
        {
            offSet = scale.y;
        }
        else if (axis == Axis.z)
        {
            offSet = scale.z;
        }

        // Example: bounds 4 wide on x with minusOffSet 0.5 give a spacing of 3.5.
        offSet -= minusOffSet;

        for (int i = 0; i < childCount; i++)
        {
            transform.GetChild(i).transform.position = transform.position;
            Vector3 pos = transform.position;

            // Children start one step out, so child 0 sits at 1 × offSet from the parent, child 1
            // at 2 × offSet, and so on.
            int offSetMult = i + 1;

            if (axis == Axis.x)
            {
                pos.x += offSet * offSetMult;
            }
            else if (axis == Axis.y)
            {
                pos.y += offSet * offSetMult;
            }
            else if (axis == Axis.z)
            {
                pos.z += offSet * offSetMult;
            }

            transform.GetChild(i).transform.position = pos;
        }
    }
}
