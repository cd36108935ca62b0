using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// On the "loadingFade" object: loads a level by build index.
/// </summary>
public class loadingFade_script : MonoBehaviour {

    void loadLevel (int i) {
        SceneManager.LoadScene(i);
    }
}
