using UnityEngine;

/// <summary>
/// Smoke puff that sinks at 8 units per second and removes itself once it has fallen 0.65 below
/// where it started.
/// </summary>
public class dashSmoke_script : MonoBehaviour
{
    public Vector3 dir;
    float startPosY;
	// Use this for initialization
	void Start ()
    {
        // Any y set in the inspector is overwritten, so the puff always moves downward.
        dir.y = -1;
        startPosY = transform.position.y;
	}
	
	// Update is called once per frame
	void Update ()
    {
        transform.Translate(dir * (Time.deltaTime*8.0f));
        // At 8 units per second the 0.65 drop takes about 0.08 seconds.
        if(transform.position.y < startPosY-0.65)
        {
            Destroy(gameObject);
        }
	}
}
