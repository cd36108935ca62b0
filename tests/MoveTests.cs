using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MoveTests
{
    // Holds the stick (and buttons) frame by frame until done() or the frame budget runs out.
    static void Hold(float h, float v, int frames, Func<bool> done, params string[] buttons)
    {
        for (int i = 0; i < frames && !done(); i++) Play.Input(1, h, v, buttons);
    }

    [Fact]
    public void SpawnFallLandsThenRunDashWrapAndFallOut()
    {
        Scenes.Start(2);
        Host.Step(2);
        GameObject player = GameObject.Find("Player");
        Assert.Equal(7.5f, player.transform.position.y, 2);
        Assert.True(sceneData.playerIsFalling);
        Host.Step(198);
        Animator anim = player.transform.GetChild(0).GetComponent<Animator>();
        AudioSource model = anim.GetComponent<AudioSource>();
        Rigidbody rb = player.GetComponent<Rigidbody>();
        AudioSource audio = player.GetComponent<AudioSource>();
        Assert.Equal(1.38f, player.transform.position.y, 2);
        Assert.False(sceneData.playerIsFalling);
        Assert.Equal("player_events", Play.State(player));
        Assert.Equal(2f, anim.GetFloat("eventIndex"));
        Assert.NotNull(GameObject.Find("impact(Clone)"));

        // Right across floor C, off its edge over the chasm, onto floor E, out of the right edge.
        var seen = new List<string>();
        float topSpeed = 0;
        string step = null;
        Vector3 from = Vector3.zero;
        Hold(1, 0, 300, () =>
        {
            if (player.transform.position.x < from.x - 30) return true;
            from = player.transform.position;
            string s = Play.State(player) + anim.GetInteger("state");
            if (seen.Count == 0 || seen[seen.Count - 1] != s) seen.Add(s);
            if (s == "player_running2") { topSpeed = rb.velocity.x; step = model.clip.name; Assert.Equal(90f, player.transform.eulerAngles.y, 1); }
            return false;
        });
        Assert.True(seen.IndexOf("player_walking1") < seen.IndexOf("player_running2"));
        Assert.Equal(23f, topSpeed, 1);
        Assert.NotNull(GameObject.Find("runSmoke(Clone)"));
        Assert.Contains(step, new[] { "clip2", "clip3", "clip4" });
        int dash = seen.IndexOf("player_actions2"), fall = seen.FindIndex(s => s.StartsWith("player_falling")), land = seen.FindLastIndex(s => s.StartsWith("player_events"));
        Assert.True(dash > 0 && fall > dash && land > fall);
        Assert.InRange(from.x, 23.5f, 24.5f);
        Assert.Equal(-48, player.transform.position.x - from.x, 0);
        Assert.Contains(audio.clip, player.GetComponent<player_move_script>().outOfScreenSounds);
        Assert.True(audio.isPlaying);
        Play.Input(3, 1, 0);
        // The crossing's event (index 0) eases the dash speed down from its cap of 30.
        Assert.True(Play.Field<float>(player.GetComponent<player_move_script>(), "dashingSpeed") < 30);
        Assert.True(GameObject.Find("Particle_System_Screen_Transition").GetComponent<ParticleSystem>().emission.enabled);
        Transform ghosts = GameObject.Find("ghostMaster").transform;
        Vector3[] around = { new Vector3(0, 0, 60), new Vector3(48, 0, 0), new Vector3(0, 0, -60), new Vector3(-48, 0, 0) };
        for (int i = 0; i < 4; i++)
            Assert.True(Vector3.Distance(player.transform.position + around[i], ghosts.GetChild(i).position) < 1);

        // Back out of the left edge onto floor E, then slowly off its edge: the fall leaves the
        // bottom twice and the second time respawns on E with 10 damage.
        Hold(-1, 0, 100, () => player.transform.position.x > 20);
        int exits = 0;
        float z = player.transform.position.z;
        Hold(-1, 0, 300, () =>
        {
            if (player.transform.position.z > z + 30) exits++;
            z = player.transform.position.z;
            return sceneData.playerHealth < 100;
        }, "rightButton");
        Assert.Equal(2, exits);
        Assert.Equal(90, sceneData.playerHealth);
        Assert.InRange(player.transform.position.x, 18, 24);
        Assert.Equal(1.38f, player.transform.position.y, 2);
    }

    // Runs at a screen edge from a spot on the floor and returns the jump of the frame it wraps.
    static Vector3 RunToEdge(GameObject player, float x, float z, float h, float v)
    {
        player.transform.position = new Vector3(x, 1.38f, z);
        Vector3 from = player.transform.position, jump = Vector3.zero;
        Hold(h, v, 120, () =>
        {
            jump = player.transform.position - from;
            from = player.transform.position;
            return jump.magnitude > 30;
        });
        return jump;
    }

    [Theory]
    [InlineData(22, 10, 1, 0, -48, 0)]
    [InlineData(-22, 10, -1, 0, 48, 0)]
    [InlineData(-12, 24, 0, 1, 0, -60)]
    [InlineData(-12, -28, 0, -1, 0, 60)]
    public void LeavingAnEdgeWrapsToTheOppositeEdge(float x, float z, float h, float v, float dx, float dz)
    {
        GameObject player = Play.Level(2);
        Vector3 jump = RunToEdge(player, x, z, h, v);
        Assert.True(Vector3.Distance(new Vector3(dx, 0, dz), jump) < 1.5f, jump.ToString());
    }

    [Fact]
    public void AWallAtTheDestinationClampsDirAtTheEdge()
    {
        GameObject player = Play.Level(2);
        Scenes.Floor("wall", -25, -22, 8, 12, 14, 3);
        Vector3 jump = RunToEdge(player, 22, 10, 1, 0);
        Assert.True(jump.magnitude < 30);
        Assert.InRange(player.transform.position.x, 23, 24);
        Assert.Equal(0f, player.GetComponent<Rigidbody>().velocity.x);
    }

    [Fact]
    public void TheSpawnFallIsNotClampedForItsFirst55Frames()
    {
        // Spawned at the bottom edge facing down, with the screen above blocked at the destination.
        Scenes.Start(2);
        Scenes.Floor("wall", -14, -10, 16, 19, 14, 10);
        GameObject player = GameObject.Find("Player");
        player.transform.position = new Vector3(-12, 1.38f, -42.5f);
        var move = player.GetComponent<player_move_script>();
        Host.Step(55);
        Assert.True(Play.Field<Vector2>(move, "dir").y < 0);
        Host.Step(5);
        Assert.Equal(0f, Play.Field<Vector2>(move, "dir").y);
    }

    [Fact]
    public void AForwardFallBehindAFloorMidScreenRespawnsOnAFloor()
    {
        // Level_6 restored at waypoint 7: with the camera there, floor_C's far edge (z 28) is mid-screen.
        Scenes.Start(7);
        Program.Play("pref level_index_7 7");
        Program.Play("scene 7");
        Host.Step(200);
        GameObject player = GameObject.Find("Player");
        Play.Input(60, -0.316f, 0.949f);
        Hold(0, 1, 200, () => player.transform.position.z > 22);
        Play.Input(30);

        // A hit from behind throws the player forward over the edge: the fall that began with
        // damage leaves the screen's bottom and respawns on floor_B with 10 damage.
        player.GetComponent<player_move_script>().setHealth(-20, 20, player.transform.position - new Vector3(0, 0, 2));
        float deepest = 0;
        Hold(0, 0, 300, () =>
        {
            deepest = Mathf.Min(deepest, player.transform.position.y);
            return player.transform.position.z < 0;
        });
        Assert.True(deepest < -20);
        Assert.Equal(70, sceneData.playerHealth);
        Assert.Equal(1.38f, player.transform.position.y, 2);
        Assert.InRange(player.transform.position.z, -32, -14);
    }
}
