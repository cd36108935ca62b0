/*
 * Plays the boss fight frame by frame through Host.Step and checks the boss's animator states,
 * fight steps, projectiles, music and scene changes against the scene's scripts. The boss, its
 * script and its projectile pool are looked up by object name on every access, so they always
 * refer to whatever the loaded scene holds. Until advances frames toward a condition and fails the
 * test if the frame budget runs out first. AwakeBoss and SwordHit set the fight up directly
 * (animator flag, path index, fight step, a hand-sent trigger), so most tests skip the walk up to
 * the boss.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BossTests
{
    static GameObject Boss { get { return GameObject.Find("boss"); } }
    static Boss_script Bs { get { return Boss.GetComponent<Boss_script>(); } }
    static Transform Pool { get { return GameObject.Find("Boss_Projectiles_Pool").transform; } }

    static void Until(Func<bool> done, int maxFrames)
    {
        // A condition that is already true costs no frame. The final assert makes the test fail at
        // the wait that ran out, not at some later check.
        for (int i = 0; i < maxFrames && !done(); i++) Host.Step();
        Assert.True(done());
    }

    static int Active(Transform parent)
    {
        int n = 0;
        // Only each child's own active flag counts, so a child set active under an inactive parent
        // is still counted.
        foreach (Transform t in parent) if (t.gameObject.activeSelf) n++;
        return n;
    }

    /// <summary>
    /// Heading around y, measured from +z toward +x, as in eulerAngles.y: a direction (1, 0, 0)
    /// gives 90.
    /// </summary>
    static float Yaw(Vector3 d) { return Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg; }
    /// <summary>
    /// Maps any finite angle into [-180, 180): 350 gives (350 + 540) % 360 − 180 = −10, so headings
    /// compare across the 0/360 seam.
    /// </summary>
    static float Wrap(float a) { return ((a % 360) + 540) % 360 - 180; }

    // The final level's boss as after its wake: idle at fight step 1, path index 8, the player landed.
    static GameObject AwakeBoss()
    {
        GameObject player = Play.Level(7);
        Boss.GetComponent<Animator>().SetBool("triggered", true);
        Host.Step(2);
        // These fields are written after the two wake frames, and one more frame runs so the
        // scripts act on them before the caller continues.
        sceneData.currentIndexPath = 8;
        Bs.fightStep = 1;
        Host.Step(1);
        return player;
    }

    // The player stands 4 in front (side 1) or behind (side -1); the boss sees it for a frame, then
    // the sword's trigger touches it.
    static void SwordHit(GameObject player, float side)
    {
        Transform b = Boss.transform;
        Vector3 at = b.position + b.forward * 4 * side;
        player.transform.position = new Vector3(at.x, 1.38f, at.z);
        Host.Step(1);
        foreach (Transform t in player.transform.GetChild(0))
            if (t.name == "sword") Boss.SendMessage("OnTriggerEnter", t.GetComponent<Collider>());
        Host.Step(1);
    }

    [Fact]
    public void FinalLevelBossWakesAtIndex8AndTakesASwordHitFromBehind()
    {
        Scenes.Start(7);
        PlayerPrefs.SetInt("level_index_7", 9); // a save past 6 resumes the beam at waypoint 7
        Host.LoadScene(7);
        GameObject player = GameObject.Find("Player");
        Host.Step(200);
        Assert.Equal("Boss_UnTriggered", Play.State(Boss));
        // Assuming Play.Input takes a frame count and then axis values, this walks the player for
        // a hundred frames before an idle frame and the path-index check.
        Play.Input(100, -0.3f, 1);
        Play.Input(1);
        Assert.Equal(8, sceneData.currentIndexPath);

        Until(() => Play.State(Boss) == "Boss_attack2", 500);
        Assert.True(sceneData.cinematicMod);
        Vector3 start = Boss.transform.position;
        float before = Vector3.Distance(player.transform.position, start);
        // Sixty frames after attack2 starts, the cinematic has ended, the player has been thrown
        // over 5 farther from the boss, and all 27 projectiles are active.
        Host.Step(60);
        Assert.Equal(1, Bs.fightStep);
        Assert.False(sceneData.cinematicMod);
        Assert.True(Vector3.Distance(player.transform.position, start) > before + 5);
        Assert.Equal(27, Active(Pool));

        // boss_sound_manager crossfades from the camera's music to the boss music 32 s in.
        AudioSource bossSound = GameObject.Find("Boss_sound").GetComponent<AudioSource>();
        Assert.True(bossSound.isPlaying && bossSound.volume == 0);
        Until(() => Time.time > 32.5f, 1500);
        Assert.Equal(1, bossSound.volume);
        Assert.Equal(0, Camera.main.GetComponent<AudioSource>().volume);

        // Behind it after a screen crossing (the flag the screen wrap sets), the boss searches
        // instead of turning; the player's own sword then hits its back.
        Until(() => Play.State(player) == "player_idle" && Play.State(Boss) == "Boss_idle", 300);
        Transform b = Boss.transform;
        // This puts the player 5 behind the boss along its forward direction, at the same standing
        // height used throughout.
        player.transform.position = new Vector3(b.position.x - b.forward.x * 5, 1.38f, b.position.z - b.forward.z * 5);
        sceneData.playerHasCrossedScreen = true;
        Host.Step(2);
        Assert.Equal("Boss_searching", Play.State(Boss));
        // Input along the boss's forward direction walks the player toward its back; xButton
        // swings, and twenty frames let the hit register.
        Play.Input(8, b.forward.x, b.forward.z);
        Play.Input(1, b.forward.x, b.forward.z, "xButton");
        Play.Input(20);
        Assert.Equal("Boss_damage", Play.State(Boss));
        Assert.Equal(2, Bs.fightStep);
    }

    [Fact]
    public void FrontHitsAreBlockedBackHitsAdvanceTheFightToDeath()
    {
        GameObject player = AwakeBoss();
        SwordHit(player, 1);
        Assert.Equal("Boss_protect", Play.State(Boss));
        Assert.Equal(1, Bs.fightStep);

        SwordHit(player, -1);
        Assert.Equal("Boss_damage", Play.State(Boss));
        Assert.Equal(2, Bs.fightStep);
        SwordHit(player, -1);
        // A second back hit while the damage animation plays leaves the step at 2. That is why the
        // loop below waits for Boss_damage to end before each hit.
        Assert.Equal(2, Bs.fightStep);

        for (int step = 3; step <= 4; step++)
        {
            Until(() => Play.State(Boss) != "Boss_damage", 120);
            SwordHit(player, -1);
            Assert.Equal(step, Bs.fightStep);
        }
        // Step 4: the ground smash, the boss vanishes and comes back to its start.
        Until(() => Boss.transform.position == Vector3.zero, 120);
        Until(() => Boss.transform.position == new Vector3(0, 2, 22), 90);

        // The beam index is recorded before the kill. It must hold through the 1250-frame dying
        // sequence and move on by exactly one only in the 20 frames after.
        int index = Play.Script<moveLight_script>("lightBeam").index;
        SwordHit(player, -1);
        Assert.Equal(5, Bs.fightStep);
        Assert.True(Boss.GetComponent<Animator>().GetBool("isDead"));
        Host.Step(120);
        Assert.Equal("Boss_dying", Play.State(Boss));
        Assert.Equal(0, GameObject.Find("Boss_sound").GetComponent<AudioSource>().volume);
        Assert.True(Play.Logged("fade started on frame"));
        Host.Step(1250);
        Assert.Equal(index, Play.Script<moveLight_script>("lightBeam").index);
        Host.Step(20);
        Assert.Equal(index + 1, Play.Script<moveLight_script>("lightBeam").index);
    }

    // Step 2: the player over 30 ahead along z; the boss charges at it and its lunge carries the
    // charge's last step.
    [Fact]
    public void AChargeAlongZCarriesItsSpeedIntoTheLunge()
    {
        GameObject player = AwakeBoss();
        // Putting the player 40 toward −z, past the 30 the boss charges at, and only then setting
        // step 2 starts the rush.
        player.transform.position = new Vector3(Boss.transform.position.x, 1.38f, Boss.transform.position.z - 40);
        Host.Step(2);
        Bs.fightStep = 2;
        Until(() => Play.State(Boss) == "Boss_rushing", 200);
        Until(() => Play.State(Boss) == "Boss_attack", 200);
        float z = Boss.transform.position.z;
        Host.Step(60);
        // The lunge must carry the boss more than 3 further toward −z within sixty frames.
        Assert.True(Boss.transform.position.z < z - 3);
    }

    [Theory]
    [InlineData(1, 1, 1)]
    [InlineData(1, 3, 3)]
    [InlineData(1, 27, 27)]
    [InlineData(3, 27, 3)]
    public void ThrowProjectilesSpreadsThatManyFromThePool(int step, int count, int thrown)
    {
        AwakeBoss();
        Bs.fightStep = step;
        Bs.throwProjectiles(count);
        Assert.Equal(thrown, Active(Pool));
        float toPlayer = Yaw(sceneData.playerPos - Boss.transform.position);
        for (int i = 0; i < thrown; i++)
        {
            // thrown is an int, so 360 / thrown uses integer division. For 27 that is 13, giving
            // 13·i, not 13.33·i. Three projectiles instead fan out at −13, 0 and 13 around the
            // heading to the player.
            float expected = thrown == 3 ? 13 * i - 13 : 360 / thrown * i;
            // The xUnit precision argument rounds both values to one decimal place, so the wrapped
            // angle error must be under about 0.05 degrees.
            Assert.Equal(0, Wrap(Pool.GetChild(i).eulerAngles.y - toPlayer - expected), 1);
        }
        Host.Step(5);
        Transform spikes = GameObject.Find("Boss_spikes").transform;
        // Spikes are expected only at fight step 3. The row (3, 27, 3) also shows that step 3
        // throws three projectiles however many are asked for.
        Assert.Equal(step == 3, spikes.childCount > 0);
    }

    [Fact]
    public void AProjectileSlidesAtDefaultSpeed8ThenStopsDropsSpikesAndGoesOff()
    {
        AwakeBoss();
        Transform p = Pool.GetChild(0);
        p.gameObject.SetActive(true);
        p.position = new Vector3(-20, 0.5f, -10);
        p.GetComponent<Boss_projectile_core_script>().initMove(Vector3.forward);
        // Right after initMove, z must already equal −10 + 8 × 33 / 60 = −5.6 to three decimal
        // places. The int product 264 is divided by the float 60.
        Assert.Equal(-10 + 8 * 33 / 60f, p.position.z, 3);
        Host.Step(40);
        Vector3 stopped = p.position;
        Assert.False(p.GetComponent<Collider>().enabled);
        Assert.True(GameObject.Find("Boss_spikes").transform.childCount > 0);
        Host.Step(10);
        // After stopping, the projectile must not move again, and 260 more frames turn it off.
        Assert.Equal(stopped, p.position);
        Host.Step(260);
        Assert.False(p.gameObject.activeSelf);
    }

    [Fact]
    public void Level7BossClosesTheDoorCursesTheDeadPlayerAndLoadsLevel1()
    {
        GameObject player = Play.Level(1);
        PlayerPrefs.SetInt("level_index_2", 3);
        Transform door = GameObject.Find("door_4").transform;
        Vector3 shut = new Vector3(-8, 0, -2);
        // The solved puzzle has opened the door; the player walks within 50 of the boss.
        Assert.True(shut + Vector3.right * 6 == door.GetChild(0).position);
        Assert.True(shut - Vector3.right * 10 == door.GetChild(1).position);
        player.transform.position = new Vector3(0, 1.38f, 64);
        Host.Step(60);
        Assert.Equal(shut, door.GetChild(0).position);
        Assert.False(GameObject.Find("Puzzle 4").GetComponent<Puzzle_solved_script>().enabled);
        Until(() => Bs.fightStep == 1, 600);
        // The wake's blast plays the player's hurt animation, which guards it until it ends, and
        // throws it back.
        Until(() => Play.State(player) == "player_idle" && player.GetComponent<Rigidbody>().velocity.magnitude < 0.5f, 120);

        player.GetComponent<player_move_script>().setHealth(-100, 0); // a deadly hit
        Host.Step(3);
        float cursed = Time.time;
        Assert.Equal("Boss_cursingPlayer", Play.State(Boss));
        Transform target = GameObject.Find("Cinematic_Target").transform;
        Assert.Same(target, Camera.main.GetComponent<cameraFollow_script>().target);
        // The cinematic target sits halfway between player and boss along z, compared after
        // rounding to one decimal place.
        Assert.Equal(Vector3.Lerp(player.transform.position, Boss.transform.position, 0.5f).z, target.position.z, 1);
        Host.Step(240);
        Assert.True(GameObject.Find("Cube_Cursing").GetComponent<Animator>().GetBool("Triggered"));
        Assert.False(player.activeSelf);
        Assert.Same(GameObject.Find("Boss_sound").GetComponent<boss_sound_manager_Level7>().clips[2], Camera.main.GetComponent<AudioSource>().clip);

        Until(() => SceneManager.GetActiveScene().buildIndex == 2, 1600);
        // Scene 2 must become active between 28.45 and 28.6 seconds after the curse began.
        Assert.InRange(Time.time - cursed, 28.45f, 28.6f);
        // The level_index_2 save, set to 3 at the start of this test, must be reset to 0 by the
        // time scene 2 loads.
        Assert.Equal(0, PlayerPrefs.GetInt("level_index_2"));
    }
}
