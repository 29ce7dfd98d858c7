/*
 * Checks the colour helpers, the game counter, the action button and the sound debug panel against
 * fixed expectations. The colour test compares HSV and RGB conversions with hand-worked values,
 * then round-trips a sweep of hues. The counter test builds its own objects on a reset runtime and
 * steps frames by hand. The other two start a full Game and drive it with text commands, reading
 * state back through singletons and printed log lines.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the debug panels, button controls and screen effects rest on.</summary>
public class EffectsTests
{
    /// <summary>
    /// Floats are compared within 0.001 either way, so conversion rounding does not fail the
    /// checks.
    /// </summary>
    static void Near(float expected, float actual) { Assert.InRange(actual, expected - 1e-3f, expected + 1e-3f); }

    [Fact]
    public void ColorConversionsGiveKnownValuesAndRoundTrip()
    {
        // Hue 30 lies halfway through the first 60-degree sector, so green is 30 / 60 = 0.5 while
        // red stays full and blue stays empty.
        Color orange = UtilityColor.HSVToRGB(30, 1, 1, 1);
        Near(1, orange.r); Near(0.5f, orange.g); Near(0, orange.b);
        Color pink = UtilityColor.HSVToRGB(-30, 2, 1, 0.5f); // hue wraps to 330, saturation clamps to 1
        Near(1, pink.r); Near(0, pink.g); Near(0.5f, pink.b); Near(0.5f, pink.a);
        Near(330, UtilityColor.RGBToHSV(1, 0, 0.5f, 1).r);
        // A grey has equal channels, so its maximum equals its minimum and saturation must come
        // out as exactly 0, not merely near it.
        Assert.Equal(0f, UtilityColor.RGBToHSV(0.4f, 0.4f, 0.4f, 1).g);
        // Takes 24 hues, 0 to 345 in steps of 15, at saturation 0.75 and value 0.5, and expects
        // each to come back unchanged after going to RGB and back.
        for (int hue = 0; hue < 360; hue += 15)
        {
            Color rgb = UtilityColor.HSVToRGB(hue, 0.75f, 0.5f, 1);
            Color hsv = UtilityColor.RGBToHSV(rgb.r, rgb.g, rgb.b, rgb.a);
            Near(hue, hsv.r); Near(0.75f, hsv.g); Near(0.5f, hsv.b);
        }
        Assert.Equal(178, UtilityColor.BrightColor(0.5f, new Color32(0x66, 0x66, 0xff, 0xff)).r);
    }

    [Fact]
    public void TotalGameNumCountsUpFromItsBaseAndNeverBack()
    {
        // The runtime is reset before building the objects and again before the asserts, so a
        // failing assert does not leave this scene behind for later tests.
        Runtime.Reset();
        var counter = new GameObject("TotalGameNum");
        var label = new GameObject("TotalGameNumLabel").AddComponent<UILabel>();
        label.transform.parent = counter.transform;
        counter.AddComponent<TotalGameNum>();
        TotalGameNum.Reset();
        TotalGameNum.SetTotalGame(1000, 5f);
        var shown = new List<int>();
        for (int frame = 0; frame < 600; frame++)
        {
            if (frame == 300) TotalGameNum.SetTotalGame(900, 5f); // a lower report does not take the count back
            Runtime.Frame(Program.FrameTime);
            // The label reads "games " plus the number, which may have thousands separators in the
            // current culture; for example "games 1,000" parses to 1000.
            shown.Add(int.Parse(label.text.Substring("games ".Length), NumberStyles.AllowThousands, CultureInfo.CurrentCulture));
        }
        Runtime.Reset();
        Assert.Equal(1000, shown[0]);
        // On failure the message lists every 30th shown value, so the shape of the count over time
        // can be read.
        Assert.True(shown.Last() > shown[299] && shown[299] > 1000, string.Join(",", shown.Where((n, i) => i % 30 == 0)));
        for (int i = 1; i < shown.Count; i++) Assert.True(shown[i] >= shown[i - 1], "went back at frame " + i);
    }

    [Fact]
    public void ActionButtonPressSetsTheRayState()
    {
        using (var game = new Game())
        {
            var button = GameObject.Find("ActionButton").GetComponent<UIActionBtn>();
            UIManager.instance.RayActive = UIManager.RAY_ACTIVE_STATE.Inactive;
            game.Do("press ActionButton");
            Assert.Equal(UIManager.RAY_ACTIVE_STATE.Momentary, UIManager.instance.RayActive);

            button.repeat = true; // a repeating button holds the ray while it is active
            game.Do("press ActionButton");
            Assert.Equal(UIManager.RAY_ACTIVE_STATE.Constant, UIManager.instance.RayActive);

            button.repeat = false;
            button.controlIsEnabled = false; // a disabled button leaves it alone
            UIManager.instance.RayActive = UIManager.RAY_ACTIVE_STATE.Inactive;
            game.Do("press ActionButton");
            Assert.Equal(UIManager.RAY_ACTIVE_STATE.Inactive, UIManager.instance.RayActive);
        }
    }

    [Fact]
    public void SoundDebugButtonsPlayTheLoseVoices()
    {
        using (var game = new Game())
        {
            // On the 640 by 960 screen, 0.15625 × 640 = 100 and (1 − 0.8958) × 960 ≈ 100, which is
            // the GUI point in the comment.
            game.Do("tap 0.15625 0.8958"); // easy_lose, GUI (100, 100): the downloaded voice, or the bundled one after a second
            game.Until(() => game.Saw("[sound] lose_easy_") || game.Saw("[sound] 04"), 5);
            game.Do("tap 0.625 0.8958"); // hard_lose, GUI (400, 100)
            game.Until(() => game.Saw("[sound] lose_hard_") || game.Saw("[sound] 06"), 5);
            // The normal-lose voice must never sound, since its button was not tapped.
            Assert.False(game.Saw("[sound] lose_normal_") || game.Saw("[sound] 05"));
        }
    }
}
