using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Everbloom.Tests
{
    /// <summary>The Winter, Summer, Underwater and Japan effects, player tracking, the switches' gating and shutdown.</summary>
    public sealed class EffectTests : PluginTest
    {
        /// <summary>
        /// Compares only the rectangle's centre, within 0.01 pixels, so the check holds whatever
        /// size the draw has.
        /// </summary>
        private static void AssertCentredAt(float x, float y, DrawCall draw)
        {
            Assert.Equal(x, draw.Rect.center.x, 0.01f);
            Assert.Equal(y, draw.Rect.center.y, 0.01f);
        }

        /// <summary>
        /// Top-left corners of the matching draws in the order they were painted; callers zip two
        /// such lists, so each particle must keep its place in the draw order from frame to frame.
        /// </summary>
        private static List<Vector2> Positions(Func<DrawCall, bool> which) =>
            Painted.Where(which).Select(d => new Vector2(d.Rect.x, d.Rect.y)).ToList();

        /// <summary>
        /// Snowflakes are told apart by their unnamed 16-pixel-wide texture.
        /// </summary>
        private static bool Snow(DrawCall d) => d.Texture.width == 16;

        [Fact]
        public void Winter_DrawsPulsingColdTintFallingSnowAndWarmGlowAroundThePlayer()
        {
            Hero();
            Start("General/Enabled=true", "Winter / Cold Filter/Enabled=true", "Winter / Snowfall/Enabled=true", "Winter / Warm Glow/Enabled=true");
            Frames();
            // Painted builds a new list from the draw record on each read, so first keeps this
            // frame's draws after later frames replace the record.
            List<DrawCall> first = Painted;
            List<Vector2> flakes = Positions(Snow);
            Frames(60);

            DrawCall tint = first[0];
            Assert.Equal((0f, 0f, 1920f, 1080f), (tint.Rect.x, tint.Rect.y, tint.Rect.width, tint.Rect.height));
            AssertColor(0.48f, 0.78f, 1f, tint.Color.a, tint.Color);
            // The cold tint's alpha must lie between 0.18 × 0.84 ≈ 0.151 and 0.18, and must have
            // changed after the next 60 frames.
            Assert.InRange(tint.Color.a, 0.18f * 0.84f, 0.18f);
            Assert.NotEqual(tint.Color.a, Painted[0].Color.a);
            // The warm glow is two draws centred 0.18 world units above the hero at the origin:
            // with 108 pixels per unit, y = 540 − 0.18 × 108 = 520.56.
            Assert.Equal(518.4f, first[1].Rect.width, 0.01f);
            AssertCentredAt(960f, 520.56f, first[1]);
            AssertCentredAt(960f, 520.56f, first[2]);
            Assert.Equal(95, flakes.Count);
            // Screen y grows downward here, so a larger y means the flake fell; more than 85 of
            // the 95 must have, leaving room for flakes that wrap back to the top.
            Assert.True(flakes.Zip(Positions(Snow), (a, b) => b.y > a.y).Count(fell => fell) > 85);
        }

        [Fact]
        public void Summer_DrawsTintsVignetteHeatHazeBandAndSandstorm()
        {
            Start("General/Enabled=true", "Summer / Yellow Filter/Enabled=true", "Summer / Red Filter/Enabled=true",
                "Summer / Vignette/Enabled=true", "Summer / Heat Haze/Enabled=true", "Summer / Sandstorm/Enabled=true");
            Frames();
            List<DrawCall> painted = Painted;
            List<Vector2> grains = Positions(d => d.Texture.name == "FMF Sandstorm Streak");
            Frames(10);

            AssertColor(1f, 0.84f, 0.30f, 0.16f, painted[0].Color);
            AssertColor(0.92f, 0.20f, 0.13f, 0.10f, painted[1].Color);
            AssertColor(0.015f, 0.022f, 0.032f, 0.42f, painted[2].Color);
            // The heat haze band covers the lower 594 pixels, from y = 486 to the bottom edge at
            // 1080, with alpha 0.45 × 0.78.
            Assert.Equal((0f, 486f, 1920f, 594f), (painted[3].Rect.x, painted[3].Rect.y, painted[3].Rect.width, painted[3].Rect.height));
            AssertColor(1f, 0.82f, 0.54f, 0.45f * 0.78f, painted[3].Color);
            // Every draw after the two tints, the vignette and the haze band is sand: 240 streaks
            // whose heights lie between 1.2 × 1.5 and 2.8 × 1.5 pixels.
            List<DrawCall> sand = painted.Skip(4).ToList();
            Assert.Equal(240, sand.Count);
            Assert.All(sand, d => Assert.InRange(d.Rect.height, 1.2f * 1.5f, 2.8f * 1.5f));
            Assert.All(sand, d => Assert.InRange(d.Color.a, 0.01f, 0.72f));
            // Sand blows leftward: more than 200 of the 240 streaks must have a smaller x after 10
            // frames.
            Assert.True(grains.Zip(Positions(d => d.Texture.name == "FMF Sandstorm Streak"), (a, b) => b.x < a.x).Count(blown => blown) > 200);
        }

        [Fact]
        public void Underwater_DrawsBlueTintBlurredBubblesBlackVignetteAndPlayerLight()
        {
            Hero();
            Start("General/Enabled=true", "Underwater / Blue Filter/Enabled=true", "Underwater / Black Vignette/Enabled=true",
                "Underwater / Water Effect/Enabled=true", "Underwater / Water Effect/BubbleBlur=0.5", "Underwater / White Player Light/Enabled=true");
            Frames();
            List<DrawCall> painted = Painted;
            List<Vector2> bubbles = Positions(d => d.Texture.name == "FMF Underwater Bubble Ring");
            Frames(30);

            AssertColor(0.08f, 0.42f, 0.68f, 0.28f, painted[0].Color);
            // With BubbleBlur at 0.5 the test expects 28 soft-blur draws alongside the 28 rings.
            Assert.Equal(28, painted.Count(d => d.Texture.name == "FMF Underwater Bubble Soft Blur"));
            Assert.Equal(28, bubbles.Count);
            AssertColor(0.002f, 0.003f, 0.006f, 0.48f, painted.Single(d => d.Texture.name == "FMF Underwater Black Vignette").Color);
            List<DrawCall> light = painted.Where(d => d.Texture.name == "FMF Underwater White Player Light").ToList();
            // The player light's first draw is 432 pixels wide, and every draw of it is centred on
            // the hero's screen position.
            Assert.Equal(432f, light[0].Rect.width, 0.01f);
            Assert.All(light, d => AssertCentredAt(960f, 520.56f, d));
            // Rising bubbles have a shrinking y: more than 24 of 28 must have moved up after 30
            // frames.
            Assert.True(bubbles.Zip(Positions(d => d.Texture.name == "FMF Underwater Bubble Ring"), (a, b) => b.y < a.y).Count(rose => rose) > 24);
        }

        [Fact]
        public void Japan_DrawsPinkFilterFirefliesRotatedPetalsAndPinkVignette()
        {
            Start("General/Enabled=true", "Japan / Pink Filter/Enabled=true", "Japan / Sakura Petals/Enabled=true",
                "Japan / Pink Vignette/Enabled=true", "Japan / Hotaru Fireflies/Enabled=true");
            Frames();
            List<DrawCall> painted = Painted;

            AssertColor(1f, 0.60f, 0.75f, 0.14f, painted[0].Color);
            Assert.Equal(14, painted.Count(d => d.Texture.name == "FMF Sakura Hotaru Glow"));
            List<DrawCall> petals = painted.Where(d => d.Texture.name == "FMF Sakura Petal").ToList();
            Assert.Equal(85, petals.Count);
            // Rounding the petals' angles must still leave more than 40 distinct values among 85,
            // so they are not all drawn at one angle.
            Assert.True(petals.Select(d => Math.Round(d.Rotation)).Distinct().Count() > 40);
            Assert.Equal("FMF Sakura Plum Vignette", painted.Last().Texture.name);
            AssertColor(0.22f, 0.035f, 0.105f, 0.34f, painted.Last().Color);
        }

        [Fact]
        public void PlayerLights_FollowTheHeroAndAreDroppedBehindTheCameraOrFarOffScreen()
        {
            GameObject hero = Hero(2f, 1f);
            Start("General/Enabled=true", "Winter / Warm Glow/Enabled=true");
            Frames();
            // For the hero at (2, 1): x = 960 + 2 × 108 = 1176 and y = 1080 − 540 − (1 + 0.18) ×
            // 108 = 412.56.
            AssertCentredAt(960f + 216f, 1080f - 540f - 1.18f * 108f, Painted[0]);

            // At x = 25 the centre would be 960 + 25 × 108 = 3660, past the right edge, yet both
            // glow draws still appear; at x = 30 (4200) they are dropped.
            hero.transform.position = new Vector3(25f, 0f, 0f);
            Frames();
            Assert.Equal(2, Painted.Count);

            hero.transform.position = new Vector3(30f, 0f, 0f);
            Frames();
            Assert.Empty(Painted);

            // At z = −11 the hero is behind the camera at z = −10, and nothing is drawn.
            hero.transform.position = new Vector3(0f, 0f, -11f);
            Frames();
            Assert.Empty(Painted);
        }

        [Fact]
        public void PlayerLights_FallBackToTheObjectTaggedPlayer()
        {
            // HeroController.instance is left null by the test base, so the light must follow the
            // object tagged Player; at x = −1 it centres 108 pixels left of the middle.
            var knight = new GameObject("Knight") { tag = "Player" };
            knight.transform.position = new Vector3(-1f, 0f, 0f);
            Start("General/Enabled=true", "Underwater / White Player Light/Enabled=true");
            Frames();

            AssertCentredAt(960f - 108f, 520.56f, Painted[0]);
        }

        [Fact]
        public void Switches_GateEverythingAndParticlesFreezeWhileOff()
        {
            // Without General/Enabled nothing is drawn, even for effects that are enabled.
            Start("Winter / Cold Filter/Enabled=true", "Winter / Snowfall/Enabled=true");
            Frames(5);
            Assert.Empty(PlayerLoop.Draws);

            // F9 turns the overlays on; each Press also runs one frame.
            Press(KeyCode.F9);
            Frames(10);
            List<Vector2> flakes = Positions(Snow);
            Press(KeyCode.F9);
            Frames(60);
            Assert.Empty(PlayerLoop.Draws);

            Press(KeyCode.F9);
            // After 60 frames off and one frame back on, more than 90 flakes are within 5 pixels
            // of their earlier place, so particles do not advance while switched off.
            Assert.True(flakes.Zip(Positions(Snow), (a, b) => Math.Abs(b.y - a.y) < 5f).Count(still => still) > 90);
        }

        [Fact]
        public void Overlays_AreDrawnOncePerFrameOnRepaintInTheFixedOrder()
        {
            Hero();
            string[] effects =
            {
                "Winter / Cold Filter", "Winter / Snowfall", "Winter / Warm Glow", "Summer / Yellow Filter", "Summer / Red Filter",
                "Summer / Vignette", "Summer / Heat Haze", "Summer / Sandstorm", "Underwater / Blue Filter", "Underwater / Black Vignette",
                "Underwater / Water Effect", "Underwater / White Player Light", "Japan / Pink Filter", "Japan / Sakura Petals",
                "Japan / Pink Vignette", "Japan / Hotaru Fireflies"
            };
            Start(effects.Select(e => e + "/Enabled=true").Append("General/Enabled=true").ToArray());
            // The key press and the click add non-Repaint events to the frame, and none of them
            // may produce a draw.
            PlayerLoop.Press(KeyCode.A);
            PlayerLoop.Click("nothing");
            Frames();

            Assert.All(PlayerLoop.Draws, d => Assert.Equal(EventType.Repaint, d.Pass));
            Assert.Equal(3, Painted.TakeWhile(d => d.Texture.width == 1).Count());
            // Unnamed textures are labelled by size, and runs of one label are merged so each
            // layer appears once, in drawing order.
            List<string> draws = Painted.Select(d => d.Texture.name ?? $"{d.Texture.width}x{d.Texture.height}").ToList();
            string[] layers = draws.Where((layer, i) => i == 0 || layer != draws[i - 1]).ToArray();
            Assert.Equal(new[]
            {
                "1x1", "256x256", "512x256", "256x256", "16x16", "FMF Sandstorm Streak", "1x1", "FMF Underwater Bubble Ring",
                "FMF Underwater Black Vignette", "FMF Underwater White Player Light", "1x1", "FMF Sakura Hotaru Glow",
                "FMF Sakura Petal", "FMF Sakura Plum Vignette"
            }, layers);
        }

        [Fact]
        public void PetalRotation_DoesNotReachTheWindowDrawnAfterIt()
        {
            Start("General/Enabled=true", "Japan / Sakura Petals/Enabled=true", "Japan / Pink Vignette/Enabled=true");
            // F8 brings up the window, which is then drawn after the overlays in the same frame.
            Press(KeyCode.F8);

            Assert.Contains(Painted, d => d.Texture.name == "FMF Sakura Petal" && Math.Abs(d.Rotation) > 1f);
            Assert.Equal(0f, Painted.Single(d => d.Texture.name == "FMF Sakura Plum Vignette").Rotation, 0.001f);
            Assert.Equal(Window.Rect, Painted.Last().Rect);
            Assert.Equal(0f, Painted.Last().Rotation, 0.001f);
        }

        [Fact]
        public void ZeroTimeScale_FreezesSnowAndSandWhileBubblesPetalsAndFirefliesMove()
        {
            Start("General/Enabled=true", "Winter / Snowfall/Enabled=true", "Summer / Sandstorm/Enabled=true",
                "Underwater / Water Effect/Enabled=true", "Japan / Sakura Petals/Enabled=true", "Japan / Hotaru Fireflies/Enabled=true");
            Time.timeScale = 0f;
            Frames();
            // Groups draw centres by texture name, with the unnamed snow texture under "snow".
            Dictionary<string, List<Vector2>> before = Painted.GroupBy(d => d.Texture.name ?? "snow")
                .ToDictionary(g => g.Key, g => g.Select(d => d.Rect.center).ToList());
            Frames(30);

            foreach (KeyValuePair<string, List<Vector2>> layer in before)
            {
                List<Vector2> now = Painted.Where(d => (d.Texture.name ?? "snow") == layer.Key).Select(d => d.Rect.center).ToList();
                // With time scale 0, snow and sand must keep every centre, while bubbles, petals
                // and fireflies must move.
                bool frozen = layer.Key == "snow" || layer.Key == "FMF Sandstorm Streak";
                Assert.True(frozen == now.SequenceEqual(layer.Value), layer.Key);
            }
            // Exactly five layers must be captured, so a layer that draws nothing cannot pass
            // unchecked.
            Assert.Equal(5, before.Count);
        }

        [Fact]
        public void Vignette_IsRebuiltOnlyWhenItsRadiusMovesByMoreThanTwoThousandths()
        {
            Start("General/Enabled=true", "Summer / Vignette/Enabled=true");
            Press(KeyCode.F8);
            Click("ЛЕТО");
            var texture = (Texture2D)Painted[0].Texture;
            // GetPixels32 returns a copy, so built stays a snapshot of the first build.
            Color32[] built = texture.GetPixels32();

            Slide(8, 0.4815f);
            // The value beside the label is shown to two places, "0.48", while the texture stays
            // unchanged.
            Assert.Equal("0.48", Texts[Texts.IndexOf("Размер центра") + 1]);
            Assert.Equal(built, texture.GetPixels32());

            // Only 0.001 above the previous slide, yet a rebuild is expected, so the threshold is
            // measured from the radius the texture was last built with, which the 0.4815 step left
            // in place.
            Slide(8, 0.4825f);
            Assert.NotEqual(built, texture.GetPixels32());
        }

        [Fact]
        public void Shutdown_SavesRemovesItsDistortionComponentAndReleasesTextures()
        {
            Start("General/Enabled=true", "Summer / Optical Distortion/Enabled=true", "Winter / Snowfall/Enabled=true");
            Press(KeyCode.F8);
            // The first slider's value is what later appears under Effects/BlueTint.
            Slide(1, 0.3f);
            List<Texture> textures = Painted.Select(d => d.Texture).Distinct().ToList();
            Assert.NotNull(CameraObject.GetComponent<ScreenSpaceOpticalDistortion>());

            // Destroying the plugin's object shuts it down; the checks below read the saved file,
            // the camera and the textures afterwards.
            UnityEngine.Object.Destroy(PluginObject);

            Assert.Equal("0.3", Saved("Effects", "BlueTint"));
            Assert.Null(CameraObject.GetComponent<ScreenSpaceOpticalDistortion>());
            Assert.Equal(2, textures.Count);
            // Each of the two painted textures must compare equal to null once released, relying
            // on Object equality reporting destroyed objects as null.
            Assert.All(textures, t => Assert.True(t == null));
        }
    }
}
