/*
 * Runs the game headless from the command line. The first argument picks the build index (default
 * 2) and the second the screen size (default 1280x800) for Scenes.Start. Piped lines, minus blanks
 * and lines starting with #, are then fed one at a time to Play. With no piped input, four
 * built-in lines are used. After the start and after each line, Print echoes the new host logs and
 * one status line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: builds a scene of the build list and plays it as the engine would, from input lines
/// on standard input, printing what the scripts computed after each line.
/// </summary>
public static class Program
{
    /// <summary>
    /// How many entries of Host.Logs have already been echoed, so each Print shows only the logs
    /// added since the previous call.
    /// </summary>
    static int printed;

    public static void Main(string[] args)
    {
        int build = args.Length > 0 ? int.Parse(args[0]) : 2;
        // "1280x800" splits on 'x' into "1280" and "800". Any other separator leaves one piece,
        // and reading screen[1] then fails.
        string[] screen = (args.Length > 1 ? args[1] : "1280x800").Split('x');
        Scenes.Start(build, int.Parse(screen[0]), int.Parse(screen[1]));
        List<string> lines = Console.IsInputRedirected ? Console.In.ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")).ToList() : new List<string>();
        // Default run: 220 frames with no input, 40 frames with h 1, 40 frames with v 1, then 20
        // idle frames.
        if (lines.Count == 0) lines = new List<string> { "220", "40 1 0", "40 0 1", "20" };
        Print("start");
        foreach (string line in lines)
        {
            Play(line);
            Print(line);
        }
    }

    // One input line: FRAMES [H] [V] [BUTTON...], event OBJECT METHOD [ARG], scene N, or pref KEY VALUE.
    public static void Play(string line)
    {
        // Quoted tokens keep their spaces and lose their quotes, so `event "Main Camera" Foo 2`
        // gives event, Main Camera, Foo, 2.
        List<string> t = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToList();
        if (t[0] == "scene") Host.LoadScene(int.Parse(t[1]));
        else if (t[0] == "pref")
        {
            object value = Arg(t[2]);
            if (value is int i) PlayerPrefs.SetInt(t[1], i);
            else PlayerPrefs.SetFloat(t[1], (float)value);
        }
        else if (t[0] == "event")
        {
            GameObject g = GameObject.Find(t[1]);
            if (g == null) Console.WriteLine("no object " + t[1]);
            else if (t.Count > 3) g.SendMessage(t[2], Arg(t[3]));
            else g.SendMessage(t[2]);
        }
        else
        {
            // Missing axes default to 0, and every token after the third is passed as a held
            // button. For "40 1 0 Jump", h is 1, v is 0 and the button is Jump for all 40 steps.
            float h = t.Count > 1 ? float.Parse(t[1]) : 0, v = t.Count > 2 ? float.Parse(t[2]) : 0;
            Host.SetInput(h, v, t.Skip(3).ToArray());
            Host.Step(int.Parse(t[0]));
        }
    }

    /// <summary>
    /// Picks the most specific reading of a token. It tries an int first, then a float with any
    /// trailing f removed in invariant culture, then the Transform of a scene object with that
    /// name, and falls back to the raw string. For example, "3" gives 3, "0.5f" gives 0.5f and
    /// "Player" gives the player's transform.
    /// </summary>
    static object Arg(string s)
    {
        if (int.TryParse(s, out int i)) return i;
        if (float.TryParse(s.TrimEnd('f'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f)) return f;
        GameObject g = GameObject.Find(s);
        return g != null ? (object)g.transform : s;
    }

    static void Print(string line)
    {
        foreach (string log in Host.Logs.Skip(printed)) Console.WriteLine("  | " + log);
        printed = Host.Logs.Count;
        GameObject player = GameObject.Find("Player");
        GameObject lightBeam = GameObject.Find("lightBeam");
        string state = "-";
        if (player != null)
        {
            // The player's first child is the model that carries the Animator, since Scenes.Player
            // creates it before any other child.
            Animator a = player.transform.GetChild(0).GetComponent<Animator>();
            int hash = a.GetCurrentAnimatorStateInfo(0).fullPathHash;
            // The current state is found by hashing "BaseLayer." plus each state name and matching
            // the full path hash. If no state matches, the state is null.
            state = a.controller.states.Keys.FirstOrDefault(k => Animator.StringToHash("BaseLayer." + k) == hash);
        }
        Console.WriteLine(string.Format("[{0}] frame {1} scene {2} player {3} state {4} health {5} light {6}",
            line, Time.frameCount, SceneManager.GetActiveScene().name, player != null ? player.transform.position.ToString() : "-",
            state, sceneData.playerHealth, lightBeam != null ? lightBeam.GetComponent<moveLight_script>().index.ToString() : "-"));
    }
}
