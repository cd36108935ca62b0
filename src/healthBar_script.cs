/*
 * Shows a health bar that follows the player and stays hidden except for brief flashes that fade
 * out. Health loads from a saved preference, changes through setHealth or recover, is clamped to
 * 0–100, copied into sceneData and drawn as the child sprite's width. At zero health, Update runs
 * the death steps once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class healthBar_script : MonoBehaviour {

	public int health = 100;

	private Transform player;
	private SpriteRenderer sr;
	private SpriteRenderer srChild;

	private bool playerDead;

	GameObject mainCamera;

	void Start () {
	
		// A stored value of zero is read as no saved health, so the default of 100 stays.
		if (PlayerPrefs.GetInt ("player_health") != 0) {
			health = PlayerPrefs.GetInt ("player_health");
		}
		player = GameObject.Find ("Player").transform;

		sr = GetComponent<SpriteRenderer> ();
		srChild = transform.GetChild (0).GetComponent<SpriteRenderer> ();
		Color c = sr.material.color;
		c.a = 0f;
		sr.material.color = c;
		srChild.material.color = c;

		mainCamera = GameObject.Find ("Main Camera");

		// Health maps to width at 0.01 per point, so 100 gives scale 1 and 50 gives 0.5.
		transform.GetChild (0).localScale = new Vector3 (health * 0.01f, 1, 1);

		playerDead = false;

		sceneData.playerHealth = health;
	}

	void Update () {

		if (!playerDead) {

			//trigger healthbar to appear
			if (Input.GetButtonDown ("joystickButtonRight")) {
				setAlpha (1f);
				StartCoroutine (fade ());
			}

			Vector3 newPos = player.transform.position;
			newPos.y += 4.5f;
			transform.position = newPos;

			//kill Player
			if (health <= 0) {
				health = 0;
				player.SendMessage ("playDeadAnimation");
				sceneData.playerDead = true;

				if (SceneManager.GetActiveScene().buildIndex == 6) {
					PlayerPrefs.SetInt ("level_index_" + SceneManager.GetActiveScene().buildIndex, 0);
				}

				if (GameObject.Find ("lightBeam") != null) {
					GameObject.Find ("lightBeam").SendMessage ("turnOffLight");
				}

				if (GameObject.Find ("lightBeamCube") != null) {
					GameObject.Find ("lightBeamCube").SendMessage ("turnOffLight");
				}
					
				mainCamera.SendMessage ("turnSound", 0f);

				StartCoroutine (fade ());

				// Setting this flag stops the death steps and the position tracking on later
				// frames.
				playerDead = true;
			}
		}
	}

	void setHealth (int i) {
		health += i;
		setAlpha (1f);

		health = Mathf.Clamp (health, 0, 100);
		sceneData.playerHealth = health;

		float newScale = Mathf.Clamp (health * 0.01f, 0f, 100f);
		transform.GetChild (0).localScale = new Vector3 (newScale, 1, 1);

		StartCoroutine (fade ());
	}

	public void recover () {

		// Health rises by one only on frames divisible by 7, so calling this every frame regains
		// about one point per seven frames.
		if (Time.frameCount % 7 == 0) {
			health++;
		}

		setAlpha (1f);

		health = Mathf.Clamp (health, 0, 100);
		sceneData.playerHealth = health;

		float newScale = Mathf.Clamp (health * 0.01f, 0f, 100f);
		transform.GetChild (0).localScale = new Vector3 (newScale, 1, 1);

		if (health == 100) {
			StartCoroutine (fade ());
		}
	}

	void setAlpha (float a) {
		Color c = sr.material.color;
		c.a = a;
		sr.material.color = c;
		srChild.material.color = c;
	}

	public IEnumerator fade () {
		// Alpha drops 0.02 per frame, so fading from 1 takes about 50 frames; setAlpha(0)
		// afterwards clears any overshoot below zero.
		while (sr.material.color.a > 0.0f) {
			Color c = sr.material.color;
			c.a -= 0.02f;
			setAlpha (c.a);
			yield return null;
		}
		setAlpha (0f);
	}
}
