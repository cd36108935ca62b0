/*
 * Checks player health through the hb bar, player_move_script and sceneData. It covers spike
 * damage, the bar's fill and fade, healing from the beam and a pickup, clamping, hit cooldowns,
 * death, the saved level index, and spikes spawned too close. Bar, BarAlpha, Emission and DeadMenu
 * read the bar, its alpha, the red channel of the player's emission, and the menu's second child.
 * Health changes come from setHealth calls or from walking into hazards.
 */
using UnityEngine;
using Xunit;

public class HealthTests
{
    static Transform Bar { get { return GameObject.Find("hb").transform; } }
    static float BarAlpha { get { return Bar.GetComponent<SpriteRenderer>().material.color.a; } }
    static float Emission { get { return GameObject.Find("hood").GetComponent<instantiate_in_anim_script>().playerMat[0].GetColor("_EmissionColor").r; } }
    static bool DeadMenu { get { return GameObject.Find("menu").transform.GetChild(1).gameObject.activeSelf; } }

    // Level_3: run into the spike at (-2,0,7): hurt, bar, flash; then death: light and music fade, dead menu 5 s on.
    [Fact]
    public void SpikeHurtsThenKills()
    {
        GameObject player = Play.Level(4, 220);
        GameObject hood = player.transform.GetChild(0).gameObject;
        Play.Input(12, 0, -1);
        Play.Input(10);
        Play.Input(40, 1, 0);
        Assert.Equal(90, sceneData.playerHealth);
        Assert.Equal("player_events", Play.State(hood));
        // The fill child's x scale is health over 100, so 90 gives 0.9, and the bar floats 4.5
        // above the player.
        Assert.Equal(0.9f, Bar.GetChild(0).localScale.x, 3);
        Assert.InRange(BarAlpha, 0.8f, 1f);
        Assert.Equal(player.transform.position.y + 4.5f, Bar.position.y, 3);
        Assert.True(Emission > 0.7f);

        float light = GameObject.Find("light").GetComponent<Light>().intensity;
        // Setting -90 from 90 reaches 0 within one step and starts the dying state.
        Bar.SendMessage("setHealth", -90);
        Play.Input(1);
        Assert.Equal(0, sceneData.playerHealth);
        Assert.Equal("player_dying", Play.State(hood));
        // Dying lasts under 330 steps, and the dead menu waits 40 steps more.
        Play.Input(330);
        Assert.Equal("player_dead", Play.State(hood));
        Assert.False(DeadMenu);
        Assert.Equal(0f, BarAlpha);
        Assert.True(GameObject.Find("light").GetComponent<Light>().intensity < light);
        Assert.True(GameObject.Find("Main Camera").GetComponent<AudioSource>().volume < 0.5f);
        Play.Input(40);
        Assert.True(DeadMenu);
    }

    // Level_3: heal in the life beam at (-20,0,0), leave it northwards through the life pickup at (-20,1,16).
    [Fact]
    public void LifeBeamHealsAndPickupGivesTen()
    {
        Play.Level(4, 220);
        Bar.SendMessage("setHealth", -50);
        Play.Input(24, -1, 0);
        Play.Input(20);
        Play.Input(20, 0, -1);
        Play.Input(100);
        int healed = sceneData.playerHealth;
        Renderer layer = GameObject.Find("layer_8").GetComponent<Renderer>();
        float tint = layer.material.GetColor("_TintColor").a;
        // After -50 and about 100 steps in the beam, health lands between 58 and 66.
        Assert.InRange(healed, 58, 66);
        Assert.Equal(1f, BarAlpha);
        Assert.True(tint > 0.1f);

        GameObject life = GameObject.Find("life");
        // Steps north one at a time, for at most 40 steps, until health changes, so the pickup's
        // gain of exactly 10 can be measured.
        for (int i = 0; i < 40 && sceneData.playerHealth == healed; i++) Play.Input(1, 0, 1);
        Assert.Equal(healed + 10, sceneData.playerHealth);
        Assert.Equal(10f, Emission);
        Assert.True(life.GetComponent<AudioSource>().isPlaying);
        // The collected pickup loses its renderer and collider, and its parent loses its renderer
        // too.
        Assert.Null(life.GetComponent<MeshRenderer>());
        Assert.Null(life.GetComponent<BoxCollider>());
        Assert.Null(life.transform.parent.GetComponent<MeshRenderer>());
        Assert.True(layer.material.GetColor("_TintColor").a < tint);
        Assert.True(BarAlpha < 1f);
    }

