using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// On the "menu" object: starts a level over, forgetting the progress moveLight_script restores.
/// </summary>
public class menu_script : MonoBehaviour {

    void loadLevelFromStart_noSound (int i) {
        PlayerPrefs.DeleteKey("level_index_" + i);
        PlayerPrefs.DeleteKey("level_" + i + "_PosX");
        PlayerPrefs.DeleteKey("level_" + i + "_PosY");
        PlayerPrefs.DeleteKey("level_" + i + "_PosZ");
        PlayerPrefs.DeleteKey("level_" + i + "_player_PosX");
        PlayerPrefs.DeleteKey("level_" + i + "_player_PosZ");
        SceneManager.LoadScene(i);
    }
}
