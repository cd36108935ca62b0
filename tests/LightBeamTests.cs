using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LightBeamTests
{
    static moveLight_script Beam { get { return Play.Script<moveLight_script>("lightBeam"); } }

    static Vector2 XZ(Transform t) { return new Vector2(t.position.x, t.position.z); }

    static Vector3 Waypoint(int i) { return GameObject.Find("Path").transform.GetChild(i).position; }

    // Steers the stick toward (x, z) until the player stands within 0.5 there.
    static void WalkTo(GameObject p, float x, float z)
    {
        for (int i = 0; i < 60; i++)
        {
            Vector2 d = new Vector2(x, z) - XZ(p.transform);
            if (d.magnitude < 0.5f) break;
            Play.Input(5, d.normalized.x, d.normalized.y);
        }
        Play.Input(20);
    }

    [Fact]
    public void TheBeamLeadsAlongThePathToTheNextLevel()
    {
        GameObject p = Play.Level(3, 125);
        Assert.True(Beam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled);
        Play.Input(95);
        WalkTo(p, 0, 0);
        Assert.Equal(1, sceneData.currentIndexPath);
        Assert.Equal(new Vector3(-15, 19.28f, 20), Beam.transform.position);
        Assert.NotNull(GameObject.Find("bird_0"));

        p.transform.position = Waypoint(1) + Vector3.up * 1.38f;
        Play.Input(200);
        Assert.Equal(2, Beam.index);
        p.transform.position = Waypoint(2) + Vector3.up * 1.38f;
        Play.Input(1);
        Assert.Equal("player_end", Play.State(p));
        Assert.Equal(1, PlayerPrefs.GetInt("3_completed"));

        Play.Input(400);
        Assert.Equal("player_leavingLevel", Play.State(p));
        Assert.True(p.transform.position.y > 30);
        Play.Input(500);
        Assert.Equal("Level_3", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(0, 3.9f, 1, false)]
    [InlineData(0, 4.1f, 0, false)]
    [InlineData(2, 3f, 2, false)]
    [InlineData(2, 1.9f, 2, true)]
    public void TheBeamMovesOnWithin4AndEndsWithin2(int start, float distance, int index, bool end)
    {
        GameObject p = Play.Level(3, 240);
        if (start > 0) GameObject.Find("lightBeam").SendMessage("goTo", start);
        p.transform.position = Waypoint(start) + new Vector3(-distance, 1.38f, 0);
        Play.Input(1);
        Assert.Equal(index, Beam.index);
        Assert.Equal(end, sceneData.endOfLevelReached);
    }

    static GameObject Restore(int build, params (string key, float value)[] saved)
    {
        Scenes.Start(build);
        foreach (var s in saved)
            if (s.key.StartsWith("level_index")) PlayerPrefs.SetInt(s.key, (int)s.value);
            else PlayerPrefs.SetFloat(s.key, s.value);
        Host.LoadScene(build);
        Host.Step(1);
        return GameObject.Find("Player");
    }

    [Fact]
    public void SavedProgressIsRestored()
    {
        GameObject p = Restore(3, ("level_index_3", 2));
        Assert.Equal(2, Beam.index);
        Assert.Equal(XZ(GameObject.Find("Path").transform.GetChild(2)), XZ(Beam.transform));
        Assert.Equal(new Vector2(-15, 20), XZ(p.transform));

        // Following a saved spot; the pedestal switch under "0" then sends the beam to waypoint 0.
        p = Restore(5, ("level_5_PosX", -6), ("level_5_PosZ", 4), ("level_5_player_PosX", -12), ("level_5_player_PosZ", 14));
        Assert.True(Beam.followingTarget);
        Assert.Equal(new Vector2(-6, 4), XZ(Beam.transform));
        Assert.Equal(new Vector2(-12, 14), XZ(p.transform));
        Host.Step(2);
        Assert.False(Beam.followingTarget);
        Assert.Equal(new Vector3(0, 19.28f, 0), Beam.transform.position);
        Assert.Equal(Beam.transform, Camera.main.GetComponent<cameraFollow_script>().target);

        p = Restore(7, ("level_index_7", 9));
        Assert.Equal(7, Beam.index);
        Assert.Equal(7, PlayerPrefs.GetInt("level_index_7"));
        Assert.Equal(new Vector2(-15, 10), XZ(Beam.transform));
        Assert.Equal(new Vector2(-5, -20), XZ(p.transform));
        // At index 8 the level 6 script stops the beam and hides it.
        Beam.SendMessage("upIndex");
        Host.Step(125);
        Assert.True(Beam.followingTarget);
        Assert.False(Beam.transform.GetChild(4).gameObject.activeSelf);
    }

    [Fact]
    public void UpAndDownIndexStepTheBeamAndTheCubeGoesBack()
    {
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
        cube.SendMessage("goToTransform", GameObject.Find("Path").transform.GetChild(2));
        Play.Input(1);
        Assert.Equal(new Vector2(-15, -24), XZ(cube.transform));
        Assert.Equal(cube.transform, Camera.main.GetComponent<cameraFollow_script>().target);
        cube.SendMessage("downIndex");
        Play.Input(1);
        Assert.Equal(new Vector2(-15, 20), XZ(cube.transform));
    }
}
