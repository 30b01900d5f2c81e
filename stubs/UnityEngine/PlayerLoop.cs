// Stand-in for Unity's player loop, for hosts and tests; not part of Unity's API. Each frame
// advances Time, sets the keys pressed that frame, calls Update on every enabled MonoBehaviour,
// OnRenderImage on those of every enabled camera (the last one's destination is the screen), then
// OnGUI once for each queued input and once for Repaint, and keeps a record of what was drawn and
// which controls were shown.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>One draw: Target is null for the screen, else the render texture drawn into; Pass is null outside OnGUI.</summary>
    public sealed class DrawCall
    {
        public Texture Texture;
        public Rect Rect;
        public Rect SourceRect;
        public Color Color;
        public float Rotation;
        public RenderTexture Target;
        public EventType? Pass;
    }

    /// <summary>A label, button, slider or window shown in an OnGUI pass.</summary>
    public sealed class GuiControl
    {
        public GuiControl(string kind, string text, float value, float min, float max, Rect rect)
        {
            Kind = kind;
            Text = text;
            Value = value;
            Min = min;
            Max = max;
            Rect = rect;
        }

        public string Kind { get; }
        public string Text { get; }
        public float Value { get; }
        public float Min { get; }
        public float Max { get; }
        public Rect Rect { get; }
    }

    public static class PlayerLoop
    {
        public const float FrameTime = 1f / 60f;

        /// <summary>Every draw of the last frame, in order.</summary>
        public static readonly List<DrawCall> Draws = new List<DrawCall>();

        /// <summary>The controls of the last OnGUI pass, the Repaint pass, in order.</summary>
        public static readonly List<GuiControl> Controls = new List<GuiControl>();

        private static readonly List<KeyCode> PressedKeys = new List<KeyCode>();
        private static readonly List<Input> Queue = new List<Input>();

        internal static Input Pending;
        internal static bool Dragged;

        internal sealed class Input
        {
            public Event Event;
            public string Click;
            public float Value;
            public Vector2? Drag;
            public int Remaining;
        }

        /// <summary>Presses keys in the next frame, e.g. LeftControl and F7: all are down for Input, and the last is sent as a KeyDown event with the others as modifiers.</summary>
        public static void Press(params KeyCode[] keys)
        {
            PressedKeys.AddRange(keys);
            EventModifiers modifiers = EventModifiers.None;
            foreach (KeyCode key in keys.Take(keys.Length - 1))
            {
                if (key == KeyCode.LeftControl || key == KeyCode.RightControl) modifiers |= EventModifiers.Control;
                if (key == KeyCode.LeftShift || key == KeyCode.RightShift) modifiers |= EventModifiers.Shift;
                if (key == KeyCode.LeftAlt || key == KeyCode.RightAlt) modifiers |= EventModifiers.Alt;
                if (key == KeyCode.LeftApple || key == KeyCode.RightApple) modifiers |= EventModifiers.Command;
            }
            Queue.Add(new Input { Event = new Event { type = EventType.KeyDown, keyCode = keys[keys.Length - 1], modifiers = modifiers } });
        }

        /// <summary>Clicks, in the next frame, the n-th button (from 1) whose text holds the given text.</summary>
        public static void Click(string text, int nth = 1) =>
            Queue.Add(new Input { Event = new Event { type = EventType.MouseUp }, Click = text, Remaining = nth });

        /// <summary>Moves, in the next frame, the n-th slider (from 1) to a value.</summary>
        public static void Slide(int nth, float value) =>
            Queue.Add(new Input { Event = new Event { type = EventType.MouseDrag }, Value = value, Remaining = nth });

        /// <summary>Drags, in the next frame, a window by its drag area.</summary>
        public static void Drag(float dx, float dy) =>
            Queue.Add(new Input { Event = new Event { type = EventType.MouseDrag }, Drag = new Vector2(dx, dy) });

        public static void RunFrames(int count = 1)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        private static void RunFrame()
        {
            Draws.Clear();
            Time.Advance(FrameTime);
            UnityEngine.Input.Down.UnionWith(PressedKeys);
            PressedKeys.Clear();

            foreach (MonoBehaviour behaviour in Behaviours(GameObject.All)) Object.SendMessage(behaviour, "Update");

            foreach (Camera camera in GameObject.All.Select(o => o.GetComponent<Camera>()).Where(c => c != null && c.isActiveAndEnabled).ToArray())
            {
                // Image effects are chained: each renders into the next one's source, the last onto the screen.
                MonoBehaviour[] effects = Behaviours(new[] { camera.gameObject }).Where(b => Object.FindMessage(b, "OnRenderImage") != null).ToArray();
                var source = new RenderTexture(Screen.width, Screen.height);
                for (int i = 0; i < effects.Length; i++)
                {
                    RenderTexture destination = i == effects.Length - 1 ? null : new RenderTexture(Screen.width, Screen.height);
                    Object.SendMessage(effects[i], "OnRenderImage", source, destination);
                    source = destination;
                }
            }

            Queue.Add(new Input { Event = new Event { type = EventType.Repaint } });
            foreach (Input input in Queue)
            {
                Controls.Clear();
                Pending = input;
                Event.current = input.Event;
                foreach (MonoBehaviour behaviour in Behaviours(GameObject.All)) Object.SendMessage(behaviour, "OnGUI");
            }

            Queue.Clear();
            Pending = null;
            Event.current = null;
            UnityEngine.Input.Down.Clear();
        }

        private static MonoBehaviour[] Behaviours(IEnumerable<GameObject> objects) =>
            objects.SelectMany(o => o.Components).OfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled).ToArray();

        internal static void Record(Texture texture, Rect rect, Rect sourceRect, Color color, RenderTexture target)
        {
            Matrix4x4 matrix = GUI.matrix;
            Draws.Add(new DrawCall
            {
                Texture = texture,
                Rect = rect,
                SourceRect = sourceRect,
                Color = color,
                Rotation = (float)(System.Math.Atan2(matrix.m10, matrix.m00) * 180.0 / System.Math.PI),
                Target = target,
                Pass = Event.current?.type
            });
        }

        /// <summary>Shuts down as the game does: destroys every object, calling OnDestroy, then resets the clocks, input and screen.</summary>
        public static void Shutdown()
        {
            foreach (GameObject gameObject in GameObject.All.ToArray()) Object.Destroy(gameObject);
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Screen.width = 1920;
            Screen.height = 1080;
            GUI.matrix = Matrix4x4.identity;
            GUI.color = Color.white;
            PressedKeys.Clear();
            Queue.Clear();
            Draws.Clear();
            Controls.Clear();
        }
    }
}
