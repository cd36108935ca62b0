// Stand-in for the Unity engine: the host's side, what the engine itself does around the scripts (build scenes, step frames, feed input, set the screen). Used by the example and the tests only.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static IReadOnlyList<string> Logs { get { return Engine.logs; } }

        // Forgets every scene object, timer, input, saved pref, physics setting and clock, as a fresh start of the player.
        public static void Reset()
        {
            Engine.Clear();
            Physics.ignoredLayers.Clear();
            Engine.logs.Clear();
            SceneManager.buildList.Clear();
            SceneManager.active = new Scene();
            Time.frameCount = 0;
            Time.timeAsDouble = Time.fixedTimeAsDouble = 0;
            Time.timeScale = 1;
            Application.targetFrameRate = -1;
            QualitySettings.antiAliasing = 0;
            Input.axes.Clear();
            Input.held.Clear(); Input.last.Clear(); Input.next.Clear();
            PlayerPrefs.DeleteAll();
            Random.InitState(1);
        }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

        public static void RegisterScene(int buildIndex, string name, Action build) { SceneManager.buildList[buildIndex] = new KeyValuePair<string, Action>(name, build); }

        // Builds that scene at once (its objects wake when the builder returns).
        public static void LoadScene(int buildIndex) { SceneManager.LoadNow(buildIndex); }

        // A template object outside the scene, as a prefab asset is: nothing runs on it until it is instantiated.
        public static GameObject Prefab(string name) { return new GameObject(name, false); }

        // Builds objects into the running scene as a scene load would: their fields are set before they wake.
        public static void Build(Action build)
        {
            var before = new HashSet<GameObject>(Engine.sceneObjects);
            Engine.loading = true;
            try { build(); }
            finally { Engine.loading = false; }
            foreach (GameObject g in Engine.sceneObjects.ToArray())
                if (!before.Contains(g) && (g.transform.parent == null || before.Contains(g.transform.parent.gameObject))) Engine.WakeTree(g);
        }

        // Stick and buttons held from the next frame on.
        public static void SetInput(float horizontal, float vertical, params string[] buttons)
        {
            Input.axes["Horizontal"] = horizontal;
            Input.axes["Vertical"] = vertical;
            Input.next = new HashSet<string>(buttons);
        }

        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Engine.Step(); }
    }
}
