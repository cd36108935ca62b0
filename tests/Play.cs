/*
 * Static helpers shared by every test class: build a scene, step frames under set input, and read
 * components, animator states, fields and logs. Parallel runs are disabled because all tests drive
 * the one host and Unity's static state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helpers: a scene from the example's builder, played as the example plays it.
/// </summary>
public static class Play
{
    // Builds that scene fresh and lets the spawn fall land.
    public static GameObject Level(int build, int frames = 200)
    {
        Scenes.Start(build);
        Host.Step(frames);
        return GameObject.Find("Player");
    }

    /// <summary>
    /// Stick and buttons are set before stepping, so a call with defaults holds the stick centred
    /// with no button down.
    /// </summary>
    public static void Input(int frames, float h = 0, float v = 0, params string[] buttons)
    {
        Host.SetInput(h, v, buttons);
        Host.Step(frames);
    }

    public static T Script<T>(string obj) where T : Component { return GameObject.Find(obj).GetComponent<T>(); }

    public static string State(GameObject g)
    {
        Animator a = g.GetComponent<Animator>() ?? g.transform.GetChild(0).GetComponent<Animator>();
        int hash = a.GetCurrentAnimatorStateInfo(0).fullPathHash;
        // Returns the state name whose "BaseLayer." path hash matches, or null when none does.
        return a.controller.states.Keys.FirstOrDefault(k => Animator.StringToHash("BaseLayer." + k) == hash);
    }

    public static T Field<T>(object o, string name)
    {
        // Reads public or private instance fields; an unknown name makes GetField return null, so
        // GetValue throws.
        return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);
    }

    public static bool Logged(string text) { return Host.Logs.Any(l => l.Contains(text)); }
}
