/*
 * Static fields hold game state read and written directly by other scripts; only music starts
 * true, and the rest begin at false, null or zero. Nothing here resets them, and
 * setPlayerIsFalling simply assigns playerIsFalling.
 */
using UnityEngine;

public class sceneData
{
    public static bool playerIsFalling;
    public static bool endOfLevelReached;

    public static Transform currentGrab;
    public static Transform currentCameraTarget;

    public static Vector3 playerPos;
    public static Vector3 playerBeforeScreenTransitionPos;

    public static int currentIndexPath;

    public static Vector3 lightBeamPos;

    public static bool updateCollider;

    public static bool playerDead;
    public static bool playerHasCrossedScreen;

    public static bool music = true;

    public static int playerHealth;
    public static bool cheatActivated;

    public static bool demo;

    public static bool cinematicMod;

    public static Collider playerCollider;

    public static Vector3 cameraSpeed;

    public static int firstFrame;

    public static void setPlayerIsFalling (bool b) {
        playerIsFalling = b;
    }
}
