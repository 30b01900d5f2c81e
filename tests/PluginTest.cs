using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using Everbloom;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

// The stand-in engine is one world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game's hero as the plugin finds it, by reflection on a static instance.</summary>
public class HeroController : MonoBehaviour
{
    public static HeroController instance;
}

namespace Everbloom.Tests
{
    /// <summary>
    /// Starts the plugin as BepInEx does, on a fresh stand-in world with a main camera at z = -10
    /// (the hero at the origin shows at 960, 520.56 on the 1920x1080 screen), and reads what a user
    /// sees: the Repaint draws, the window's controls, the saved config and the log.
    /// </summary>
    public abstract class PluginTest : IDisposable
    {
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _log = new StringWriter();
        private readonly string _configFolder = Path.Combine(Path.GetTempPath(), "everbloom-" + Guid.NewGuid());
        protected readonly GameObject CameraObject;
        protected GameObject PluginObject;

        protected PluginTest()
        {
            PlayerLoop.Shutdown();
            HeroController.instance = null;
            GraphicsSettings.currentRenderPipeline = null;
            Paths.ConfigPath = _configFolder;
            Console.SetOut(_log);
            CameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
            CameraObject.AddComponent<Camera>();
            CameraObject.transform.position = new Vector3(0f, 0f, -10f);
        }

        public void Dispose()
        {
            PlayerLoop.Shutdown();
            Console.SetOut(_console);
            if (Directory.Exists(_configFolder)) Directory.Delete(_configFolder, true);
        }

        protected string Log => _log.ToString();
        protected string ConfigPath => Path.Combine(_configFolder, EverbloomPlugin.PluginGuid + ".cfg");

        /// <summary>Saves a config file as a user would have it, e.g. "General/Enabled=true" (none: no file), then loads the plugin.</summary>
        protected void Start(params string[] settings)
        {
            Directory.CreateDirectory(_configFolder);
            if (settings.Length > 0) File.WriteAllLines(ConfigPath, settings.Select(s => s.Split('/', '='))
                .SelectMany(s => new[] { "[" + string.Join("/", s.Take(s.Length - 2)) + "]", s[s.Length - 2] + " = " + s[s.Length - 1] }));
            PluginObject = new GameObject("BepInEx_Manager");
            PluginObject.AddComponent<EverbloomPlugin>();
        }

        protected static GameObject Hero(float x = 0f, float y = 0f, float z = 0f)
        {
            var hero = new GameObject("Hero");
            HeroController.instance = hero.AddComponent<HeroController>();
            hero.transform.position = new Vector3(x, y, z);
            return hero;
        }

        /// <summary>The saved value of an entry, e.g. Saved("General", "Enabled").</summary>
        protected string Saved(string section, string key)
        {
            string current = null;
            foreach (string line in File.ReadAllLines(ConfigPath))
            {
                if (line.StartsWith("[")) current = line.Trim('[', ']');
                else if (current == section && line.StartsWith(key + " = ")) return line.Substring(key.Length + 3);
            }
            return null;
        }

        protected static void Frames(int count = 1) => PlayerLoop.RunFrames(count);

        protected static void Press(params KeyCode[] keys)
        {
            PlayerLoop.Press(keys);
            Frames();
        }

        protected static void Click(string text, int nth = 1)
        {
            PlayerLoop.Click(text, nth);
            Frames();
        }

        protected static void Slide(int nth, float value)
        {
            PlayerLoop.Slide(nth, value);
            Frames();
        }

        /// <summary>What was painted in the last frame's Repaint pass.</summary>
        protected static List<DrawCall> Painted => PlayerLoop.Draws.Where(d => d.Pass == EventType.Repaint).ToList();

        protected static List<DrawCall> PaintedWith(string textureName) => Painted.Where(d => d.Texture.name == textureName).ToList();

        protected static List<string> Texts => PlayerLoop.Controls.Select(c => c.Text).ToList();

        protected static GuiControl Window => PlayerLoop.Controls.SingleOrDefault(c => c.Kind == "window");

        protected static void AssertColor(float r, float g, float b, float a, Color actual)
        {
            Assert.Equal(new[] { r, g, b, a }, new[] { actual.r, actual.g, actual.b, actual.a }, new FloatComparer());
        }

        private sealed class FloatComparer : IEqualityComparer<float>
        {
            public bool Equals(float x, float y) => Math.Abs(x - y) < 0.002f;
            public int GetHashCode(float obj) => 0;
        }
    }
}
