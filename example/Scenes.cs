/*
 * Builds every scene of the build list in code and resets the game's static state. Start clears
 * engine and sceneData state, registers one builder per build index, then loads the chosen one.
 * Each builder calls Level, which lays out the floors, player, light beam, path, camera and shared
 * effects before adding the content of that build. Scripts locate objects by name and child index,
 * so the names, nesting and creation order set here carry meaning. Order also matters within
 * Level: the camera must exist before Menu looks it up, and Path before LightBeamCube.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HighlightingSystem;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// The engine's part that the game's scene files would play: builds each scene of the build list as
/// code, objects named and nested as the scripts look them up, with blank placeholders for art.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The array position is the build index. Builds 1 (Level_7) and 7 (Level_6) get the boss;
    /// build 0 is the menu.
    /// </summary>
    public static readonly string[] BuildList = { "Menu", "Level_7", "Level_1", "Level_2", "Level_3", "Level_4", "Level_5", "Level_6" };

    // One screen: orthographic size 15 on a 1280x800 screen shows 48 units across and 60 of ground in depth.
    public const float CameraHeight = 39.26f;

    // A fresh start of the game on that screen: engine state, saved prefs and the scripts' static fields.
    public static void Start(int buildIndex, int width = 1280, int height = 800)
    {
        Host.Reset();
        Host.SetScreen(width, height);
        // The project's physics settings: the sword and the camera's trigger are kept apart.
        Physics.IgnoreLayerCollision(17, 29);
        // Every public static field of sceneData goes back to its default (0, false, zero struct
        // or null), so a fresh Start carries nothing from an earlier run. Only music is then set
        // back to true.
        foreach (FieldInfo f in typeof(sceneData).GetFields(BindingFlags.Public | BindingFlags.Static))
            f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        sceneData.music = true;
        shiningParticle_menu_master.mappedParallaxIntensity = Vector2.zero;
        for (int i = 0; i < BuildList.Length; i++)
        {
            // A fresh copy per pass is needed because all lambdas would otherwise share the one
            // loop variable and see BuildList.Length when run.
            int index = i;
            Host.RegisterScene(i, BuildList[i], () => Level(index));
        }
        Host.LoadScene(buildIndex);
    }

    /// <summary>
    /// The parent is set before localPosition, so pos is relative to the parent, or a world
    /// position when there is none.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, Vector3 pos = default(Vector3), int layer = 0)
    {
        var g = new GameObject(name) { layer = layer };
        if (parent != null) g.transform.parent = parent;
        g.transform.localPosition = pos;
        return g;
    }

    static T Add<T>(GameObject g) where T : Component { return g.AddComponent<T>(); }

    /// <summary>
    /// Size is in local units and is scaled by the transform, which lets Floor and PushBox pass
    /// Vector3.one and size the box through localScale.
    /// </summary>
    static BoxCollider Box(GameObject g, Vector3 size, bool trigger = false)
    {
        BoxCollider b = g.AddComponent<BoxCollider>();
        b.size = size;
        b.isTrigger = trigger;
        return b;
    }

    /// <summary>
    /// Each renderer gets its own new material tinted white at the given alpha, so fading one
    /// object's tint leaves the others untouched.
    /// </summary>
    static T Tinted<T>(GameObject g, float alpha = 1) where T : Renderer
    {
        T r = g.AddComponent<T>();
        r.sharedMaterial = new Material();
        r.sharedMaterial.SetColor("_TintColor", new Color(1, 1, 1, alpha));
        return r;
    }

    /// <summary>
    /// Placeholder clips named clip0 to clip(n-1); only the count matters to the scripts that
    /// receive them.
    /// </summary>
    static AudioClip[] Clips(int n)
    {
        var clips = new AudioClip[n];
        for (int i = 0; i < n; i++) clips[i] = new AudioClip { name = "clip" + i };
        return clips;
    }

    static Sprite[] Sprites(int n)
    {
        var s = new Sprite[n];
        for (int i = 0; i < n; i++) s[i] = new Sprite { name = "sprite" + i };
        return s;
    }

    static GameObject Particles(string name, Transform parent = null, Vector3 pos = default(Vector3))
    {
        GameObject g = Obj(name, parent, pos);
        Add<ParticleSystem>(g);
        return g;
    }

    // A layer-8 floor whose top face is at y 0, x and z given as ranges.
    public static GameObject Floor(string name, float x0, float x1, float z0, float z1, int layer = 8, float top = 0)
    {
        // The box is 2 high and centred at top - 1, so its upper face sits at top. For floor_C, x
        // -24..6 gives centre x -9 and width 30.
        GameObject g = Obj(name, null, new Vector3((x0 + x1) / 2, top - 1, (z0 + z1) / 2), layer);
        g.tag = "floorAndDecor";
        g.transform.localScale = new Vector3(x1 - x0, 2, z1 - z0);
        Box(g, Vector3.one);
        Add<MeshRenderer>(g);
        return g;
    }

    static void Level(int build)
    {
        // Boss builds are 1 and 7. Build 7 gets all ten waypoints, build 2 gets four and every
        // other build gets three.
        bool boss = build == 1 || build == 7;
        int waypoints = build == 7 ? 10 : build == 2 ? 4 : 3;

        // On build 1, floor_C reaches z 140 so the boss placed at z 110 stands on ground;
        // elsewhere it ends at z 28.
        Floor("floor_C", -24, 6, -4, build == 1 ? 140 : 28);
        Floor("floor_B", -24, 6, -32, -14);
        Floor("floor_E", 18, 24, -32, 28);

        // The player and light beam come first: the camera follows the beam, and later helpers
        // look up objects by name.
        GameObject player = Player(build);
        GameObject lightBeam = LightBeam(build);
        Path(waypoints);

        GameObject hb = Obj("hb");
        Add<SpriteRenderer>(hb);
        Add<SpriteRenderer>(Obj("bar", hb.transform));
        Add<healthBar_script>(hb);

        // Boss builds get a sound manager on the camera: build 1 uses the Level7 type and build 7
        // the other one. All other builds get none.
        MainCamera(lightBeam.transform, boss ? (build == 1 ? typeof(boss_sound_manager_Level7) : typeof(boss_sound_manager)) : null);

        GameObject popUp = Obj("PopUp");
        // The impact sprite starts hidden.
        Add<SpriteRenderer>(Obj("swordImpact", popUp.transform)).gameObject.SetActive(false);

        GameObject smokeEmitter = Obj("smokeEmitter");
        for (int i = 0; i < 3; i++) Particles("smoke" + i, smokeEmitter.transform);
        GameObject ripple = Obj("ripple", smokeEmitter.transform);
        Add<MeshRenderer>(ripple);
        Add<distortImpact_script>(ripple);
        Add<landingSmoke_script>(smokeEmitter);

        Obj("smokes");
        Add<TrailRenderer>(Obj("player_trail"));
        Add<Camera>(Obj("playerCam")).enabled = true;
        Add<MeshRenderer>(Obj("shadowPlayer"));
        Add<ParticleSystem>(Obj("swordShatter"));
        Particles("Particle_System_Screen_Transition");
        Particles("Particle_System_Screen_Transition_solidDust");
        Particles("Particle_System_Landing");
        Tinted<MeshRenderer>(Obj("dashFx_00"));
        Tinted<MeshRenderer>(Obj("dashFx_01"));
        GhostMaster(player.transform);

        GameObject menu = Obj("menu");
        Add<menu_script>(menu);
        for (int i = 0; i < 3; i++) Obj("menu_" + i, menu.transform).SetActive(false);
        Add<loadingFade_script>(Obj("loadingFade"));
        Add<floor_script>(Obj("floorPlacer")).groundMat = new Material { name = "ground" };

        // Per-build content runs after the camera and Path exist, because Menu finds "Main Camera"
        // and LightBeamCube finds "Path".
        if (boss) Boss(build);
        if (build == 0) Menu();
        if (build == 2) { SwordPickup(new Vector3(-18, 0, 20)); PushBox(new Vector3(-4, 1, 20)); Glyph(new Vector3(-20, 0, 2), "follow the light"); Decor(); }
        if (build == 3) { Targettable(new Vector3(-6, 0, 14)); SwordSwitch(new Vector3(-18, 1, 10), Targettable(new Vector3(-18, 0, 22), "Socle CameraTargettable (2)")); Birds(1, new Vector3(-10, 4, 24)); }
        if (build == 4) { Spikes(new Vector3(-2, 0, 4)); Life(new Vector3(-20, 1, 16)); LifeBeam(new Vector3(-20, 0, 0)); Butterflies(new Vector3(-6, 1, 24)); }
        if (build == 5) { Birds(1, new Vector3(-10, 4, 24)); Fences(new Vector3(-4, 0, -30)); Rosace(new Vector3(0, 0, 0)); Targettable(new Vector3(0, 0, 10), "Socle CameraTargettable (13)"); Switch(0, new Vector3(-18, 0, 24)); }
        if (build == 6) LightBeamCube(new Vector3(-8, 20, 24));
        if (build == 7) Add<Level6_turnOffLight_StopLightBeam_script>(Obj("Level6_lightOff", null, new Vector3(-10, 0, 25)));
        // Every build adds one moveLight_script, which Program.Print reads. On build 1 it is
        // disabled; elsewhere it gets three reached clips.
        if (build == 1) Add<moveLight_script>(lightBeam).enabled = false;
        else Add<moveLight_script>(lightBeam).lightReached = Clips(3);
    }

    // The player, its model with bones as ghost_script and the sword holder walk them, the fake grab.
    static GameObject Player(int build)
    {
        // The box is 2.7593915 high, so half of it is about 1.38, and the spawn height of 1.38
        // puts the collider's bottom at about y 0, the floor's top face. Layer 9 is the player
        // layer used here.
        GameObject p = Obj("Player", null, new Vector3(-12, 1.38f, 10), 9);
        p.tag = "Player";
        Rigidbody rb = Add<Rigidbody>(p);
        // With gravity off, any fall comes from the scripts rather than the physics step.
        rb.useGravity = false;
        Box(p, new Vector3(1, 2.7593915f, 1));
        Add<AudioSource>(p);
        Add<SkinnedMeshRenderer>(p);

        GameObject model = Obj("hood", p.transform);
        // The model is turned 180 degrees about y, so its local forward points opposite to the
        // player root's.
        model.transform.localRotation = Quaternion.Euler(0, 180, 0);
        Transform b1 = Obj("spine", model.transform).transform;
        Obj("chest", b1);
        Transform b3 = Obj("legL", model.transform).transform;
        Obj("footL", b3);
        Transform b5 = Obj("hips", model.transform, new Vector3(0, 1, 0)).transform;
        Obj("hips_0", b5);
        Transform b6 = Obj("arms", b5).transform;
        GameObject holder = Obj("swordHolder", b6);
        for (int i = 0; i < 4; i++) Obj("holder_" + i, holder.transform);
        // Children of arms are created in a fixed order: swordHolder 0, arm_1 1, armL 2, arm_3 3,
        // arm_4 4, handR 5, head 6. Adding a child earlier would shift the indexes used below.
        Obj("arm_1", b6);
        Obj("armL", b6);
        Obj("arm_3", b6);
        Obj("arm_4", b6);
        Obj("handR", b6, new Vector3(0, -0.7f, 0));
        // GetChild(5) is handR, so hand becomes its child; GetChild(6) on the next lines is head,
        // which takes hair.
        Obj("hand", b6.GetChild(5));
        Obj("head", b6);
        Obj("hair", b6.GetChild(6));

        // The Animator sits on hood, which stays the player's first child because it is created
        // before shadowAnchor, fakeGrab and the weapons.
        Animator anim = Add<Animator>(model);
        anim.controller = PlayerController();
        Add<AudioSource>(model);
        var inst = Add<instantiate_in_anim_script>(model);
        inst.playerMat = new[] { new Material { name = "player" } };
        // The array order fixes each effect's slot: impact, dash ghost, an unnamed-use effect,
        // exclamation mark, run smoke, arrow.
        inst.go = new[] { Effect("impact"), DashGhost(), Effect("unused"), Exclamation(), RunSmoke(), Arrow() };
        Add<playSoundInAnim_script>(model).sounds = Clips(22);

        Obj("shadowAnchor", p.transform);
        GameObject fake = Obj("fakeGrab", p.transform);
        Add<MeshFilter>(fake);
        Add<MeshRenderer>(fake);
        Add<fakeGrab_script>(fake);

        // Layer 17 is the layer that Start keeps from colliding with the camera's layer 29, so the
        // sword trigger never touches the camera's box.
        GameObject sword = Obj("sword", model.transform, new Vector3(0, -0.5f, -1.5f), 17);
        Box(sword, new Vector3(2.5f, 1.5f, 2.5f), true);
        Add<AudioSource>(sword);
        Add<swordHand_script>(sword).sounds = Clips(4);
        Obj("backSword", model.transform);
        GameObject bow = Obj("bow", model.transform);
        LineRenderer bowString = Add<LineRenderer>(bow);
        // Three local-space points form the bow string.
        bowString.positionCount = 3;
        bowString.useWorldSpace = false;
        Obj("stringMiddle", bow.transform, new Vector3(0, 0, 0.3f));
        Add<bowString_script>(bow);
        Obj("backBow", model.transform);

        var move = Add<player_move_script>(p);
        move.outOfScreenSounds = Clips(2);
        move.runSmoke = RunSmoke();
        // Build 2 starts with neither weapon and picks up the sword in the level. Build 1 has the
        // sword but no bow. Builds 3 and up have both.
        move.hasBow = build >= 3;
        move.hasSword = build == 1 || build >= 3;
        var hl = Add<HighlighterSpectrum>(p);
        hl.color = Color.black;
        return p;
    }

    static AnimatorController PlayerController()
    {
        // Looping states have length 1 and no next state. Timed states move to their next state
        // after their length, for example player_dying after 1 second goes to player_dead.
        var c = new AnimatorController { entry = "player_idle" };
        Action<string, float, string> state = (name, length, next) => c.states[name] = new AnimatorController.State { length = length, next = next };
        foreach (string loop in new[] { "player_idle", "player_walking", "player_running", "player_falling", "player_grab", "player_bowBended", "player_dead", "player_leavingLevel" })
            state(loop, 1, null);
        state("player_actions", 0.4f, "player_idle");
        state("player_events", 0.5f, "player_idle");
        state("player_attacking", 0.35f, "player_idle");
        state("player_bendingBow", 0.3f, "player_bowBended");
        state("player_firingBow", 0.4f, "player_idle");
        state("player_dying", 1, "player_dead");
        state("player_end", 2, "player_leavingLevel");
        Action<string, float, string, object, string, object> ev = (s, t, m, arg, param, value) =>
            c.states[s].events.Add(new AnimatorController.Event { time = t, method = m, arg = arg, param = param, value = value });
        // Each event fires at a time into its state with an optional argument. The param and value
        // fields tie it to an animator parameter value, such as actionIndex 0 for the dash
        // effects.
        ev("player_actions", 0, "InstantiateSmokeDash", null, "actionIndex", 0f);
        ev("player_actions", 0, "parentDashTrail", null, "actionIndex", 0f);
        ev("player_actions", 0, "playDashSound", null, null, null);
        ev("player_actions", 0.1f, "InstantiateGhost", 0.5f, null, null);
        ev("player_events", 0, "InstantiateExclamationMark", null, "eventIndex", 0f);
        ev("player_events", 0, "hl_damage", null, "eventIndex", 1f);
        ev("player_events", 0, "damageMaterialBright", 3f, "eventIndex", 1f);
        ev("player_events", 0, "playSound", 1, "eventIndex", 1f);
        ev("player_events", 0, "emitLandingSmoke", null, "eventIndex", 2f);
        ev("player_events", 0, "InstantiateImpactInAnim", null, "eventIndex", 2f);
        ev("player_events", 0, "playSound", 0, "eventIndex", 2f);
        ev("player_events", 0.3f, "turnLightBeamOn", null, "eventIndex", 2f);
        ev("player_walking", 0.25f, "playRandomSound", null, null, null);
        ev("player_running", 0.25f, "playRandomSound", null, null, null);
        ev("player_attacking", 0, "swooshSound", null, null, null);
        ev("player_firingBow", 0.05f, "instantiateArrow", null, null, null);
        ev("player_dying", 0, "dyingParticle", null, null, null);
        ev("player_dying", 0.9f, "activeDeadMenu", null, null, null);
        ev("player_end", 1, "materialToWhite", null, null, null);
        // Nine transitions join idle, walking and running both ways on "state" 0, 1 or 2,
        // including self transitions. For example, state 2 from idle leads to running.
        foreach (string s in new[] { "player_idle", "player_walking", "player_running" })
            for (int i = 0; i < 3; i++)
                c.transitions.Add(new AnimatorController.Transition { from = s, to = new[] { "player_idle", "player_walking", "player_running" }[i], param = "state", value = i });
        c.transitions.Add(new AnimatorController.Transition { from = "player_bowBended", to = "player_firingBow", param = "fireArrow", value = true });
        c.transitions.Add(new AnimatorController.Transition { from = "player_grab", to = "player_idle", param = "isGrabbing", value = false });
        // Of the 15 states, 13 get an isDead transition (all but dying and dead). Each is inserted
        // at the front, so these are listed before any other transition.
        foreach (string s in c.states.Keys)
            if (s != "player_dying" && s != "player_dead")
                c.transitions.Insert(0, new AnimatorController.Transition { from = s, to = "player_dying", param = "isDead", value = true });
        return c;
    }

    static GameObject Effect(string name)
    {
        // A host prefab named after the effect, with its own tinted material.
        GameObject g = Host.Prefab(name);
        Tinted<MeshRenderer>(g);
        return g;
    }

    static GameObject DashGhost()
    {
        GameObject g = Effect("dashGhost");
        Add<dashGhost_script>(g).dashGhostTxt = new[] { new Texture2D { name = "ghost0" }, new Texture2D { name = "ghost1" }, new Texture2D { name = "ghost2" } };
        return g;
    }

    static GameObject Exclamation()
    {
        GameObject g = Effect("exclamationMark");
        Tinted<MeshRenderer>(Obj("mark", g.transform));
        Add<exclamationMark_script>(g);
        return g;
    }

    static GameObject RunSmoke()
    {
        GameObject g = Effect("runSmoke");
        var m = new Material { name = "smoke" };
        m.SetColor("_TintColor", new Color(1, 1, 1, 1));
        Add<runSmoke_script>(g).materials = new[] { m };
        return g;
    }

    static GameObject DashSmoke()
    {
        GameObject g = Effect("dashSmoke");
        // Inspector direction: the socle spawns the puff pitched 90 degrees, which turns local z downward.
        Add<dashSmoke_script>(g).dir = Vector3.forward;
        return g;
    }

    static GameObject Arrow()
    {
        GameObject g = Effect("arrowPrefab");
        // Gravity is off and the mass is 5. The 0.3 x 0.3 x 2 box is long along local z.
        Rigidbody rb = Add<Rigidbody>(g);
        rb.useGravity = false;
        rb.mass = 5;
        Box(g, new Vector3(0.3f, 0.3f, 2));
        Add<AudioSource>(g);
        GameObject trace = Host.Prefab("traceParticle");
        Add<SpriteRenderer>(trace);
        Add<particleArrow_script>(trace);
        var a = Add<arrow_script>(g);
        a.sounds = Clips(4);
        a.traceParticle = trace;
        return g;
    }

    /// <summary>
    /// A new spike is built per call: a root trigger with damage 10 and recoil 20, plus a hidden
    /// blade child holding spike_script. Boss and Spikes each call it.
    /// </summary>
    public static GameObject Spike()
    {
        GameObject g = Host.Prefab("spike");
        g.AddComponent<SphereCollider>().isTrigger = true;
        Tinted<MeshRenderer>(g);
        Add<AudioSource>(g);
        GameObject blade = Obj("blade", g.transform);
        blade.AddComponent<SphereCollider>().isTrigger = true;
        Tinted<MeshRenderer>(blade);
        Add<spike_script>(blade);
        blade.SetActive(false);
        var d = Add<spike_damage_script>(g);
        d.damageValue = 10;
        d.recoilValue = 20;
        return g;
    }

    static GameObject LightBeam(int build)
    {
        // The beam root sits at y 19.28 and beamImpact at local y -19, putting the impact at about
        // y 0.28, just above the floor. The beam renderer starts disabled.
        GameObject lb = Obj("lightBeam", null, new Vector3(0, 19.28f, 0));
        Add<AudioSource>(lb);
        Add<Light>(Obj("light", lb.transform)).intensity = 2;
        Particles("beamParticles", Obj("particlePos", lb.transform).transform);
        GameObject impact = Obj("impact", lb.transform);
        Tinted<MeshRenderer>(impact);
        Add<Animator>(impact);
        Add<player_impact_script>(impact);
        Add<Light>(Obj("endLight", lb.transform)).intensity = 0;
        Tinted<MeshRenderer>(Obj("beam", lb.transform)).enabled = false;
        GameObject beamImpact = Obj("beamImpact", lb.transform, new Vector3(0, -19, 0));
        Tinted<MeshRenderer>(beamImpact, 0.8f);
        Tinted<MeshRenderer>(Obj("beamImpactChild", beamImpact.transform), 0.8f);
        Particles("impactParticles", lb.transform);
        return lb;
    }

    static void Path(int count)
    {
        // Waypoints are named "0", "1", … under Path, each with a spawn child, taking positions
        // from this table in order.
        Vector3[] spots = {
            new Vector3(0, 0, 0), new Vector3(-15, 0, 20), new Vector3(-15, 0, -24), new Vector3(-20, 0, 6), new Vector3(-5, 0, 6),
            new Vector3(-20, 0, -20), new Vector3(-5, 0, -20), new Vector3(-15, 0, 10), new Vector3(-10, 0, 25), new Vector3(-15, 0, -24) };
        GameObject path = Obj("Path");
        for (int i = 0; i < count; i++)
        {
            GameObject w = Obj(i.ToString(), path.transform, count == 3 && i == 2 ? spots[9] : spots[i]);
            Obj("spawn", w.transform);
        }
    }

    static void MainCamera(Transform target, Type bossSound)
    {
        // The camera is 68 units behind the origin at CameraHeight, pitched 30 degrees down, on
        // layer 29.
        GameObject cam = Obj("Main Camera", null, new Vector3(0, CameraHeight, -68), 29);
        cam.tag = "MainCamera";
        cam.transform.rotation = Quaternion.Euler(30, 0, 0);
        Camera c = Add<Camera>(cam);
        c.orthographicSize = 15;
        // Turned with the camera, the trigger's world box is 48 x 55.2 x 60: the screen's ground, z -32.4 to 27.6, from y 20.2 down to -35, below the screen's bottom edge there.
        BoxCollider trigger = Box(cam, new Vector3(48, 35.6092f, 48.723f), true);
        // Collider centres are local, so the wanted world centre (0, -7.4, -2.4) is converted into
        // the turned camera's own space.
        trigger.center = cam.transform.InverseTransformPoint(new Vector3(0, -7.4f, -2.4f));
        // A kinematic body lets the camera's trigger report contacts while the camera itself moves
        // only by script.
        Add<Rigidbody>(cam).isKinematic = true;
        Add<AudioSource>(cam);
        Add<LetterBoxing>(cam);
        Add<CameraImageEffect>(cam);
        Add<AudioSource>(Obj("endSound", cam.transform));
        // The child is named Boss_sound on boss builds and cameraExtra otherwise.
        GameObject sound = Obj(bossSound != null ? "Boss_sound" : "cameraExtra", cam.transform);
        if (bossSound != null)
        {
            // The boss music plays from the start at volume 0, as playOnAwake would.
            AudioSource music = Add<AudioSource>(sound);
            music.volume = 0;
            music.clip = new AudioClip { name = "bossMusic" };
            music.Play();
            // The manager type is known only at run time, so the component is added by Type and
            // its public clips field is filled by reflection.
            var mgr = sound.AddComponent(bossSound);
            bossSound.GetField("clips").SetValue(mgr, Clips(3));
        }
        GameObject fade = Obj("fade", cam.transform);
        Add<SpriteRenderer>(fade);
        Add<fade_script>(fade).sprites = Sprites(2);
        // letterBars holds one inactive child, and the vignette also starts inactive.
        Obj("inactive_0", Obj("letterBars", cam.transform).transform).SetActive(false);
        Obj("vignette", cam.transform).SetActive(false);
        var follow = Add<cameraFollow_script>(cam);
        follow.target = target;
        follow.endLevelSound = new AudioClip { name = "endLevel" };
    }

    static void GhostMaster(Transform player)
    {
        GameObject master = Obj("ghostMaster");
        // Four ghosts, each with 12 bone children; the bones array lists them in child order. Each
        // gets an empty renderer list.
        for (int i = 0; i < 4; i++)
        {
            GameObject ghost = Obj("ghost_" + i, master.transform);
            var bones = new Transform[12];
            for (int b = 0; b < 12; b++) bones[b] = Obj("bone_" + b, ghost.transform).transform;
            var gs = Add<ghost_script>(ghost);
            gs.bones = bones;
            gs.renderers = new Renderer[0];
        }
        Add<ghostMaster_script>(master);
        Add<ghosts_script>(master);
    }

    static void Boss(int build)
    {
        // On build 1 the boss stands at z 110 on the long floor; on build 7 it stands at z 22.
        GameObject boss = Obj("boss", null, build == 1 ? new Vector3(0, 2, 110) : new Vector3(0, 2, 22));
        Box(boss, new Vector3(4, 4, 4));
        Add<AudioSource>(boss);
        Animator anim = Add<Animator>(boss);
        anim.controller = BossController();
        Transform rig = Obj("rig", boss.transform).transform;
        // The chain rig, r1, r2, r3 is built, with the spine and neck hung from r3.
        Transform r3 = Obj("r3", Obj("r2", Obj("r1", rig).transform).transform).transform;
        Obj("spine0", r3);
        Obj("spine1", r3);
        Obj("head", Obj("neck", r3, new Vector3(0, 2, 0)).transform);
        GameObject arms = Obj("arms", boss.transform);
        // Two arm triggers at x -3 and 3, each dealing 20 damage with 30 recoil.
        foreach (float x in new[] { -3f, 3f })
        {
            GameObject arm = Obj("arm", arms.transform, new Vector3(x, 0, 1.5f));
            Box(arm, new Vector3(1.5f, 2, 1.5f), true);
            var a = Add<Boss_Arm_script>(arm);
            a.damageValue = 20;
            a.recoilValue = 30;
        }
        Add<AudioSource>(Obj("feet", boss.transform));
        GameObject mark = Obj("exclamation", boss.transform, new Vector3(0, 6, 0));
        Tinted<MeshRenderer>(mark);
        Tinted<MeshRenderer>(Obj("markChild", mark.transform));
        Particles("hitParticles", boss.transform);
        var bs = Add<Boss_script>(boss);
        bs.sounds = Clips(15);
        // The boss and the projectile pool each get a separate spike from their own Spike call.
        bs.spike = Spike();
        bs.bossCurse_clip = new AudioClip();
        Add<Highlighter>(boss);

        GameObject pool = Obj("Boss_Projectiles_Pool");
        GameObject spike = Spike();
        // 27 pooled projectiles, the largest count thrown by one throwProjectiles event in
        // BossController (Boss_attack2). Each has damage 10 and recoil 20.
        for (int i = 0; i < 27; i++)
        {
            GameObject p = Obj("projectile_" + i, pool.transform, new Vector3(0, 0.5f, 0));
            Add<ParticleSystem>(p);
            p.AddComponent<SphereCollider>().isTrigger = true;
            GameObject core = Obj("core", p.transform);
            Add<ParticleSystem>(core);
            core.AddComponent<SphereCollider>().isTrigger = true;
            var dmg = Add<Boss_projectile_script>(p);
            dmg.damageValue = 10;
            dmg.recoilValue = 20;
            var ps = Add<Boss_projectile_core_script>(p);
            ps.spike = spike;
            ps.Sound = Clips(3);
        }
        Obj("Boss_spikes");
        Obj("Cinematic_Target");
        Add<ParticleSystem>(Obj("PlayerDead_particle_emitter"));
        GameObject cube = Obj("Cube_Cursing");
        // Triggered moves the cube from idle to cursing. Cursing lasts 3 seconds, fires shake at 1
        // second and playerDown at 2.5 seconds, then settles in cursed.
        var cc = new AnimatorController { entry = "Cube_idle" };
        cc.states["Cube_idle"] = new AnimatorController.State();
        cc.states["Cube_cursing"] = new AnimatorController.State { length = 3, next = "Cube_cursed" };
        cc.states["Cube_cursed"] = new AnimatorController.State();
        cc.states["Cube_cursing"].events.Add(new AnimatorController.Event { time = 1, method = "shake", arg = 0.5f });
        cc.states["Cube_cursing"].events.Add(new AnimatorController.Event { time = 2.5f, method = "playerDown" });
        cc.transitions.Add(new AnimatorController.Transition { from = "Cube_idle", to = "Cube_cursing", param = "Triggered", value = true });
        Add<Animator>(cube).controller = cc;
        Add<Cube_Cursing_animFunction_script>(cube);

        GameObject door = Obj("door_4", null, new Vector3(-10, 0, -2));
        Add<AudioSource>(door);
        Obj("doorRight", door.transform, new Vector3(2, 0, 0));
        Obj("doorLeft", door.transform, new Vector3(-2, 0, 0));
        // Three door parts, named doorPart_2 to doorPart_4.
        for (int i = 2; i < 5; i++) Obj("doorPart_" + i, door.transform);
        Particles("doorSmoke", door.transform);
        GameObject puzzle = Obj("Puzzle 4");
        // The puzzle opens within 6 units and closes the door_4 transform handed to it.
        Add<Puzzle_solved_script>(puzzle).openDistance = 6;
        Add<lastPuzzle_CloseDoor>(puzzle).connectedDoor = door.transform;
    }

    static AnimatorController BossController()
    {
        // Built like the player's controller: seven looping states and nine timed ones.
        var c = new AnimatorController { entry = "Boss_UnTriggered" };
        Action<string, float, string> state = (name, length, next) => c.states[name] = new AnimatorController.State { length = length, next = next };
        foreach (string loop in new[] { "Boss_UnTriggered", "Boss_idle", "Boss_searching", "Boss_rushing", "Boss_movingTowards", "Boss_weak_idle", "Boss_dead" })
            state(loop, 1, null);
        state("Boss_preRush", 1, "Boss_rushing");
        state("Boss_attack", 1, "Boss_idle");
        state("Boss_attack2", 1.5f, "Boss_idle");
        state("Boss_attack3", 1.2f, "Boss_idle");
        state("Boss_attack4", 1, "Boss_idle");
        state("Boss_protect", 0.5f, "Boss_idle");
        state("Boss_damage", 1, "Boss_idle");
        state("Boss_dying", 3, "Boss_dead");
        // The longest state runs 8 seconds. Its events fire at 1, 2, 5 and 6 seconds, ending with
        // loadFirstLevel before it would return to idle.
        state("Boss_cursingPlayer", 8, "Boss_idle");
        Action<string, float, string, object> ev = (s, t, m, arg) => c.states[s].events.Add(new AnimatorController.Event { time = t, method = m, arg = arg });
        ev("Boss_preRush", 0, "playCharginSound", null);
        ev("Boss_attack", 0.3f, "playSwooshSound", null);
        ev("Boss_attack", 0.5f, "throwProjectiles", 1);
        ev("Boss_attack2", 0.8f, "throwProjectiles", 27);
        ev("Boss_attack2", 0.8f, "playBodyFeetParticleAudio", null);
        ev("Boss_attack3", 0.6f, "throwProjectiles", 3);
        ev("Boss_attack4", 0.5f, "throwProjectiles", 3);
        ev("Boss_protect", 0, "playProtectHitSound", null);
        ev("Boss_damage", 0, "playDamageSound", null);
        ev("Boss_dying", 0, "playDyingSound", null);
        ev("Boss_dying", 0.5f, "shake", null);
        ev("Boss_dying", 2.5f, "shake", null);
        ev("Boss_dying", 2.9f, "removeHighlighter", null);
        ev("Boss_weak_idle", 0, "playWeakIdleSound", null);
        ev("Boss_cursingPlayer", 1, "triggerCursingCube", null);
        ev("Boss_cursingPlayer", 2, "turnOnDeadPlayerParticle", null);
        ev("Boss_cursingPlayer", 5, "disappear", null);
        ev("Boss_cursingPlayer", 6, "loadFirstLevel", null);
        // The boss waits in UnTriggered until triggered. From idle, "state" 1 goes to searching, 2
        // to preRush and fightStep 1 to weak idle; searching returns on "state" 0.
        c.transitions.Add(new AnimatorController.Transition { from = "Boss_UnTriggered", to = "Boss_idle", param = "triggered", value = true });
        c.transitions.Add(new AnimatorController.Transition { from = "Boss_idle", to = "Boss_searching", param = "state", value = 1 });
        c.transitions.Add(new AnimatorController.Transition { from = "Boss_searching", to = "Boss_idle", param = "state", value = 0 });
        c.transitions.Add(new AnimatorController.Transition { from = "Boss_idle", to = "Boss_preRush", param = "state", value = 2 });
        c.transitions.Add(new AnimatorController.Transition { from = "Boss_idle", to = "Boss_weak_idle", param = "fightStep", value = 1 });
        // Of the 16 states, 14 get an isDead transition to Boss_dying, placed ahead of all other
        // transitions.
        foreach (string s in c.states.Keys)
            if (s != "Boss_dying" && s != "Boss_dead")
                c.transitions.Insert(0, new AnimatorController.Transition { from = s, to = "Boss_dying", param = "isDead", value = true });
        return c;
    }

    static void Menu()
    {
        GameObject aa = Obj("antialiasing_button");
        Add<Text>(Obj("label", aa.transform));
        Add<antialiasing_button_script>(aa);
        var mixer = new AudioMixer { name = "mixer" };
        // Both volume sliders share one mixer.
        foreach (string name in new[] { "FX Volume", "Music Volume" })
        {
            GameObject slider = Obj(name);
            Add<Image>(Obj("background", slider.transform));
            Add<Image>(Obj("fill", Obj("fillArea", slider.transform).transform));
            Obj("handle", slider.transform);
            Add<Text>(Obj("label", slider.transform));
            Add<music_volume_script>(slider).mixer = mixer;
        }
        Add<shiningParticle_menu_master>(Obj("shiningParticle_menu_master"));
        GameObject particles = Obj("menuParticles");
        for (int i = 0; i < 3; i++)
        {
            GameObject p = Obj("particle_" + i, particles.transform);
            Add<SpriteRenderer>(p);
            Add<shiningParticle_menu_script>(p).sprites = Sprites(3);
        }
        // The hint is parented to the camera, which Level creates before Menu. The position is
        // then set in world space to (-8, 0, 14), whatever the camera's placement.
        GameObject hint = Obj("control_info", GameObject.Find("Main Camera").transform);
        hint.transform.position = new Vector3(-8, 0, 14);
        GameObject popUp = Obj("popUp", hint.transform);
        Add<Animator>(popUp);
        Add<SpriteRenderer>(popUp);
        Add<control_info_popUp>(hint).Controller_Sprite = new Sprite { name = "controller" };
    }

    public static GameObject SwordPickup(Vector3 pos)
    {
        // The socle sits 3 to the left and 4 further along z than the sword, on layer 23. For
        // build 2's sword at (-18, 0, 20), that puts it at (-21, 0, 24).
        GameObject socle = Obj("Socle CameraTargettable", null, new Vector3(pos.x - 3, 0, pos.z + 4), 23);
        socle.tag = "cameraTargettable";
        Box(socle, new Vector3(2, 2, 2));
        Add<AudioSource>(socle);
        Tinted<MeshRenderer>(Obj("emissive", socle.transform));
        Obj("stillPart", socle.transform);
        Add<turnOnCameraTargettableSocle>(socle).smoke = DashSmoke();
        GameObject sword = Obj("sword_obtainable", null, pos);
        // A tall 1 x 8 x 1 trigger, so the pickup registers whatever the height of the touching
        // body. Its three pickup effects start hidden.
        Box(sword, new Vector3(1, 8, 1), true);
        Add<MeshRenderer>(sword);
        for (int i = 0; i < 3; i++) Obj("pickupFx_" + i, sword.transform).SetActive(false);
        Add<sword_obtainable>(sword).socle = socle;
        return sword;
    }

    public static GameObject Targettable(Vector3 pos, string name = "Socle CameraTargettable (1)")
    {
        // The default name ends in (1). Callers pass other numbered names when one level holds
        // several socles.
        GameObject socle = Obj(name, null, pos, 23);
        socle.tag = "cameraTargettable";
        Box(socle, new Vector3(2, 4, 2));
        Add<AudioSource>(socle);
        Tinted<MeshRenderer>(Obj("emissive", socle.transform));
        Obj("stillPart", socle.transform);
        Add<turnOnCameraTargettableSocle>(socle).smoke = DashSmoke();
        return socle;
    }

    // A stone that raises its pedestals when the sword hits it.
    public static GameObject SwordSwitch(Vector3 pos, params GameObject[] targets)
    {
        GameObject stone = Obj("swordSwitch", null, pos, 23);
        Box(stone, new Vector3(2, 2, 2));
        Add<MeshRenderer>(stone);
        Add<activateOtherCameraTargettable_script>(stone).cameraTargettable = targets;
        return stone;
    }

    public static GameObject PushBox(Vector3 pos)
    {
        GameObject box = Obj("pushCube", null, pos, 23);
        box.tag = "pushable";
        // The unit box scaled by 2 makes a 2 x 2 x 2 cube. Placed at y 1, its bottom rests on the
        // floor at y 0.
        box.transform.localScale = new Vector3(2, 2, 2);
        Box(box, Vector3.one);
        Add<MeshRenderer>(box);
        Add<MeshFilter>(box).sharedMesh = new Mesh { name = "cube" };
        return box;
    }

    public static GameObject Glyph(Vector3 pos, string text)
    {
        GameObject root = Obj("glyphStone", null, pos);
        GameObject glyphs = Obj("glyphs", root.transform);
        Obj("lit", glyphs.transform);
        Obj("dark", glyphs.transform);
        // The trigger and text script sit on glyphs, not on the root, and glyphs is what the
        // method returns. Its line has five points and the text uses 26 letter sprites.
        Box(glyphs, new Vector3(8, 6, 8), true);
        LineRenderer line = Add<LineRenderer>(glyphs);
        line.positionCount = 5;
        Add<SpriteRenderer>(Obj("frame", root.transform));
        Add<MeshRenderer>(Obj("socleText", root.transform));
        GameObject ch = Host.Prefab("char");
        Add<SpriteRenderer>(ch);
        var h = Add<Hieroglyphe_script>(glyphs);
        h._char = ch;
        h.sprites = Sprites(26);
        h.text = text;
        return glyphs;
    }

    public static GameObject Spikes(Vector3 pos)
    {
        GameObject parent = Obj("Spikes");
        GameObject spike = Spike();
        foreach (Vector3 offset in new[] { Vector3.zero, new Vector3(3, 0, 0), new Vector3(0, 0, 3) })
            UnityEngine.Object.Instantiate(spike, pos + offset, Quaternion.identity).transform.parent = parent.transform;
        return parent;
    }

    public static GameObject Life(Vector3 pos)
    {
        GameObject holder = Obj("lifeHolder", null, pos);
        Add<MeshRenderer>(holder);
        GameObject life = Obj("life", holder.transform);
        // The trigger is on the child life, not on its holder.
        Box(life, new Vector3(1.5f, 2, 1.5f), true);
        Add<MeshRenderer>(life);
        Add<AudioSource>(life);
        Add<life_script>(life);
        return life;
    }

    public static GameObject LifeBeam(Vector3 pos)
    {
        GameObject beam = Obj("lifeBeam", null, pos);
        Box(beam, new Vector3(4, 10, 4), true);
        // The beam's sound starts at volume 0; nine tinted layers sit under it.
        Add<AudioSource>(beam).volume = 0;
        Particles("lifeParticles", beam.transform);
        Particles("lifeSmokes", beam.transform);
        for (int i = 0; i < 9; i++) Tinted<MeshRenderer>(Obj("layer_" + i, beam.transform));
        Add<lifeBeam_script>(beam);
        return beam;
    }

    public static GameObject Butterflies(Vector3 pos)
    {
        GameObject master = Obj("butterflies", null, pos);
        // One 10 x 6 x 10 trigger on the master covers both butterflies, which sit 2 units apart.
        Box(master, new Vector3(10, 6, 10), true);
        for (int i = 0; i < 2; i++)
        {
            GameObject b = Obj("butterfly_" + i, master.transform, new Vector3(i * 2, 0, 0));
            Add<AudioSource>(b);
            GameObject wings = Obj("wings", b.transform);
            Add<Animator>(wings);
            Add<MeshRenderer>(wings);
            Add<butterfly_script>(b).audioClips = Clips(3);
        }
        Add<ButterFly_Master_Script>(master);
        return master;
    }

    public static GameObject Birds(int index, Vector3 pos)
    {
        GameObject sender = Obj("birdSender", null, pos);
        for (int i = 0; i < 3; i++)
        {
            // Three birds spaced 2 units apart along x.
            GameObject bird = Obj("bird_" + i, sender.transform, new Vector3(i * 2, 0, 0));
            Add<Animator>(bird);
            Add<bird_script>(bird);
        }
        Add<birdSender_script>(sender).index = index;
        return sender;
    }

    public static GameObject Fences(Vector3 pos)
    {
        GameObject fences = Obj("fences", null, pos);
        for (int i = 0; i < 12; i++)
        {
            // Twelve planks, one unit apart along x at y 0.69, each with its own sound child.
            GameObject plank = Obj("plank_" + i, fences.transform, new Vector3(i, 0.69f, 0));
            Add<AudioSource>(Obj("plankSound", plank.transform));
        }
        Add<fencesDistanceTriggered_Script>(fences);
        return fences;
    }

    public static GameObject Rosace(Vector3 pos)
    {
        GameObject g = Obj("rosace", null, pos);
        Add<MeshRenderer>(g);
        var r = Add<rosaceMaterialLerp_script>(g);
        r.noReflectionMat = new Material { name = "dark" };
        // The rosace has two materials: black emission for the dark one and white for the lit one.
        r.noReflectionMat.SetColor("_EmissionColor", Color.black);
        r.lightMat = new Material { name = "lit" };
        r.lightMat.SetColor("_EmissionColor", Color.white);
        return g;
    }

    public static GameObject Switch(int waypoint, Vector3 pos)
    {
        // The holder is named after the waypoint number, and the socle goes under it on layer 14.
        GameObject holder = Obj(waypoint.ToString(), null, pos);
        GameObject socle = Obj("switchSocle", holder.transform, Vector3.zero, 14);
        Add<socle_followingTargetSwitch>(socle);
        return socle;
    }

    public static GameObject LightBeamCube(Vector3 pos)
    {
        GameObject cube = Obj("lightBeamCube", null, pos);
        Add<AudioSource>(cube);
        Add<Light>(Obj("light", cube.transform)).intensity = 2;
        Obj("particles", cube.transform);
        GameObject impact = Obj("impact", cube.transform);
        Tinted<MeshRenderer>(impact);
        Add<player_impact_script>(impact);
        Add<Light>(Obj("endLight", cube.transform)).intensity = 0;
        // The beam renderer starts fully transparent (alpha 0).
        Tinted<MeshRenderer>(Obj("beam", cube.transform), 0);
        var m = Add<moveLightCube_script>(cube);
        // Path must already exist: Level builds it well before calling this. Child 1 is waypoint
        // "1".
        m.currentTarget = GameObject.Find("Path").transform.GetChild(1);
        m.lightReached = Clips(2);
        return cube;
    }

    static void Decor()
    {
        GameObject rocks = Obj("Rocks_front", null, new Vector3(-20, 2, -30));
        Add<foreGround_parallax_script>(rocks);
        Add<foreGround_parallax_script>(Obj("Grass_front", null, new Vector3(20, 2, -30)));
        // Layer 13 with top 3 centres the box at y 2, so its upper face is at 3.
        Floor("rock_front", -10, -8, -36, -34, 13, 3);
        GameObject shining = Obj("ShiningParticles");
        for (int i = 0; i < 2; i++)
        {
            GameObject p = Obj("shining_" + i, shining.transform, new Vector3(i * 4, 3, 40));
            Add<SpriteRenderer>(p);
            Add<shiningParticle_script>(p).sprites = Sprites(3);
        }
        GameObject cloner = Obj("cloner", null, new Vector3(-22, 0, -30));
        // The cloner is stretched twice along x. Its script gets the x axis and a 0.5 offset, with
        // three clone children.
        cloner.transform.localScale = new Vector3(2, 1, 1);
        Add<MeshRenderer>(cloner);
        for (int i = 0; i < 3; i++) Obj("clone_" + i, cloner.transform);
        var cl = Add<cloner_script>(cloner);
        cl.axis = cloner_script.Axis.x;
        cl.minusOffSet = 0.5f;
    }
}
