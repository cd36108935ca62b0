/*
 * Checks the camera across scenes: its start and resting positions, foreground parallax, the
 * end-of-level orbit and sound, snapping and quake decay, viewport bars for two screen sizes, and
 * scenery collision that waits for the camera trigger. FloorContacts is added to the player in the
 * last test and counts only stays against floor_C. XZ drops the height, so gaps and orbit radii
 * are measured on the ground plane.
 */
using UnityEngine;
using Xunit;

// Counts the player's contacts with the floor it stands on.
public class FloorContacts : MonoBehaviour
{
    public int n;
    /// <summary>
    /// OnCollisionStay runs each step while the colliders touch, so n counts steps in contact, not
    /// separate landings.
    /// </summary>
    void OnCollisionStay(Collision c) { if (c.gameObject.name == "floor_C") n++; }
}

public class CameraTests
{
    static Vector2 XZ(Vector3 v) { return new Vector2(v.x, v.z); }

    [Fact]
    public void TheCameraFollowsTheBeamAndOrbitsTheLastWaypointAtTheEnd()
    {
        Scenes.Start(2);
        Host.Step(1);
        Transform cam = Camera.main.transform;
        Assert.Equal(new Vector3(0, Scenes.CameraHeight, -68), cam.position);
        Assert.False(cam.GetComponent<Collider>().enabled);
        Assert.NotNull(GameObject.Find("floor_C").GetComponent<collider_outOfScreen_script>());
        Play.Input(130);
        Assert.True(cam.GetComponent<Collider>().enabled);
        Assert.False(GameObject.Find("lightBeam").transform.GetChild(4).GetComponent<MeshRenderer>().enabled);

        // The foreground stands still while the camera does, then moves against it.
        Transform rocks = GameObject.Find("Rocks_front").transform, grass = GameObject.Find("Grass_front").transform;
        Assert.Equal(new Vector3(-20, 2, -30), rocks.position);
        Assert.Equal(new Vector3(20, 2, -30), grass.position);
        Vector3 c0 = cam.position, r0 = rocks.position, g0 = grass.position;
        GameObject.Find("lightBeam").SendMessage("upIndex");
        Play.Input(60);
        float moved = cam.position.x - c0.x;
        Assert.True(moved < -5);
        // Dividing by moved, which is below -5, makes each sign show direction relative to the
        // camera: the rocks move with it and the grass against it.
        Assert.True((rocks.position.x - r0.x) / moved > 0);
        Assert.True((grass.position.x - g0.x) / moved < 0);
        Play.Input(200);
        Assert.Equal(new Vector3(-15, Scenes.CameraHeight, -48), cam.position);

        Transform path = GameObject.Find("Path").transform;
        Vector2 pivot = XZ(path.GetChild(path.childCount - 1).position);
        float radius = Vector2.Distance(XZ(cam.position), pivot);
        GameObject.Find("lightBeam").SendMessage("endLevel");
        Play.Input(60);
        Assert.NotEqual(0, cam.eulerAngles.y);
        // After endLevel the camera turns but keeps its distance to the last Path waypoint, to two
        // decimals.
        Assert.Equal(radius, Vector2.Distance(XZ(cam.position), pivot), 2);
        AudioSource end = cam.GetChild(0).GetComponent<AudioSource>();
        Assert.True(end.isPlaying && end.clip.name == "endLevel");
        Assert.True(cam.GetComponent<AudioSource>().volume < 1);
        Time.timeScale = 0;
        // Even with timeScale at 0, turnSound sets the volume straight to 0.3.
        cam.SendMessage("turnSound", 0.3f);
        Assert.Equal(0.3f, cam.GetComponent<AudioSource>().volume);

        Scenes.Start(1);
        Host.Step(1);
        Assert.Equal("Player", Camera.main.GetComponent<cameraFollow_script>().target.name);
        Assert.Null(Camera.main.GetComponent<Collider>());
    }

    [Fact]
    public void TheCameraSnapsWithin005AndTheQuakeDecays()
    {
        Play.Level(3, 220);
        Transform cam = Camera.main.transform;
        Vector3 target = new Vector3(-15, Scenes.CameraHeight, -48);
        GameObject.Find("lightBeam").SendMessage("upIndex");
        for (int i = 0; i < 400; i++)
        {
            float gap = Vector2.Distance(XZ(cam.position), XZ(target));
            Play.Input(1);
            // The gap is measured before each step. So the step that lands exactly on target must
            // start within 0.05, and every earlier step must start at 0.05 or more.
            if (cam.position == target && cam.position.x == -15) { Assert.True(gap < 0.05f); break; }
            Assert.True(gap >= 0.05f);
        }
        Assert.Equal(target, cam.position);

        var follow = cam.GetComponent<cameraFollow_script>();
        cam.SendMessage("setQuake", 0.5f);
        Play.Input(1);
        // The quake loses 0.025 per step: 0.5 becomes 0.475, reaches 0.025 after 19 steps, and two
        // steps later rests at 0 rather than going negative.
        Assert.Equal(0.475f, Play.Field<float>(follow, "quake"), 4);
        Assert.InRange(cam.position.x, -15.475f, -14.525f);
        Assert.NotEqual(-15f, cam.position.x);
        Play.Input(18);
        Assert.Equal(0.025f, Play.Field<float>(follow, "quake"), 4);
        Play.Input(2);
        Assert.Equal(0f, Play.Field<float>(follow, "quake"));
    }

    [Theory]
    [InlineData(1024, 768, 0, 0.0833f, 1, 0.8333f)]
    [InlineData(1920, 1080, 0.05f, 0, 0.9f, 1)]
    public void LetterboxFor4By3AndPillarboxFor16By9(int w, int h, float x, float y, float width, float height)
    {
        Scenes.Start(3, w, h);
        Host.Step(1);
        // The target aspect is 1.6. For 1024/768 = 1.333 the height is 1.333 / 1.6 = 0.8333 and y
        // centres it at 0.0833. For 1920/1080 = 1.778 the width is 1.6 / 1.778 = 0.9 and x is
        // 0.05.
        Rect r = Camera.main.rect;
        Assert.Equal(x, r.x, 3);
        Assert.Equal(y, r.y, 3);
        Assert.Equal(width, r.width, 3);
        Assert.Equal(height, r.height, 3);
    }

    [Fact]
    public void SceneryIgnoresThePlayerUntilTheCameraTriggerMeetsIt()
    {
        GameObject p = Play.Level(3, 5);
        var contacts = p.AddComponent<FloorContacts>();
        p.transform.position = new Vector3(-12, 1.38f, 10);
        Play.Input(20);
        // For 20 steps after the player is placed at (-12, 1.38, 10), no floor_C contact is
        // counted; within 20 more steps, contact begins.
        Assert.Equal(0, contacts.n);
        Play.Input(20);
        Assert.True(contacts.n > 0);
    }
}
