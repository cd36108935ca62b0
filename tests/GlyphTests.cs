/*
 * Checks a stone of glyphs. Built from a text, it holds a lit set and a dark set of equal size,
 * which show one by one while the player stands in its trigger and hide afterwards. Shown counts
 * the active children of a set. The theory builds stones from strings and checks glyph counts and
 * line layout.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GlyphTests
{
    static int Shown(Transform glyphs) { return glyphs.Cast<Transform>().Count(t => t.gameObject.activeSelf); }

    // Level_1's stone reads "follow the light": the glyphs show one by one while the player stands in its trigger, fade after.
    [Fact]
    public void GlyphsShowWhileThePlayerReadsAndHideAfter()
    {
        Play.Level(2, 240);
        GameObject stone = GameObject.Find("glyphs");
        Transform lit = stone.transform.GetChild(0), dark = stone.transform.GetChild(1);
        Assert.Equal(14, lit.childCount);
        Assert.Equal(14, dark.childCount);
        Assert.Equal("sprite5", lit.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(0, Shown(lit));
        LineRenderer outline = stone.GetComponent<LineRenderer>();
        // The outline is a closed loop of five points, the last repeating the first, running from
        // 11.8 high down to 2.2.
        Assert.Equal(outline.GetPosition(0), outline.GetPosition(4));
        Assert.Equal(11.8f, outline.GetPosition(0).y, 2);
        Assert.Equal(2.2f, outline.GetPosition(2).y, 2);

        Play.Input(10, -1, -1);
        Play.Input(20, -0.5f, -0.5f);
        Play.Input(40, -0.3f, -0.3f);
        // Partway through reading, some glyphs show but not all 14.
        Assert.InRange(Shown(lit), 1, 13);
        Play.Input(40);
        Assert.Equal(14, Shown(lit));
        Assert.Equal(14, Shown(dark));
        float alpha = lit.GetChild(0).GetComponent<Renderer>().material.color.a;
        Assert.InRange(alpha, 0.2f, 0.6f);
        Assert.NotEqual(-20f, stone.transform.position.x, 2);

        // Walking away keeps all 14 shown for 40 steps, and within 160 more both sets are hidden.
        Play.Input(40, 1, 1);
        Assert.Equal(14, Shown(lit));
        Play.Input(160);
        Assert.Equal(0, Shown(lit));
        Assert.Equal(0, Shown(dark));
    }

    [Theory]
    [InlineData("abcdefghijkl", 12, 3)]
    [InlineData("ab cd", 4, 1)]
    public void LettersMakeGlyphPairsInLinesOfFive(string text, int glyphs, int lines)
    {
        Scenes.Start(2);
        GameObject stone = null;
        Host.Build(() => stone = Scenes.Glyph(new Vector3(0, 0, -60), text));
        Host.Step(1);
        Transform lit = stone.transform.GetChild(0);
        Assert.Equal(glyphs, lit.childCount);
        Assert.Equal(glyphs, stone.transform.GetChild(1).childCount);
        float[] ys = lit.Cast<Transform>().Select(t => t.position.y).Distinct().ToArray();
        Assert.Equal(lines, ys.Length);
        // Lines are 2 apart. Twelve letters make lines of 5, 5 and 2, spanning 4. In "ab cd" the
        // space makes no glyph, leaving 4 glyphs on one line.
        Assert.Equal(2 * (lines - 1), ys.Max() - ys.Min(), 3);
    }
}
