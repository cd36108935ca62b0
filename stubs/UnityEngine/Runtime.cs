// Stand-in for the Unity engine (UnityEngine): Time, Input, PlayerPrefs, and the UnityEngine.UI, UnityEngine.Audio and UnityEngine.SceneManagement members the scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeAsDouble, fixedTimeAsDouble;
        internal static float frameDelta;
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : frameDelta; } }
        public static float time { get { return (float)(Engine.inFixed ? fixedTimeAsDouble : timeAsDouble); } }
        public static float fixedTime { get { return (float)fixedTimeAsDouble; } }
    }

    public enum KeyCode { None, I, P, T }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static HashSet<string> held = new HashSet<string>(), last = new HashSet<string>(), next = new HashSet<string>();

        internal static void NextFrame() { last = held; held = new HashSet<string>(next); }

        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }
        public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return held.Contains(buttonName) && !last.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return !held.Contains(buttonName) && last.Contains(buttonName); }
        public static bool GetKeyDown(KeyCode key) { return GetButtonDown(key.ToString()); }
        /// <summary>
        /// Always empty here; Unity lists the connected joysticks.
        /// </summary>
        public static string[] GetJoystickNames() { return new string[0]; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for the run, whereas Unity saves player preferences to disk.
        /// </summary>
        internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        internal static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public static int GetInt(string key, int defaultValue = 0) { return ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { ints[key] = value; floats.Remove(key); }
        public static float GetFloat(string key, float defaultValue = 0) { return floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static void SetFloat(string key, float value) { floats[key] = value; ints.Remove(key); }
        public static void DeleteKey(string key) { ints.Remove(key); floats.Remove(key); }
        public static void DeleteAll() { ints.Clear(); floats.Clear(); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; public Color color = Color.white; }
    public class Image : Behaviour { public Color color = Color.white; }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true returned here, whereas Unity returns false for a name that
        /// is not an exposed parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { exposed[name] = value; return true; }
        /// <summary>
        /// This stub returns false for a name never set, even where Unity would read an exposed
        /// parameter's value.
        /// </summary>
        public bool GetFloat(string name, out float value) { return exposed.TryGetValue(name, out value); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, KeyValuePair<string, Action>> buildList = new Dictionary<int, KeyValuePair<string, Action>>();
        internal static Scene active;
        static int? pending;

        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(int sceneBuildIndex) { pending = sceneBuildIndex; }

        internal static void LoadPending()
        {
            if (pending == null) return;
            int index = pending.Value;
            pending = null;
            LoadNow(index);
        }

        // Destroys the old scene's objects, builds the new one, then wakes its objects.
        internal static void LoadNow(int index)
        {
            if (!buildList.TryGetValue(index, out var entry)) { Debug.LogError("Scene with build index " + index + " couldn't be loaded"); return; }
            pending = null;
            Engine.Clear();
            active = new Scene { name = entry.Key, buildIndex = index };
            Engine.loading = true;
            try { entry.Value(); }
            finally { Engine.loading = false; }
            foreach (GameObject g in Engine.sceneObjects.ToArray()) if (g.transform.parent == null) Engine.WakeTree(g);
        }
    }
}
