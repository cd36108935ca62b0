/*
 * Checks grabbing with yButton. A tagged box with a box collider is parented to the player and
 * pushed with it, while the preview object fakeGrab tracks a spot 48 units off on x. Releasing
 * unparents the box and hides the preview. Off screen with no floor under it, the box jumps to the
 * preview and the grab ends.
 */
using UnityEngine;
using Xunit;

public class GrabTests
{
    static bool Grabbing(GameObject player) { return player.transform.GetChild(0).GetComponent<Animator>().GetBool("isGrabbing"); }

    /// <summary>
    /// fakeGrab is a field of player_move_script, read by its name through Play.Field.
    /// </summary>
    static GameObject FakeGrab(GameObject player) { return Play.Field<GameObject>(player.GetComponent<player_move_script>(), "fakeGrab"); }

    [Fact]
    public void YButtonGrabsPushesAndDropsTheBox()
    {
        GameObject player = Play.Level(2, 225);
        GameObject box = GameObject.Find("pushCube");
        Play.Input(23, 0, 1);
        Play.Input(30);
        Play.Input(20, 1, 0);
        Play.Input(30);
        Play.Input(2, 0, 0, "yButton");
        Assert.True(Grabbing(player));
        Assert.Equal("player_grab", Play.State(player));
        Assert.Same(player.transform, box.transform.parent);
        GameObject fake = FakeGrab(player);
        Assert.True(fake.activeSelf);
        Assert.True(Vector3.Distance(box.transform.position - new Vector3(48, 0, 0), fake.transform.position) < 0.01f);

        float px = player.transform.position.x, bx = box.transform.position.x;
        Play.Input(30, 1, 0, "yButton");
        Assert.True(box.transform.position.x > bx + 2);
        // While held, the box moves by exactly the player's x movement, which is more than 2 over
        // 30 steps.
        Assert.Equal(player.transform.position.x - px, box.transform.position.x - bx, 3);

        Play.Input(2);
        Assert.False(Grabbing(player));
        Assert.NotEqual("player_grab", Play.State(player));
        Assert.Null(box.transform.parent);
        Assert.False(fake.activeSelf);
    }

    [Theory]
    [InlineData("pushable", false, true)]
    [InlineData("cameraTargettable", false, true)]
    [InlineData("Untagged", false, false)]
    [InlineData("pushable", true, false)]
    public void OnlyATaggedBoxColliderIsGrabbed(string tag, bool sphere, bool grabbed)
    {
        GameObject player = Play.Level(2, 220);
        var g = new GameObject("crate") { layer = 23, tag = tag };
        g.transform.position = new Vector3(-12, 1, 12);
        g.transform.localScale = new Vector3(2, 2, 2);
        // Only a pushable or cameraTargettable object with a BoxCollider is grabbed; an untagged
        // box or a sphere collider is not, and no case may log an exception.
        if (sphere) g.AddComponent<SphereCollider>(); else g.AddComponent<BoxCollider>();
        g.AddComponent<MeshRenderer>();
        g.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        Play.Input(2, 0, 0, "yButton");
        Assert.Equal(grabbed, Grabbing(player));
        Assert.Equal(grabbed, g.transform.parent == player.transform);
        Assert.False(Play.Logged("Exception"), string.Join("\n", Host.Logs));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void OffScreenTheBoxMovesToItsPreviewUnlessFloorIsUnderIt(bool floor)
    {
        GameObject player = Play.Level(2, 220);
        GameObject box = GameObject.Find("pushCube");
        if (floor) Scenes.Floor("ledge", -16, -8, 28, 34);
        box.transform.position = new Vector3(-12, 1, -30);
        player.transform.position = new Vector3(-12, 1.38f, -27.5f);
        Play.Input(1, 0, -1);
        Play.Input(1, 0, 0, "yButton");
        Assert.True(Grabbing(player));
        Renderer r = box.GetComponent<Renderer>();
        // Pulls towards -z one step at a time, for at most 60 steps, until the box leaves view or
        // is no longer a child of the player.
        for (int i = 0; i < 60 && r.isVisible && box.transform.parent == player.transform; i++) Play.Input(1, 0, -1, "yButton");
        Vector3 preview = FakeGrab(player).transform.position;
        Play.Input(2, 0, -1, "yButton");
        // Without floor, the box lands on the preview and the grab ends; with the ledge under it,
        // the grab holds.
        Assert.Equal(!floor, Vector3.Distance(preview, box.transform.position) < 0.01f);
        Assert.Equal(floor, Grabbing(player));
        Assert.Equal(floor, box.transform.parent == player.transform);
    }
}
