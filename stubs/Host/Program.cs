// Stand-in for the game and BepInEx's chainloader: loads the plugin from the Everbloom assembly as
// BepInEx does, builds the main camera and the hero the plugin looks for, and runs frames of
// 1/60 s on the stand-in player loop from commands typed one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using UnityEngine;

internal static class Program
{
    private const string Usage = "commands: frames [N] | press KEY[+KEY…] | click TEXT [N] | slide N VALUE | hero X Y [Z] | drag DX DY | screen W H | show | quit";

    private static void Main(string[] args)
    {
        string gameFolder = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
        Paths.ConfigPath = Path.Combine(gameFolder, "BepInEx", "config");

        // The chainloader adds every class marked [BepInPlugin] to its manager object, so Awake runs.
        Type pluginType = Assembly.Load("Everbloom").GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
        // Only the first type marked [BepInPlugin] in the Everbloom assembly gets added here.
        // BepInEx's chainloader instead loads every plugin class it finds in the plugins folder.
        new GameObject("BepInEx_Manager").AddComponent(pluginType);

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0f, 0f, -10f);
        var hero = new GameObject("Hero");
        hero.AddComponent<HeroController>();

        Console.WriteLine(Usage);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string rest = line.Trim().Substring(words[0].Length).Trim();
            try
            {
                switch (words[0])
                {
                    case "frames":
                        PlayerLoop.RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
                        break;
                    case "press":
                        PlayerLoop.Press(rest.Split('+').Select(k => Enum.Parse<KeyCode>(k.Trim(), true)).ToArray());
                        break;
                    case "click":
                        int last = rest.LastIndexOf(' ');
                        if (last > 0 && int.TryParse(rest.Substring(last + 1), out int nth)) PlayerLoop.Click(rest.Substring(0, last).Trim(), nth);
                        else PlayerLoop.Click(rest);
                        break;
                    case "slide":
                        PlayerLoop.Slide(int.Parse(words[1]), Number(words[2]));
                        break;
                    case "hero":
                        hero.transform.position = new Vector3(Number(words[1]), Number(words[2]), words.Length > 3 ? Number(words[3]) : 0f);
                        break;
                    case "drag":
                        PlayerLoop.Drag(Number(words[1]), Number(words[2]));
                        break;
                    case "screen":
                        // The screen size is set directly here, which Unity does not allow: its
                        // Screen.width and Screen.height are read-only, and a resolution change
                        // goes through Screen.SetResolution.
                        Screen.width = int.Parse(words[1]);
                        Screen.height = int.Parse(words[2]);
                        break;
                    case "show":
                        Show();
                        break;
                    case "quit":
                        PlayerLoop.Shutdown();
                        return;
                    default:
                        Console.WriteLine(Usage);
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
            {
                // A bad argument loses nothing: the session goes on and still saves at the end.
                Console.WriteLine($"{e.Message}\n{Usage}");
            }
        }
        PlayerLoop.Shutdown();
    }

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Prints the last frame's painted draws: each texture and target with its number of draws, one
    /// rect, colour and rotation, the number of distinct rotations and the rect that holds them all;
    /// then the controls.
    /// </summary>
    private static void Show()
    {
        Console.WriteLine(FormattableString.Invariant($"frame at {Time.unscaledTime:0.000} s, screen {Screen.width}x{Screen.height}"));
        foreach (var group in PlayerLoop.Draws.Where(d => d.Pass == null || d.Pass == EventType.Repaint).GroupBy(d => (d.Texture, d.Target, d.Pass)))
        {
            DrawCall first = group.First();
            Texture texture = first.Texture;
            string name = string.IsNullOrEmpty(texture?.name) ? $"{texture?.width}x{texture?.height} texture" : texture.name;
            string target = !(first.Target is null) ? " into a render texture" : first.Pass == null ? " onto the screen" : "";
            int rotations = group.Select(d => Math.Round(d.Rotation, 1)).Distinct().Count();
            string turns = rotations > 1 ? $" ({rotations} rotations)" : "";
            float left = group.Min(d => d.Rect.x), top = group.Min(d => d.Rect.y);
            var bounds = new Rect(left, top, group.Max(d => d.Rect.x + d.Rect.width) - left, group.Max(d => d.Rect.y + d.Rect.height) - top);
            string within = group.Count() > 1 ? $", all within {bounds}" : "";
            Console.WriteLine(FormattableString.Invariant($"  draw {name} x{group.Count()}{target}: {first.Rect} {first.Color} rot {first.Rotation:0.#}{turns}{within}"));
        }
        int slider = 0;
        for (int i = 0; i < PlayerLoop.Controls.Count; i++)
        {
            GuiControl control = PlayerLoop.Controls[i];
            string text = control.Kind == "slider"
                ? $"slider {++slider}: {control.Value.ToString("0.00", CultureInfo.InvariantCulture)} ({control.Min.ToString(CultureInfo.InvariantCulture)}..{control.Max.ToString(CultureInfo.InvariantCulture)})"
                : control.Kind == "window" ? $"window {control.Rect}" : $"{control.Kind} {control.Text}";
            Console.WriteLine($"  {i + 1,3}. {text}");
        }
    }
}
