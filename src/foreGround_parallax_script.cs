using UnityEngine;

public class foreGround_parallax_script : MonoBehaviour {

    float parallaxIntensity;

	// Use this for initialization
	void Start ()
    {
        // Each object gets its own strength between 0.1 and 0.4, which varies the apparent depth.
        parallaxIntensity = Random.Range(0.1f, 0.4f);

        //gere la decoration a 30 degre des cristaux
        if (transform.parent != null && transform.parent.name == "ShiningParticles")
        {
            transform.eulerAngles = new Vector3(30, 0, 45);
        }

        //gere le sens du parallax pour les cailloux
        string s = gameObject.name;
        // Names shorter than five characters are kept whole, so Substring cannot throw.
        string substring = s.Length >= 5 ? s.Substring(0, 5) : s;
        if (substring == "Rocks")
            parallaxIntensity *= - 0.5f;
	}
	
	void FixedUpdate () {
        Vector3 pos = transform.position;
        // Moves against camera displacement on x and z only.
        pos.x -= sceneData.cameraSpeed.x * parallaxIntensity;
        pos.z -= sceneData.cameraSpeed.z * parallaxIntensity;
        transform.position = pos;
	}

    void getCameraSpeed()
    {
    }
}
