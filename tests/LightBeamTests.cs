/*
 * Drives the light beam along the children of "Path" and checks, through moveLight_script and
 * sceneData, several behaviours. These are how the player's position advances the beam's index,
 * ends the level and loads the next scene; how saved prefs restore it; and how follow mode,
 * upIndex/downIndex and the beam cube answer messages. Each test builds its scene with Play.Level
 * or Restore, moves the player by stick input or by setting its position, and steps frames before
 * asserting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LightBeamTests
{
    /// <summary>
    /// Found again on every access, so after Restore reloads a scene it returns the new scene's
    /// beam.
    /// </summary>
    static moveLight_script Beam { get { return Play.Script<moveLight_script>("lightBeam"); } }

    /// <summary>
    /// Drops the height, since the beam floats at y 19.28 while waypoints and the player sit lower,
    /// so positions compare on the ground plane.
    /// </summary>
    static Vector2 XZ(Transform t) { return new Vector2(t.position.x, t.position.z); }

    /// <summary>
    /// The child order of "Path" is the order the beam's index walks.
    /// </summary>
    static Vector3 Waypoint(int i) { return GameObject.Find("Path").transform.GetChild(i).position; }

    // Steers the stick toward (x, z) until the player stands within 0.5 there.
    static void WalkTo(GameObject p, float x, float z)
    {
        // At most 60 steps of 5 frames, 300 frames in all; if the spot is never reached the loop
        // just ends and the caller's asserts show it.
        for (int i = 0; i < 60; i++)
        {
            Vector2 d = new Vector2(x, z) - XZ(p.transform);
            if (d.magnitude < 0.5f) break;
            // World x maps to the stick's horizontal axis and world z to its vertical one.
            Play.Input(5, d.normalized.x, d.normalized.y);
        }
        // Twenty frames with the stick centred let the player settle before anything is checked.
        Play.Input(20);
    }

    [Fact]
    public void TheBeamLeadsAlongThePathToTheNextLevel()
    {
        GameObject p = Play.Level(3, 125);
        Assert.True(Beam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled);
        Play.Input(95);
        // Reaching the origin, where the beam sits at index 0, moves the index to 1 and the beam
        // to waypoint 1 at (-15, 19.28, 20), and bird_0 appears.
        WalkTo(p, 0, 0);
        Assert.Equal(1, sceneData.currentIndexPath);
        Assert.Equal(new Vector3(-15, 19.28f, 20), Beam.transform.position);
        Assert.NotNull(GameObject.Find("bird_0"));

        // Placed on waypoint 1 at the standing height 1.38; 200 frames are enough for the beam to
        // step on to index 2.
        p.transform.position = Waypoint(1) + Vector3.up * 1.38f;
        Play.Input(200);
        Assert.Equal(2, Beam.index);
        p.transform.position = Waypoint(2) + Vector3.up * 1.38f;
        // One frame on waypoint 2 switches to the end state and stores 3_completed as 1 in
        // PlayerPrefs.
        Play.Input(1);
        Assert.Equal("player_end", Play.State(p));
        Assert.Equal(1, PlayerPrefs.GetInt("3_completed"));

        // The leave sequence lifts the player above y 30 within 400 frames, and 500 more load
        // Level_3.
        Play.Input(400);
        Assert.Equal("player_leavingLevel", Play.State(p));
        Assert.True(p.transform.position.y > 30);
        Play.Input(500);
        Assert.Equal("Level_3", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// At waypoint 0 a distance of 3.9 advances to index 1 and 4.1 does not; at waypoint 2 a
    /// distance of 3 keeps the index without ending, while 1.9 sets endOfLevelReached.
    /// </summary>
    [Theory]
    [InlineData(0, 3.9f, 1, false)]
    [InlineData(0, 4.1f, 0, false)]
    [InlineData(2, 3f, 2, false)]
    [InlineData(2, 1.9f, 2, true)]
    public void TheBeamMovesOnWithin4AndEndsWithin2(int start, float distance, int index, bool end)
    {
        GameObject p = Play.Level(3, 240);
        // The beam starts at index 0, so goTo is only sent for later waypoints.
        if (start > 0) GameObject.Find("lightBeam").SendMessage("goTo", start);
        // Offsetting along x alone makes the ground distance to the waypoint exactly distance.
        p.transform.position = Waypoint(start) + new Vector3(-distance, 1.38f, 0);
        Play.Input(1);
        Assert.Equal(index, Beam.index);
        Assert.Equal(end, sceneData.endOfLevelReached);
    }

    // Saved prefs as an earlier run left them, read when the scene loads, as the example gives them.
    static GameObject Restore(int build, params string[] prefs)
    {
        // Prefs must be written before the scene command, because the scene reads them on load;
        // each entry is a "key value" pair.
        Scenes.Start(build);
        foreach (string pref in prefs) Program.Play("pref " + pref);
        Program.Play("scene " + build);
        Host.Step(1);
        return GameObject.Find("Player");
    }

    [Fact]
    public void SavedProgressIsRestored()
    {
        // Index 2 puts the beam on waypoint 2 and the player at (-15, 20), where the beam stood at
        // index 1 in the first test.
        GameObject p = Restore(3, "level_index_3 2");
        Assert.Equal(2, Beam.index);
        Assert.Equal(XZ(GameObject.Find("Path").transform.GetChild(2)), XZ(Beam.transform));
        Assert.Equal(new Vector2(-15, 20), XZ(p.transform));

        // Following a saved spot: the beam stays there.
        p = Restore(5, "level_5_PosX -6.0", "level_5_PosZ 4.0", "level_5_player_PosX -12.0", "level_5_player_PosZ 14.0");
        // A saved beam spot turns on follow mode, and 60 frames later the beam has not moved from
        // it.
        Assert.True(Beam.followingTarget);
        Assert.Equal(new Vector2(-6, 4), XZ(Beam.transform));
        Assert.Equal(new Vector2(-12, 14), XZ(p.transform));
        Host.Step(60);
        Assert.Equal(new Vector2(-6, 4), XZ(Beam.transform));

        // A saved index of 9 comes back as 7, on the beam and in the pref alike.
        p = Restore(7, "level_index_7 9");
        Assert.Equal(7, Beam.index);
        Assert.Equal(7, PlayerPrefs.GetInt("level_index_7"));
        Assert.Equal(new Vector2(-15, 10), XZ(Beam.transform));
        Assert.Equal(new Vector2(-5, -20), XZ(p.transform));
        // At index 8 the level 6 script stops the beam and hides it.
        Beam.SendMessage("upIndex");
        // 125 frames let the step to index 8 take effect: follow mode is on and the beam's child 4
        // is inactive.
        Host.Step(125);
        Assert.True(Beam.followingTarget);
        Assert.False(Beam.transform.GetChild(4).gameObject.activeSelf);
    }

    // Level_4: a sword hit on pedestal (13) turns follow mode on; its clip event shows the birds;
    // the switch the player then reaches ends follow mode and sends the beam to waypoint 0.
    [Fact]
    public void Level4PedestalBirdsAndFollowSwitch()
    {
        // The walk, 50 frames down-right then 10 up-right, first moves the index to 1; the swing
        // with the stick up then reaches pedestal (13).
        GameObject p = Play.Level(5, 220);
        Play.Input(50, 1, -0.8f);
        Play.Input(30);
        Assert.Equal(1, Beam.index);
        Play.Input(10, 0.5f, 1);
        Play.Input(30);
        Play.Input(1, 0, 1, "xButton");
        Play.Input(60);
        Transform socle = GameObject.Find("Socle CameraTargettable (13)").transform;
        Assert.True(Beam.followingTarget);
        Assert.Equal(new Vector2(0, 10), XZ(Beam.transform));
        // bird_0 is absent until setCurrentTarget with the pedestal is sent; one frame later it
        // exists.
        Assert.Null(GameObject.Find("bird_0"));
        Beam.SendMessage("setCurrentTarget", socle);
        Play.Input(1);
        Assert.NotNull(GameObject.Find("bird_0"));

        // After 40 frames toward the switch follow mode still holds; 20 more end it, return the
        // beam to waypoint 0 and make the beam the camera's target.
        Play.Input(40, -0.49f, 0.87f);
        Assert.True(Beam.followingTarget);
        Play.Input(20, -0.49f, 0.87f);
        Assert.False(Beam.followingTarget);
        Assert.Equal(new Vector3(0, 19.28f, 0), Beam.transform.position);
        Assert.Equal(Beam.transform, Camera.main.GetComponent<cameraFollow_script>().target);
    }

    [Fact]
    public void UpAndDownIndexStepTheBeamAndTheCubeGoesBack()
    {
        // Only 10 frames run, yet SendMessage calls the handler at once, so upIndex and downIndex
        // move the beam before any frame passes.
        Play.Level(6, 10);
        GameObject lb = GameObject.Find("lightBeam");
        lb.SendMessage("upIndex");
        Assert.Equal(1, Beam.index);
        Assert.Equal(new Vector3(-15, 19.28f, 20), lb.transform.position);
        lb.SendMessage("downIndex");
        Assert.Equal(0, Beam.index);
        Assert.Equal(new Vector3(0, 19.28f, 0), lb.transform.position);

        GameObject cube = GameObject.Find("lightBeamCube");
        Assert.Equal(new Vector2(-15, 20), XZ(cube.transform));
        // In this build waypoint 2 lies at (-15, -24); the cube reaches it within one frame and
        // becomes the camera's target, and downIndex returns it to (-15, 20).
        cube.SendMessage("goToTransform", GameObject.Find("Path").transform.GetChild(2));
        Play.Input(1);
        Assert.Equal(new Vector2(-15, -24), XZ(cube.transform));
        Assert.Equal(cube.transform, Camera.main.GetComponent<cameraFollow_script>().target);
        cube.SendMessage("downIndex");
        Play.Input(1);
        Assert.Equal(new Vector2(-15, 20), XZ(cube.transform));
    }
}
