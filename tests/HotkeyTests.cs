/*
 * Checks the plugin's key handling end to end through the PluginTest harness. Each test starts the
 * plugin with optional config overrides, drives it with simulated key presses and clicks, and
 * reads back the saved config file, the log and what was painted. The rules pinned here are that
 * values are clamped on load and that the toggle and menu keys never share a main key. Modifiers
 * must match exactly. Edits reach disk at the toggle key, on closing the window, or at once when
 * rebinding.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Everbloom.Tests
{
    /// <summary>Loading, the toggle key, the menu key and rebinding, with the key rules.</summary>
    public sealed class HotkeyTests : PluginTest
    {
        [Fact]
        public void Load_WritesAFreshConfigWithEveryDefaultAndLogsTheKeys()
        {
            Start();

            string[] lines = File.ReadAllLines(ConfigPath);
            // A fresh config holds 60 key = value entries; comment lines start with # and are left
            // out of the count.
            Assert.Equal(60, lines.Count(l => !l.StartsWith("#") && l.Contains(" = ")));
            Assert.Equal("false", Saved("General", "Enabled"));
            Assert.Equal("F8", Saved("General", "MenuKey"));
            Assert.Equal("F9", Saved("General", "ToggleKey"));
            Assert.Equal("95", Saved("Effects", "SnowflakeCount"));
            Assert.Equal("0.24", Saved("Warm Glow", "Radius"));
            Assert.Equal("0.4", Saved("Summer / Optical Distortion", "ProcessingScale"));
            Assert.Equal("0", Saved("Summer / Vignette", "Color"));
            Assert.Contains("Everbloom 1.1.4 initialized. F8 opens settings; F9 toggles effects.", Log);
            // With no scriptable pipeline set, loading logs no warning at all.
            Assert.DoesNotContain("Warning", Log);
        }

        [Fact]
        public void Load_WarnsWhenAScriptableRenderPipelineIsActive()
        {
            // Unity calls OnRenderImage only under the built-in pipeline, so assigning any
            // pipeline asset here must trigger the warning about the distortion's use of it.
            GraphicsSettings.currentRenderPipeline = new RenderPipelineAsset();

            Start();

            Assert.Contains("[Warning:Everbloom] Optical distortion uses OnRenderImage", Log);
        }

        [Fact]
        public void Load_KeepsSavedValuesClampedToTheirRanges()
        {
            // Out-of-range saved values are clamped and written back: SnowflakeCount 999 becomes
            // 300 and Vignette Color 7 becomes 3, while BlueTint 0.3 is in range and stays.
            Start("General/Enabled=true", "Winter / Snowfall/Enabled=true", "Effects/SnowflakeCount=999",
                "Effects/BlueTint=0.3", "Summer / Vignette/Color=7");
            Frames();

            // Each snowflake is painted with a 16-pixel-wide texture, so 300 such draws show that
            // the clamped count is also the one used.
            Assert.Equal(300, PaintedWith(null).Count(d => d.Texture.width == 16));
            Assert.Equal("300", Saved("Effects", "SnowflakeCount"));
            Assert.Equal("0.3", Saved("Effects", "BlueTint"));
            Assert.Equal("3", Saved("Summer / Vignette", "Color"));
            Assert.Equal("true", Saved("Winter / Snowfall", "Enabled"));
        }

        /// <summary>
        /// The clash is judged on the main key alone, so F9 + LeftControl still clashes with F9,
        /// and the moved toggle key drops its modifiers. It goes to its default F9 unless that is
        /// the menu key, in which case it goes to F10.
        /// </summary>
        [Theory]
        [InlineData("F8", "F8", "F9")]
        [InlineData("F9", "F9 + LeftControl", "F10")]
        public void Load_MovesAToggleKeyThatClashesWithTheMenuKey(string menu, string toggle, string moved)
        {
            Start("General/MenuKey=" + menu, "General/ToggleKey=" + toggle);

            Assert.Equal(menu, Saved("General", "MenuKey"));
            Assert.Equal(moved, Saved("General", "ToggleKey"));
        }

        [Fact]
        public void ToggleKey_TurnsBothSwitchesOnThenOffAndSaves()
        {
            // Cold Filter is on but the general switch is off, so nothing is painted until the
            // toggle key turns the general switch on.
            Start("Winter / Cold Filter/Enabled=true");
            Frames();
            Assert.Empty(Painted);

            Press(KeyCode.F9);

            Assert.Contains("Eternal Frost enabled (F9).", Log);
            // The toggle key saves immediately, without the window ever being opened.
            Assert.Equal("true", Saved("General", "Enabled"));
            Assert.Single(Painted);

            Press(KeyCode.F9);

            Assert.Contains("Eternal Frost disabled (F9).", Log);
            Assert.Equal("false", Saved("General", "Enabled"));
            Assert.Empty(Painted);
        }

        [Fact]
        public void ToggleKey_HonoursItsModifiers()
        {
            Start("General/ToggleKey=F7 + LeftControl");

            // Modifiers must match exactly: the bare key and the key with an extra Shift both do
            // nothing.
            Press(KeyCode.F7);
            Press(KeyCode.LeftShift, KeyCode.LeftControl, KeyCode.F7);
            Assert.DoesNotContain("Eternal Frost", Log);

            Press(KeyCode.LeftControl, KeyCode.F7);
            Assert.Contains("Eternal Frost enabled (F7 + LeftControl).", Log);
        }

        [Fact]
        public void MenuKey_OpensAndClosesTheWindowAndClosingSaves()
        {
            Start();
            Press(KeyCode.F8);
            Assert.NotNull(Window);

            // The card click flips Cold Filter on in memory only; disk keeps the default false
            // until the menu key closes the window.
            Click("ВЫКЛ");
            Assert.Equal("false", Saved("Winter / Cold Filter", "Enabled"));

            Press(KeyCode.F8);

            Assert.Null(Window);
            Assert.Equal("true", Saved("Winter / Cold Filter", "Enabled"));
        }

        [Fact]
        public void Rebinding_RecordsModifiersAndSavesAtOnce()
        {
            Start();
            Press(KeyCode.F8);
            Click("КЛАВИШИ");
            Assert.Contains("F8", Texts);
            Assert.Contains("F9", Texts);

            Click("F8");
            Assert.Contains("НАЖМИ КЛАВИШУ…", Texts);
            // Modifiers are recorded in a fixed order (Shift, Control, Alt, Apple), whatever order
            // they were pressed in, and the binding is saved without closing the window.
            Press(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.LeftAlt, KeyCode.LeftApple, KeyCode.F7);

            Assert.Equal("F7 + LeftShift + LeftControl + LeftAlt + LeftApple", Saved("General", "MenuKey"));
            Assert.Contains("F7 + LeftShift + LeftControl + LeftAlt + LeftApple   /   F9", Texts);
            // F8 is no longer the menu key, so pressing it leaves the window open.
            Press(KeyCode.F8);
            Assert.NotNull(Window);
        }

        /// <summary>
        /// The rows show the clash rule: the other key goes back to its default (menu F8, toggle
        /// F9), or to F10 when that default is the key just bound. The last row presses the current
        /// menu key, yet the window stays open because the binding press is consumed.
        /// </summary>
        [Theory]
        [InlineData(KeyCode.F8, "F10", "F8", KeyCode.F10, "F10", "F9")]
        [InlineData(KeyCode.F8, "F9", "F8", KeyCode.F9, "F9", "F10")]
        [InlineData(KeyCode.F7, "F9", "F9", KeyCode.F7, "F8", "F7")]
        [InlineData(KeyCode.F8, "F9", "F9", KeyCode.F8, "F10", "F8")]
        public void Rebinding_MovesTheOtherKeyOnAClashAndFiresNoHotkeyOnTheBindingPress(
            KeyCode menuKey, string toggleKey, string binding, KeyCode pressed, string menu, string toggle)
        {
            Start("General/MenuKey=" + menuKey, "General/ToggleKey=" + toggleKey);
            Press(menuKey);
            Click("КЛАВИШИ");
            Click(binding);

            Press(pressed);

            Assert.Equal(menu, Saved("General", "MenuKey"));
            Assert.Equal(toggle, Saved("General", "ToggleKey"));
            Assert.DoesNotContain("Eternal Frost", Log);
            Assert.NotNull(Window);
        }

        [Fact]
        public void Rebinding_IgnoresALoneModifierAndEscapeOrClosingCancels()
        {
            Start();
            Press(KeyCode.F8);
            Click("КЛАВИШИ");
            Click("F9");

            // A lone modifier is not a binding, so capture keeps waiting.
            Press(KeyCode.LeftShift);
            Assert.Contains("НАЖМИ КЛАВИШУ…", Texts);

            // Escape cancels capture and leaves the key unchanged, and F9 still toggles
            // afterwards.
            Press(KeyCode.Escape);
            Assert.DoesNotContain("НАЖМИ КЛАВИШУ…", Texts);
            Assert.Equal("F9", Saved("General", "ToggleKey"));
            Press(KeyCode.F9);
            Assert.Contains("Eternal Frost enabled (F9).", Log);

            Click("F9");
            // Closing the window with × during capture also cancels it. F8 then opens the window
            // instead of being captured, and the menu key stays F8.
            Click("×");
            Press(KeyCode.F8);
            Assert.NotNull(Window);
            Assert.Equal("F8", Saved("General", "MenuKey"));
        }
    }
}
