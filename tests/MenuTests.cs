/*
 * Plays the menu scene, build 0, and checks its fade, the control hint pop-up, the stick-driven
 * particle parallax, the anti-aliasing button and the two volume sliders. The first test runs as
 * one continuous session, so each block depends on the state the previous one left.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Reading .material gives the renderer its own material instance, so the alpha belongs to that
    /// object alone.
    /// </summary>
    static float Alpha(string obj) { return GameObject.Find(obj).GetComponent<Renderer>().material.color.a; }

    // The menu as played: fade in, hint near the player, particles against the stick, the hint gone on yButton once moved.
    [Fact]
    public void MenuFadesHintsAndFollowsTheStick()
    {
        Scenes.Start(0);
        Host.Step(61);
        // Precision 1 rounds both values to one decimal, so roughly 0.45 to 0.55 passes after 61
        // frames.
        Assert.Equal(0.5f, Alpha("fade"), 1);
        Assert.Equal("ANTI-ALIASING : none", GameObject.Find("antialiasing_button").transform.GetChild(0).GetComponent<Text>().text);
        GameObject hint = GameObject.Find("control_info");
        Animator popUp = hint.transform.GetChild(0).GetComponent<Animator>();
        // The hint is already raised near the player before any input.
        Assert.True(popUp.GetBool("isTriggered"));
        Play.Input(180);
        Assert.Equal(0f, Alpha("fade"));

        Transform particle = GameObject.Find("particle_0").transform;
        Vector3 rest = particle.position;
        float blink = Alpha("particle_0");
        // The stick value (1, -0.83) passes straight into mappedParallaxIntensity, and the
        // particle shifts the opposite way: left and up.
        Play.Input(40, 1, -0.83f);
        Assert.Equal(new Vector2(1, -0.83f), shiningParticle_menu_master.mappedParallaxIntensity);
        Assert.True(particle.position.x < rest.x && particle.position.y > rest.y);
        Assert.NotEqual(blink, Alpha("particle_0"));

        Play.Input(60);
        // Once the player has moved the pop-up drops; yButton then removes the hint's children and
        // its control_info_popUp component within 40 frames.
        Assert.False(popUp.GetBool("isTriggered"));
        Play.Input(1, 0, 0, "yButton");
        Play.Input(40);
        Assert.Equal(0, hint.transform.childCount);
        Assert.Null(hint.GetComponent<control_info_popUp>());

        GameObject fade = GameObject.Find("fade");
        fade.SendMessage("setSpriteTo", "white");
        fade.SendMessage("setSpeed", 2f);
        // At speed 2, a fade from 0 toward 1 is near half after 15 frames, and setSpriteTo "white"
        // shows the sprite named sprite1.
        fade.SendMessage("fadeTo", 1f);
        Play.Input(15);
        Assert.Equal("sprite1", fade.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(0.5f, Alpha("fade"), 1);

        music_volume_script fx = Play.Script<music_volume_script>("FX Volume");
        // Selected means background alpha 0.5 and label 1; unselected means background 0.25, child
        // 1's image 0.5 and label 0.5.
        fx.Select();
        Assert.Equal(0.5f, fx.transform.GetChild(0).GetComponent<Image>().color.a);
        Assert.Equal(1f, fx.transform.GetChild(3).GetComponent<Text>().color.a);
        fx.Unselect();
        Assert.Equal(0.25f, fx.transform.GetChild(0).GetComponent<Image>().color.a);
        Assert.Equal(0.5f, fx.transform.GetChild(1).GetChild(0).GetComponent<Image>().color.a);
        Assert.Equal(0.5f, fx.transform.GetChild(3).GetComponent<Text>().color.a);
    }

    /// <summary>
    /// The cycle runs 0, 2, 4, 8 and back to 0; a value outside it, 3, shows as "0" and moves on to
    /// none.
    /// </summary>
    [Theory]
    [InlineData(0, "none", 2, "x2")]
    [InlineData(2, "x2", 4, "x4")]
    [InlineData(4, "x4", 8, "x8")]
    [InlineData(8, "x8", 0, "none")]
    [InlineData(3, "0", 0, "none")]
    public void AntiAliasingCycles(int start, string shown, int next, string nextShown)
    {
        Scenes.Start(0);
        // Set before the first frame so that the label written then shows it.
        QualitySettings.antiAliasing = start;
        Host.Step(1);
        GameObject button = GameObject.Find("antialiasing_button");
        Text label = button.transform.GetChild(0).GetComponent<Text>();
        Assert.Equal("ANTI-ALIASING : " + shown, label.text);
        // SendMessage runs setAntiAliasing at once, so quality and label are checked without
        // stepping.
        button.SendMessage("setAntiAliasing");
        Assert.Equal(next, QualitySettings.antiAliasing);
        Assert.Equal("ANTI-ALIASING : " + nextShown, label.text);
    }

    [Theory]
    [InlineData("FX Volume", "FXVolume", "MusicVolume")]
    [InlineData("Music Volume", "MusicVolume", "FXVolume")]
    public void VolumeSliderSetsItsMixerParameter(string slider, string parameter, string other)
    {
        Scenes.Start(0);
        Host.Step(1);
        music_volume_script s = Play.Script<music_volume_script>(slider);
        // Both points fit 20·log10(level): 0.1 gives -20 dB and 1 gives 0 dB.
        s.SetLevel(0.1f);
        Assert.True(s.mixer.GetFloat(parameter, out float db));
        Assert.Equal(-20f, db, 3);
        s.SetLevel(1f);
        s.mixer.GetFloat(parameter, out db);
        Assert.Equal(0f, db, 3);
        // The other parameter reads as unset, so a slider writes only its own.
        Assert.False(s.mixer.GetFloat(other, out db));
    }
}
