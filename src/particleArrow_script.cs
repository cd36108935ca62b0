/*
 * Animates a spawned arrow particle: each fixed step it rises, fades and shrinks by amounts
 * randomized once in Start, then destroys itself.
 */
using UnityEngine;

public class particleArrow_script : MonoBehaviour {

	private SpriteRenderer r;

	private float upSpeed;
	private float fadeSpeed;
	private float decScale;

	void Start () {
	
		r = GetComponent<SpriteRenderer> ();
		float scale = Random.Range (0.002f, 0.3f);
		transform.localScale = new Vector3 (scale, scale, scale);
		upSpeed = Random.Range (0.005f, 0.05f);
		fadeSpeed = Random.Range (0.0001f, 0.001f);
		decScale = Random.Range (0.9f, 0.95f);
	}

	void FixedUpdate () {
	
		transform.position = new Vector3 (transform.position.x, transform.position.y + upSpeed, transform.position.z);
		r.color = new Color (r.color.r, r.color.g, r.color.b, r.color.a - fadeSpeed);
		transform.localScale = transform.localScale * decScale;

		// Removal happens once alpha reaches 0.99 or less; from an alpha of 1, that takes 10 to
		// 100 fixed steps at the chosen fade speed.
		if (r.color.a <= 0.99f) {
			Destroy (gameObject);
		}

	}
}
