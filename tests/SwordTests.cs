/*
 * Exercises the sword through player input in builds 2, 3 and 4: the pickup, hits on pedestals, a
 * switch and a spike, the combo timing, and a pedestal lit from a saved beam position. Light is
 * read from the emission colour, and progress from positions, animator values and the private
 * timerAttack field.
 */
using UnityEngine;
using Xunit;

public class SwordTests
{
    /// <summary>
    /// The red channel of the emission colour on the pedestal's first child: 1 when lit, 0 when
    /// dark.
    /// </summary>
    static float Lit(string socle) { return GameObject.Find(socle).transform.GetChild(0).GetComponent<Renderer>().material.GetColor("_EmissionColor").r; }

    static Animator Anim(GameObject player) { return player.transform.GetChild(0).GetComponent<Animator>(); }

    [Fact]
    public void PickupArmsThePlayerAndASwordHitLightsAndTargetsThePedestal()
    {
        // The pedestal starts sunk at -5.95; walking up-left for 40 frames picks up the sword and
        // starts it rising, and it reaches 0 within 200 more frames.
        GameObject player = Play.Level(2, 220);
        GameObject socle = GameObject.Find("Socle CameraTargettable");
        Assert.Equal(-5.95f, socle.transform.position.y, 2);
        Play.Input(40, -0.6f, 0.8f);
        Assert.True(player.GetComponent<player_move_script>().hasSword);
        Assert.NotNull(GameObject.Find("swordHolder"));
        Assert.Null(GameObject.Find("sword_obtainable"));
        Assert.Equal("player_events", Play.State(player));
        Assert.True(socle.transform.position.y > -5.95f);
        Play.Input(200);
        Assert.Equal(0f, socle.transform.position.y);

        // The swing enters the attack state on its own frame and reaches event index 4 two frames
        // later; 60 frames on, the pedestal is lit, the camera targets it and the beam stands at
        // (-21, 24).
        Play.Input(1, -1, 0, "xButton");
        Assert.Equal("player_attacking", Play.State(player));
        Play.Input(2);
        Assert.Equal(4f, Anim(player).GetFloat("eventIndex"));
        Play.Input(60);
        Assert.Equal(1f, Lit("Socle CameraTargettable"));
        Assert.Same(socle.transform, Camera.main.GetComponent<cameraFollow_script>().target);
        Vector3 beam = GameObject.Find("lightBeam").transform.position;
        Assert.Equal(new Vector2(-21, 24), new Vector2(beam.x, beam.z));
    }

    [Fact]
    public void ASwingAtNothingGivesNoHit()
    {
        GameObject player = Play.Level(3, 220);
        Play.Input(1, 1, 0, "xButton");
        Play.Input(30);
        // With nothing in reach, the sword's AudioSource is not playing and the pop-up's first
        // child stays hidden.
        Assert.False(GameObject.Find("sword").GetComponent<AudioSource>().isPlaying);
        Assert.False(GameObject.Find("PopUp").transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void ASwordHitOnTheSwitchRaisesItsPedestal()
    {
        GameObject player = Play.Level(3, 220);
        Transform socle = GameObject.Find("Socle CameraTargettable (2)").transform;
        Assert.Equal(-5.95f, socle.position.y, 2);
        // Twelve frames left bring the player in reach of switch (2); 250 frames after the swing
        // its pedestal is up at 0.
        Play.Input(12, -1);
        Play.Input(30);
        Play.Input(1, -1, 0, "xButton");
        Play.Input(250);
        Assert.Equal(0f, socle.position.y);
    }

    [Fact]
    public void ASwordHitKnocksASpikeBackAndItFades()
    {
        GameObject player = Play.Level(4, 220);
        Transform spike = GameObject.Find("Spikes").transform.GetChild(2);
        Transform blade = spike.GetChild(0);
        Play.Input(19, 1, -0.3f);
        Play.Input(30);
        Play.Input(1, 1, 0, "xButton");
        Play.Input(30);
        // After the hit the blade is detached and the spike's collider is off. The blade has moved
        // past x 4 with a 271 degree tilt on x, its tint is fading, and the player's health stays
        // at 100.
        Assert.Null(blade.parent);
        Assert.False(spike.GetComponent<Collider>().enabled);
        Assert.True(blade.position.x > 4);
        Assert.Equal(271f, blade.eulerAngles.x, 0);
        Assert.True(blade.GetComponent<Renderer>().material.GetColor("_TintColor").a < 1);
        Assert.Equal(100, sceneData.playerHealth);
    }

    [Fact]
    public void ComboPlaysIndexOneBetweenPointTwoAndPointSevenSeconds()
    {
        GameObject player = Play.Level(3, 220);
        var move = player.GetComponent<player_move_script>();
        Animator anim = Anim(player);
        // Read live each call; an unchanged value means the press was ignored.
        System.Func<float> timer = () => Play.Field<float>(move, "timerAttack");
        Play.Input(1, 1, 0, "xButton");
        float first = timer();
        // A press 6 frames after the first is ignored; one 19 frames after the first starts combo
        // index 1 and a new timer.
        Play.Input(5);
        Play.Input(1, 0, 0, "xButton");
        Assert.Equal(first, timer());
        Play.Input(12);
        Play.Input(1, 0, 0, "xButton");
        Assert.Equal(1f, anim.GetFloat("attackIndex"));
        float second = timer();
        // A press 21 frames later is ignored too; after 31 more the combo starts over at index 0
        // and the timer has moved on by more than 0.7.
        Play.Input(20);
        Play.Input(1, 0, 0, "xButton");
        Assert.Equal(second, timer());
        Play.Input(30);
        Play.Input(1, 0, 0, "xButton");
        Assert.Equal(0f, anim.GetFloat("attackIndex"));
        Assert.True(timer() > second + 0.7f);
    }

    [Fact]
    public void APedestalAtTheSavedBeamPositionStartsLitAndFadesWhenTheBeamLeaves()
    {
        Scenes.Start(3);
        // Prefs go in between building the scene and loading it, so the load reads them; the beam
        // saved at (-6, 19.28, 14) lights pedestal (1) but not (2).
        PlayerPrefs.SetFloat("level_3_PosX", -6);
        PlayerPrefs.SetFloat("level_3_PosY", 19.28f);
        PlayerPrefs.SetFloat("level_3_PosZ", 14);
        Host.LoadScene(3);
        Host.Step(60);
        Assert.Equal(1f, Lit("Socle CameraTargettable (1)"));
        Assert.Equal(0f, Lit("Socle CameraTargettable (2)"));
        // Sending the beam to pedestal (2) lets pedestal (1) go dark within 60 frames.
        GameObject.Find("lightBeam").GetComponent<moveLight_script>().goToTransform(GameObject.Find("Socle CameraTargettable (2)").transform);
        Host.Step(60);
        Assert.Equal(0f, Lit("Socle CameraTargettable (1)"));
    }
}
