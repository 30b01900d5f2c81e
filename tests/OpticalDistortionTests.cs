/*
 * Runs the optical distortion component on the simulated main camera and inspects the recorded
 * draw calls. With the effect on, each frame first copies the full 1920x1080 frame to the screen.
 * It then draws horizontal strips from a downscaled copy over the bottom band, each sampled with a
 * small sideways offset that changes from frame to frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Everbloom.Tests
{
    /// <summary>ScreenSpaceOpticalDistortion on the main camera, as the plugin runs it.</summary>
    public sealed class OpticalDistortionTests : PluginTest
    {
        /// <summary>The strips drawn outside OnGUI from the copy made at the processing scale (0.4 of 1920x1080).</summary>
        private static List<DrawCall> Strips() =>
            PlayerLoop.Draws.Where(d => d.Pass == null && d.Texture.width == 768 && d.Texture.height == 432).ToList();

        [Fact]
        public void Distortion_DisplacesOnlyTheBottomBandOfTheRenderedFrame()
        {
            Start("General/Enabled=true", "Summer / Optical Distortion/Enabled=true");
            Frames();
            var distortion = CameraObject.GetComponent<ScreenSpaceOpticalDistortion>();
            List<DrawCall> strips = Strips();

            Assert.True(distortion.enabled);
            // After drawing, the screen must again be the active render target.
            Assert.Null(RenderTexture.active);
            Assert.Equal((null, 1920f, 1080f), (PlayerLoop.Draws[0].Target, PlayerLoop.Draws[0].Rect.width, PlayerLoop.Draws[0].Rect.height));
            Assert.True(strips.Count > 20);
            // Screen rects count from the top: the strips lie in the bottom band and cover it once.
            Assert.All(strips, s => Assert.True(s.Target is null && s.Rect.y >= 1080f * (1f - 0.55f) - 0.01f && s.Rect.height > 0f && s.Rect.y + s.Rect.height <= 1080f));
            List<Rect> band = strips.Select(s => s.Rect).OrderBy(r => r.y).ToList();
            // The band starts at 1080 × (1 − 0.55) = 486, and the strips tile it without gaps or
            // overlaps down to 1080.
            Assert.Equal(1080f * (1f - 0.55f), band[0].y, 0.01f);
            Assert.All(band.Zip(band.Skip(1)), pair => Assert.Equal(pair.First.y + pair.First.height, pair.Second.y, 0.01f));
            Assert.Equal(1080f, band[band.Count - 1].y + band[band.Count - 1].height, 0.01f);
            Assert.Contains(strips, s => s.SourceRect.x != 0f);
            // Source offsets are in texture coordinates and stay within 0.45 × 0.02 = 0.009 either
            // way.
            Assert.All(strips, s => Assert.InRange(Math.Abs(s.SourceRect.x), 0f, 0.45f * 0.02f));
            Frames();
            // The offsets differ between frames, so the distortion moves over time.
            Assert.NotEqual(strips.Select(s => s.SourceRect.x), Strips().Select(s => s.SourceRect.x));

            // The toggle key turns the general switch off, which disables the component and stops
            // all strip draws.
            Press(KeyCode.F9);
            Assert.False(distortion.enabled);
            Assert.DoesNotContain(PlayerLoop.Draws, d => d.Pass == null);
        }

        [Fact]
        public void Distortion_AtStrengthZeroOnlyCopiesTheFrame()
        {
            CameraObject.AddComponent<ScreenSpaceOpticalDistortion>().SetParameters(0f, 1f, 1f, 0.55f, 0.4f);

            Frames();

            // With 0 as the first parameter no strips are drawn, and the single draw is the
            // full-size copy, so the frame still reaches the screen.
            DrawCall copy = Assert.Single(PlayerLoop.Draws);
            Assert.Equal((1920f, 1080f), (copy.Rect.width, copy.Rect.height));
        }

        [Fact]
        public void Distortion_FollowsANewMainCamera()
        {
            Start("General/Enabled=true", "Summer / Optical Distortion/Enabled=true");
            Frames();
            var first = CameraObject.GetComponent<ScreenSpaceOpticalDistortion>();

            // Disabling the old camera and tagging a new one MainCamera moves the effect. The old
            // component is destroyed, which Unity's == against null reports, and the new camera
            // gets an enabled one.
            CameraObject.GetComponent<Camera>().enabled = false;
            var next = new GameObject("Next Camera") { tag = "MainCamera" };
            next.AddComponent<Camera>();
            Frames();

            Assert.True(first == null);
            Assert.True(next.GetComponent<ScreenSpaceOpticalDistortion>().enabled);
            Assert.NotEmpty(Strips());
        }

        [Fact]
        public void Distortion_AlreadyOnTheCameraIsReusedAndOnlyDisabledAtShutdown()
        {
            var found = CameraObject.AddComponent<ScreenSpaceOpticalDistortion>();
            Start("General/Enabled=true", "Summer / Optical Distortion/Enabled=true");
            Frames();

            // Only one downscaled copy is drawn, so the existing component was used rather than a
            // second one added.
            Assert.Single(PlayerLoop.Draws, d => d.Rect.width == 768);
            Assert.True(found.enabled);

            // Destroying the plugin disables a component it did not add but leaves it on the
            // camera.
            UnityEngine.Object.Destroy(PluginObject);

            Assert.True(found != null);
            Assert.False(found.enabled);
        }
    }
}
