/*
 * Exercises the bow in the scene that Play.Level(3, 220) loads. It covers drawing, firing, the
 * arrow's stop on a camera-targettable pedestal, a miss beside it, an early release with the speed
 * cap, and arrows meeting destroyables and the player. Each test feeds input through Play.Input
 * and reads animator states, fields and objects found by name. The first test runs in stages: the
 * arrow found after firing is the same one later checked for freezing and removal.
 */
using UnityEngine;
using Xunit;

public class BowTests
{
    [Fact]
    public void DrawnBowFiresAnArrowThatRetargetsCameraAndBeam()
    {
        GameObject player = Play.Level(3, 220);
        var move = player.GetComponent<player_move_script>();
        Play.Input(60, 0.83f, 0.55f, "bButton");
        Assert.Equal("player_bowBended", Play.State(player));
        Assert.Equal(59f, move.arrowSpeed);
        GameObject bow = GameObject.Find("bow");
        // The string's middle point must sit on the bow's first child, so the drawn string follows
        // that child.
        Assert.Equal(bow.transform.GetChild(0).localPosition, bow.GetComponent<LineRenderer>().GetPosition(1));

        Play.Input(6);
        Assert.Equal("player_firingBow", Play.State(player));
        GameObject arrow = GameObject.Find("arrow");
        Rigidbody rb = arrow.GetComponent<Rigidbody>();
        // Dividing by 200 / mass * fixedDeltaTime recovers the draw speed. With mass 1 and a 0.02
        // s step the divisor is 4, so a velocity of 240 reads as 60.
        Assert.InRange(rb.velocity.magnitude / (200 / rb.mass * Time.fixedDeltaTime), 59, 64);
        Assert.True(Vector3.Dot(rb.velocity.normalized, player.transform.forward) > 0.99f);
        Assert.NotEmpty(Object.FindObjectsOfType<particleArrow_script>());

        Play.Input(10);
        Transform target = GameObject.Find("Socle CameraTargettable (1)").transform;
        Assert.Same(target, Camera.main.GetComponent<cameraFollow_script>().target);
        Vector3 beam = GameObject.Find("lightBeam").transform.position;
        Assert.Equal(new Vector2(-6, 14), new Vector2(beam.x, beam.z));
        // Stuck in the pedestal, the arrow is frozen and loses its collider, and 130 steps later
        // it is gone.
        Assert.True(rb.isKinematic);
        Assert.True(arrow.GetComponent<Collider>() == null);
        Play.Input(130);
        Assert.True(arrow == null);
    }

    [Fact]
    public void AnArrowPassingBesideAPedestalFliesOn()
    {
        GameObject player = Play.Level(3, 220);
        player.transform.position = new Vector3(-12, 1.38f, 16);
        Play.Input(3, 1, 0);
        Play.Input(30);
        Play.Input(40, 0, 0, "bButton");
        Play.Input(20);
        Rigidbody arrow = GameObject.Find("arrow").GetComponent<Rigidbody>();
        Assert.True(arrow.transform.position.x > -4);
        Assert.False(arrow.isKinematic);
        Assert.NotSame(GameObject.Find("Socle CameraTargettable (1)").transform, Camera.main.GetComponent<cameraFollow_script>().target);
    }

    [Fact]
    public void ReleasedEarlyTheBowIsPutAwayAndDrawingClampsAtEighty()
    {
        GameObject player = Play.Level(3, 220);
        Play.Input(10, 0, 0, "bButton");
        Play.Input(1);
        Assert.Equal("player_idle", Play.State(player));
        Play.Input(30);
        Assert.Null(GameObject.Find("arrow"));
        Play.Input(100, 0, 0, "bButton");
        // Held for 100 steps the speed would pass 80, so it stops at that cap.
        Assert.Equal(80f, player.GetComponent<player_move_script>().arrowSpeed);
    }

    [Fact]
    public void ArrowFliesThroughDestroyablesAndHurtsThePlayer()
    {
        GameObject player = Play.Level(3, 220);
        var pot = new GameObject("pot") { tag = "destroyable" };
        pot.transform.position = new Vector3(-12, 1.5f, 16);
        pot.AddComponent<BoxCollider>();
        Play.Input(40, 0, 0, "bButton");
        Play.Input(20);
        Rigidbody arrow = GameObject.Find("arrow").GetComponent<Rigidbody>();
        Assert.True(arrow.transform.position.z > 17);
        Assert.False(arrow.isKinematic);
        Play.Input(40);

        // The sixth prefab in the spawn list carries arrow_script. Placed 6 units off along x and
        // given speed 40, it hits the player, and health reads 90.
        GameObject prefab = player.transform.GetChild(0).GetComponent<instantiate_in_anim_script>().go[5];
        GameObject shot = Object.Instantiate(prefab, player.transform.position + new Vector3(6, 0.3f, 0), Quaternion.Euler(0, 90, 0));
        shot.GetComponent<arrow_script>().speed = 40;
        Play.Input(15);
        Assert.Equal(90, sceneData.playerHealth);
        Assert.True(shot.GetComponent<Rigidbody>().isKinematic);
    }
}
