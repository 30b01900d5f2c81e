/*
 * Opens the settings window through the menu key and checks its layout and controls by reading the
 * recorded GUI controls in the order they were emitted. Section numbers and titles are picked out
 * of that stream to check which sections each season tab shows, and in what order, which depends
 * on screen width. Card edits change only in-memory entries and the live effects. Disk keeps the
 * old values until a save point.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Everbloom.Tests
{
    /// <summary>The settings window, its setting cards, the vignette colour and the master and close buttons.</summary>
    public sealed class SettingsWindowTests : PluginTest
    {
        /// <summary>Section numbers in the order the window shows them; a section's title follows its number.</summary>
        private static string[] Sections() =>
            PlayerLoop.Controls.Select(c => c.Text).Where(t => Regex.IsMatch(t, @"^0\d$")).ToArray();

        /// <summary>
        /// Each two-digit number is paired with the text of the next control, which is its title.
        /// </summary>
        private static string[] SectionTitles() =>
            PlayerLoop.Controls.Select((c, i) => Regex.IsMatch(c.Text, @"^0\d$") ? PlayerLoop.Controls[i + 1].Text : null)
                .Where(t => t != null).ToArray();

        [Fact]
        public void Window_ShowsHeaderTabsAndEachTabsOwnSections()
        {
            Start();
            Press(KeyCode.F8);

            // At 1920x1080 the 1180-wide window is centred, x = (1920 − 1180) / 2 = 370, with 50
            // pixels above and below, so its height is 1080 − 100 = 980.
            Assert.Equal((370f, 50f, 1180f, 980f), (Window.Rect.x, Window.Rect.y, Window.Rect.width, Window.Rect.height));
            Assert.Contains("ВЫКЛЮЧЕН", Texts);
            Assert.Contains("BUILD  1.1.4", Texts);
            // The first four buttons are the season tabs, and the first tab's sections show before
            // any tab is clicked.
            Assert.Equal(new[] { "❄  ЗИМА", "☀  ЛЕТО", "≈  ПОД ВОДОЙ", "✿  ЯПОНИЯ" },
                PlayerLoop.Controls.Where(c => c.Kind == "button").Take(4).Select(c => c.Text));
            Assert.Equal(new[] { "ХОЛОДНЫЙ ФИЛЬТР", "СНЕГОПАД", "ТЁПЛЫЙ СВЕТ" }, SectionTitles());

            Click("ЛЕТО");
            Assert.Equal(new[] { "ЖЁЛТЫЙ ФИЛЬТР", "КРАСНЫЙ ФИЛЬТР", "ПЕСЧАНАЯ МЕТЕЛЬ", "ВИНЬЕТКА", "МИРАЖ / МАРЕВО", "ОПТИЧЕСКОЕ ИСКАЖЕНИЕ" }, SectionTitles());

            Click("ПОД ВОДОЙ");
            Assert.Equal(new[] { "СИНИЙ ПОДВОДНЫЙ ФИЛЬТР", "БЕЛЫЙ СВЕТ ИГРОКА", "ЧЁРНАЯ ВИНЬЕТКА", "ВСПЛЫВАЮЩИЕ ПУЗЫРЬКИ" }, SectionTitles());

            Click("ЯПОНИЯ");
            Assert.Equal(new[] { "РОЗОВЫЙ ФИЛЬТР", "ЛЕПЕСТКИ САКУРЫ", "РОЗОВАЯ ВИНЬЕТКА", "ХОТАРУ — СВЕТЛЯЧКИ" }, SectionTitles());
        }

        /// <summary>
        /// The column count follows the screen width: three at 1920, two at 900 and one at 800.
        /// Only with a single column does the emission order match the numbering.
        /// </summary>
        [Theory]
        [InlineData(1920, "01 02 06 03 04 05")]
        [InlineData(900, "01 02 04 03 05 06")]
        [InlineData(800, "01 02 03 04 05 06")]
        public void Window_LaysOutOneToThreeColumnsByWidth(int screenWidth, string order)
        {
            Screen.width = screenWidth;
            Start();
            Press(KeyCode.F8);

            Click("ЛЕТО");

            Assert.Equal(order, string.Join(" ", Sections()));
        }

        [Fact]
        public void Window_IsKeptOnScreenAfterADragAndRecentredOnANewResolution()
        {
            Start();
            Press(KeyCode.F8);

            // A drag far past the corner is clamped so the window ends 8 pixels inside the screen:
            // 1920 − 1180 − 8 = 732 and 1080 − 980 − 8 = 92.
            PlayerLoop.Drag(2000f, 2000f);
            Frames();
            Assert.Equal((732f, 92f), (Window.Rect.x, Window.Rect.y));

            // A new resolution recentres the window, x = (1280 − 1180) / 2 = 50, and shrinks its
            // height to 720 − 2 × 14 = 692.
            Screen.width = 1280;
            Screen.height = 720;
            Frames();
            Assert.Equal((50f, 14f, 1180f, 692f), (Window.Rect.x, Window.Rect.y, Window.Rect.width, Window.Rect.height));
        }

        [Fact]
        public void Cards_ChangeEntriesInMemoryAndCountSlidersRebuildParticles()
        {
            Start("General/Enabled=true", "Winter / Snowfall/Enabled=true");
            Press(KeyCode.F8);

            Click("ВЫКЛ");
            Slide(1, 0.4f);
            // The count slider rounds to a whole number, so 10.4 gives 10 snowflakes, and the
            // particles are rebuilt without a restart.
            Slide(2, 10.4f);
            Frames();

            Assert.Equal("✓  ВКЛ", PlayerLoop.Controls.First(c => c.Text.Contains("ВКЛ")).Text);
            Assert.Contains("0.40", Texts);
            Assert.Contains("10", Texts);
            // The tint is drawn in the Cold Filter colour, with an alpha between 0.84 and 1 times
            // the 0.40 slider value.
            DrawCall tint = Painted.First();
            AssertColor(0.48f, 0.78f, 1f, tint.Color.a, tint.Color);
            Assert.InRange(tint.Color.a, 0.4f * 0.84f, 0.4f);
            Assert.Equal(10, Painted.Count(d => d.Texture.width == 16));
            // None of these edits has reached disk yet.
            Assert.Equal("false", Saved("Winter / Cold Filter", "Enabled"));
            Assert.Equal("0.18", Saved("Effects", "BlueTint"));
            Assert.Equal("95", Saved("Effects", "SnowflakeCount"));
        }

        [Fact]
        public void VignetteColour_ButtonSetsTheEntryAndTheVignetteDrawsInIt()
        {
            Start("General/Enabled=true", "Summer / Vignette/Enabled=true");
            Press(KeyCode.F8);
            Click("ЛЕТО");

            // Choosing a colour marks it with ✓ and the others with ○ and repaints the vignette in
            // that colour. It stores index 2, which is written when the menu key closes the
            // window.
            Click("ЖЁЛТАЯ");

            Assert.Contains("✓  ЖЁЛТАЯ", Texts);
            Assert.Contains("○  ТЁМНАЯ", Texts);
            AssertColor(0.86f, 0.58f, 0.16f, 0.42f, Painted.First().Color);
            Press(KeyCode.F8);
            Assert.Equal("2", Saved("Summer / Vignette", "Color"));
        }

        [Fact]
        public void MasterButton_SetsBothSwitchesAndTheCloseButtonSaves()
        {
            Start("Winter / Cold Filter/Enabled=true");
            Press(KeyCode.F8);

            // The master buttons set the general switch and save at once. The painted count rises
            // to 2 when switched on and falls back to 1 when switched off.
            Click("ВКЛ. ВЫБРАННОЕ");
            Assert.Contains("АКТИВЕН", Texts);
            Assert.Equal("true", Saved("General", "Enabled"));
            Assert.Equal(2, Painted.Count);

            Click("ВЫКЛ. ВСЁ");
            Assert.Contains("ВЫКЛЮЧЕН", Texts);
            Assert.Equal("false", Saved("General", "Enabled"));
            Assert.Single(Painted);

            Slide(1, 0.3f);
            // The × button closes the window and saves, just as the menu key does.
            Click("×");
            Assert.Null(Window);
            Assert.Equal("0.3", Saved("Effects", "BlueTint"));
        }

        [Theory]
        [InlineData("toggle key")]
        [InlineData("master button")]
        [InlineData("rebinding")]
        public void Settings_ReachDiskOnlyAtASavePoint(string savePoint)
        {
            Start();
            Press(KeyCode.F8);
            Slide(1, 0.4f);
            Click("ВЫКЛ");
            // Three frames pass without a save, so disk keeps the defaults 0.18 and false.
            Frames(3);
            Assert.Equal("0.18", Saved("Effects", "BlueTint"));

            if (savePoint == "toggle key") Press(KeyCode.F9);
            if (savePoint == "master button") Click("ВКЛ. ВЫБРАННОЕ");
            if (savePoint == "rebinding")
            {
                Click("КЛАВИШИ");
                Click("F9");
                Press(KeyCode.F10);
            }

            // Each save point writes every pending in-memory edit, not just its own setting.
            Assert.Equal("0.4", Saved("Effects", "BlueTint"));
            Assert.Equal("true", Saved("Winter / Cold Filter", "Enabled"));
        }
    }
}
