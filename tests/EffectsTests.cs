/*
 * Checks short-lived effects and scenery placement across levels. These are the player's
 * clip-event effects and screen-edge ghosts, landing smokes with their ripple and quake, the beam
 * impact and pedestal smoke, floor and clone placement, shining particles kept near the camera,
 * butterflies and rising fences. The tests trigger effects by SendMessage, step the host, and
 * assert on lifetimes, tints, textures and positions. All wraps FindObjectsOfType, and Tint reads
 * the alpha of a renderer's _TintColor.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsTests
{
    static T[] All<T>() where T : Object { return Object.FindObjectsOfType<T>(); }
    /// <summary>
    /// Renderer.material returns that renderer's own material instance, so the alpha read belongs
    /// to this object, not to the shared asset.
    /// </summary>
    static float Tint(Component c) { return c.GetComponent<Renderer>().material.GetColor("_TintColor").a; }

    // The model's clip events: dash ghost, run smoke, exclamation mark; and the screen-edge ghosts.
    [Fact]
    public void PlayerEffectsAppearFadeAndGo()
    {
        GameObject player = Play.Level(2);
        Transform master = GameObject.Find("ghostMaster").transform;
        // The four ghosts sit 60 units ahead of and behind the player on z and 48 to each side on
        // x, one copy per screen edge.
        Assert.Equal(player.transform.position + new Vector3(0, 0, 60), master.GetChild(0).position);
        Assert.Equal(player.transform.position + new Vector3(48, 0, 0), master.GetChild(1).position);
        Assert.Equal(player.transform.position + new Vector3(0, 0, -60), master.GetChild(2).position);
        Assert.Equal(player.transform.position + new Vector3(-48, 0, 0), master.GetChild(3).position);
        Assert.Equal(new Vector3(0, -0.7f, 0), master.GetChild(2).GetComponent<ghost_script>().bones[8].localPosition);

        GameObject model = player.transform.GetChild(0).gameObject;
        model.SendMessage("InstantiateGhost", 0.5f);
        model.SendMessage("InstantiateRunSmoke");
        model.SendMessage("InstantiateExclamationMark");
        Host.Step(1);
        dashGhost_script ghost = All<dashGhost_script>().Single();
        Assert.Equal("ghost0", ghost.GetComponent<Renderer>().material.GetTexture("_MainTex").name);
        // The 0.5 passed to InstantiateGhost comes back as the ghost's starting tint alpha.
        Assert.Equal(0.5f, Tint(ghost));
        runSmoke_script smoke = All<runSmoke_script>()[0];
        Assert.Equal(5, GameObject.Find("smokes").transform.childCount);
        float size = smoke.transform.localScale.x;
        exclamationMark_script mark = All<exclamationMark_script>().Single();
        Assert.Equal(player.transform, mark.transform.parent);
        // Four steps on, the ghost has swapped to its second texture, the smoke has grown, and the
        // smoke and mark tints have faded to 0.9.
        Host.Step(4);
        Assert.Equal("ghost1", ghost.GetComponent<Renderer>().material.GetTexture("_MainTex").name);
        Assert.True(smoke.transform.localScale.x > size);
        Assert.Equal(0.9f, Tint(smoke), 2);
        Assert.Equal(0.9f, Tint(mark), 2);
        // The ghost is gone by step 10; the smoke and the mark are gone by step 52.
        Host.Step(5);
        Assert.Empty(All<dashGhost_script>());
        Host.Step(42);
        Assert.Empty(All<runSmoke_script>());
        Assert.Empty(All<exclamationMark_script>());

        Scenes.Start(1);
        Host.Step(1);
        // A fresh scene starts with no ghosts under ghostMaster.
        Assert.Equal(0, GameObject.Find("ghostMaster").transform.childCount);
    }

    // Landing smoke, its ripple and quake; the beam's impact; the pedestal's dash smoke.
    [Fact]
    public void LandingSmokeRipplesAndImpacts()
    {
        Play.Level(2, 1);
        GameObject emitter = GameObject.Find("smokeEmitter");
        Transform ripple = emitter.transform.GetChild(3);
        emitter.SendMessage("SetIntensity", 60f);
        emitter.SendMessage("emitSmokes");
        // Intensity 60 yields a start size of 3 for each of the three systems, a ripple bump of 30
        // and a camera quake of 0.3.
        for (int i = 0; i < 3; i++)
        {
            ParticleSystem ps = emitter.transform.GetChild(i).GetComponent<ParticleSystem>();
            Assert.True(ps.isPlaying);
            Assert.Equal(3f, ps.main.startSize.constant, 3);
        }
        Assert.Equal(30f, ripple.GetComponent<Renderer>().material.GetFloat("_BumpAmt"));
        Assert.Equal(0.3f, Play.Field<float>(Play.Script<cameraFollow_script>("Main Camera"), "quake"), 3);
        Host.Step(32);
        Assert.False(emitter.transform.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
        // After 32 steps the smokes have stopped and the ripple has shrunk to zero scale.
        Assert.Equal(Vector3.zero, ripple.localScale);

        emitter.SendMessage("emitCubeSmokes", GameObject.Find("pushCube").transform);
        // Cube smokes use their own values: size 3.5 and bump 50, with the emitter moved to height
        // 0.8.
        Assert.Equal(3.5f, emitter.transform.GetChild(0).GetComponent<ParticleSystem>().main.startSize.constant, 3);
        Assert.Equal(50f, ripple.GetComponent<Renderer>().material.GetFloat("_BumpAmt"));
        Assert.Equal(0.8f, emitter.transform.position.y, 3);
        ripple.SendMessage("playImpact", 300f);
        // playImpact with 300 raises the bump to 55.
        Assert.Equal(55f, ripple.GetComponent<Renderer>().material.GetFloat("_BumpAmt"));

        Animator impact = GameObject.Find("impact").GetComponent<Animator>();
        impact.SendMessage("playImpact");
        Host.Step(1);
        Assert.Equal(Animator.StringToHash("BaseLayer.Impact_Beam"), impact.GetCurrentAnimatorStateInfo(0).fullPathHash);

        GameObject puff = Object.Instantiate(Play.Script<turnOnCameraTargettableSocle>("Socle CameraTargettable").smoke, new Vector3(0, 0.5f, 0), Quaternion.Euler(90, 0, 0));
        Host.Step(3);
        // The pedestal's smoke puff sinks below where it was placed within 3 steps and is
        // destroyed by step 8.
        Assert.True(puff.transform.position.y < 0.5f);
        Host.Step(5);
        Assert.True(puff == null);
    }

    // Level_1's scenery: floor placing, the cloner, shining particles kept around the camera.
    [Fact]
    public void SceneryIsPlaced()
    {
        Play.Level(2, 10);
        Assert.Equal(1f, GameObject.Find("rock_front").transform.position.y, 3);
        GameObject floor = GameObject.Find("floor_C");
        Assert.Equal(-1f, floor.transform.position.y, 3);
        Assert.Equal(Play.Script<floor_script>("floorPlacer").groundMat, floor.GetComponent<Renderer>().sharedMaterial);

        GameObject cloner = GameObject.Find("cloner");
        cloner.SendMessage("placeClones");
        for (int i = 0; i < 3; i++)
            Assert.Equal(new Vector3(-22 + 1.5f * (i + 1), 0, -30), cloner.transform.GetChild(i).position);

        Transform shining = GameObject.Find("shining_0").transform;
        Vector3 cam = Camera.main.transform.position;
        Assert.InRange(shining.position.z, cam.z - 6, cam.z + 120);
        shining.position = new Vector3(-12, 0, 10);
        Host.Step(1);
        // Sent far outside the window, the particle is placed back within 45 of the camera on x
        // and between 6 behind and 120 ahead on z.
        shining.position = new Vector3(500, 3, 500);
        Host.Step(1);
        Assert.InRange(shining.position.x, cam.x - 45, cam.x + 45);
        Assert.InRange(shining.position.z, cam.z - 6, cam.z + 120);
    }

    // Level_3's butterflies show in the camera's trigger, fly off near the player and go 150 frames later.
    [Fact]
    public void ButterfliesFlyOffAndGo()
    {
        Scenes.Start(4);
        Host.Step(1);
        Transform b = GameObject.Find("butterflies").transform.GetChild(0);
        Assert.False(b.gameObject.activeSelf);
        Play.Input(239);
        Assert.True(b.gameObject.activeSelf);
        Vector3 rest = b.position;
        Play.Input(20, 0, 0.5f);
        // When the player moves near, the butterfly rises and drifts towards +x from where it
        // rested.
        Assert.True(b.position.x > rest.x && b.position.y > rest.y);
        Play.Input(130);
        Assert.True(b != null);
        Play.Input(20);
        Assert.True(b == null);
    }

    // Level_4's fences: sunk at start and through the spawn landing, raised one by one once the player walks within 35,
    // at 60 fps and at 30.
    [Theory]
    [InlineData(60)]
    [InlineData(30)]
    public void FencesRiseOneByOne(int fps)
    {
        Play.Level(5, 220);
        Application.targetFrameRate = fps;
        Transform fences = GameObject.Find("fences").transform;
        // The fences start sunk 6.4 below their raised height of 0.69, at -5.71.
        Assert.Equal(0.69f - 6.4f, fences.GetChild(0).position.y, 3);
        Play.Input(10, 1, -0.8f);
        for (int i = 0; i < 60 && fences.GetChild(0).position.y < 0.69f; i++) Host.Step(1);
        // When the first fence is up, the twelfth is still below ground, so the fences rise in
        // turn.
        Assert.True(fences.GetChild(11).position.y < 0);
        Host.Step(30);
        Assert.All(fences.Cast<Transform>(), p => Assert.Equal(0.69f, p.position.y, 3));
        // Once all fences are up, the trigger component is gone, and this holds at both 60 and 30
        // fps.
        Assert.Null(fences.GetComponent<fencesDistanceTriggered_Script>());
    }
}
