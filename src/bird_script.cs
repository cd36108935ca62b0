/*
 * Moves a bird backward along its local z axis at a random speed on each physics step while easing
 * its height. After up() it eases toward a point one unit above where it was; otherwise it eases
 * back to its spawn height.
 */
using UnityEngine;

public class bird_script : MonoBehaviour
{
    float targetPosY;
    float startPosY;
    bool goingUp;
    float speed;

    void Start()
    {
        targetPosY = transform.position.y;
        startPosY = transform.position.y;
        goingUp = false;
        // Size, flight speed (5 to 8) and animation speed are randomized per bird; animation speed
        // follows flight speed, e.g. 6 × 0.1 gives 0.6.
        transform.localScale *= Random.Range(0.9f, 1.5f);
        speed = Random.Range(5, 8f);
        GetComponent<Animator>().speed = speed * Random.Range(0.09f, 0.12f);
    }

    void FixedUpdate()
    {
        move();
    }

    void move()
    {
        transform.Translate(Vector3.back * Time.deltaTime * speed);

        if (goingUp)
        {
            float y = transform.position.y;
            y = Mathf.Lerp(y, targetPosY, Time.deltaTime * 1);
            transform.position = new Vector3(transform.position.x, y, transform.position.z);

            // Within 0.3 units of the raised target the climb ends, and the next step starts
            // easing down toward startPosY.
            if (Mathf.Abs(y - targetPosY) < 0.3f)
            {
                goingUp = false;
            }
        }
        else
        {
            float y = transform.position.y;
            y = Mathf.Lerp(y, startPosY, Time.deltaTime * 1);
            transform.position = new Vector3(transform.position.x, y, transform.position.z);
        }
    }

    void up()
    {
        targetPosY = transform.position.y + 1f;
        goingUp = true;
    }
}