    [Fact]
    public void HealthClampsTo0And100()
    {
        Play.Level(4, 2);
        Bar.SendMessage("setHealth", 30);
        // +30 clamps at 100, and -150 clamps at 0.
        Assert.Equal(100, sceneData.playerHealth);
        Bar.SendMessage("setHealth", -150);
        Assert.Equal(0, sceneData.playerHealth);
        Assert.Equal(0f, Bar.GetChild(0).localScale.x);
    }

    // A hit within 10 frames is dropped whole; within 20, or while the hurt animation plays, it only cuts the knockback to a quarter.
    [Fact]
    public void SecondHitWithinTenFramesIsIgnored()
    {
        player_move_script move = Play.Level(4, 220).GetComponent<player_move_script>();
        move.setHealth(-10, -20);
        Assert.Equal(90, sceneData.playerHealth);
        Play.Input(5);
        float speed = move.damageSpeed;
        move.setHealth(-10, -40);
        Assert.Equal(speed, move.damageSpeed);
        Play.Input(7);
        move.setHealth(-10, -40);
        // Twelve steps after the first hit, a second hit cuts the knockback to a quarter: -40
        // becomes -10, and no health is lost.
        Assert.Equal(-10f, move.damageSpeed);
        Assert.Equal(90, sceneData.playerHealth);
        // Past 20 frames the hurt animation (0.5 s) still guards; once it ends a hit counts.
        Play.Input(10);
        Assert.Equal("player_events", Play.State(move.gameObject));
        move.setHealth(-10, -40);
        Assert.Equal(90, sceneData.playerHealth);
        Play.Input(20);
        move.setHealth(-10, -40);
        // By step 42 the hurt animation has ended, and the hit takes health from 90 to 80.
        Assert.Equal(80, sceneData.playerHealth);
    }

    [Theory]
    [InlineData(4, "lightBeam", 2)]
    [InlineData(6, "lightBeamCube", 0)]
    public void DeathResetsSavedIndexOnlyOnBuild6(int build, string beam, int saved)
    {
        Play.Level(build, 220);
        PlayerPrefs.SetInt("level_index_" + build, 2);
        Light light = GameObject.Find(beam).transform.GetChild(0).GetComponent<Light>();
        float before = light.intensity;
        Bar.SendMessage("setHealth", -100);
        Play.Input(30);
        Assert.True(sceneData.playerDead);
        // Only build 6 resets the saved index to 0 on death; build 4 keeps it at 2.
        Assert.Equal(saved, PlayerPrefs.GetInt("level_index_" + build));
        Assert.True(light.intensity < before);
        // The fade-in ends there, so the light goes on down to dark.
        Play.Input(900);
        Assert.True(light.intensity < before / 10);
    }

    [Fact]
    public void SpikeBornNearPlayerUnderSpikesIsDestroyed()
    {
        Vector3 p = Play.Level(4, 2).transform.position;
        Transform spikes = GameObject.Find("Spikes").transform;
        Transform other = new GameObject("Boss_spikes").transform;
        GameObject near = Object.Instantiate(Scenes.Spike(), new Vector3(p.x + 3, 0, p.z), Quaternion.identity);
        GameObject far = Object.Instantiate(Scenes.Spike(), new Vector3(p.x + 10, 0, p.z), Quaternion.identity);
        GameObject elsewhere = Object.Instantiate(Scenes.Spike(), new Vector3(p.x + 3, 0, p.z), Quaternion.identity);
        near.transform.parent = spikes;
        far.transform.parent = spikes;
        elsewhere.transform.parent = other;
        Play.Input(2);
        // A spike under Spikes 3 units from the player is destroyed. One 10 units away, or one
        // under another parent, keeps its first child active.
        Assert.True(near == null);
        Assert.True(far.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(elsewhere.transform.GetChild(0).gameObject.activeSelf);
    }
}
