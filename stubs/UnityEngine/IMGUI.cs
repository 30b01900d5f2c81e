// Stand-in for Unity's immediate-mode GUI, with no layout engine and no rasteriser: each call is
// written to the stand-in PlayerLoop's record (draws with rect, colour and rotation; labels,
// buttons, sliders and windows in order), and a click, slider move or drag queued on the
// PlayerLoop is answered in its own OnGUI pass.
using System;

namespace UnityEngine
{
    public sealed class Event
    {
        public static Event current { get; set; }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public EventModifiers modifiers { get; set; }
    }

    public sealed class GUIContent
    {
        public static readonly GUIContent none = new GUIContent();
    }

    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal.background = other.normal.background;
            normal.textColor = other.normal.textColor;
            hover.background = other.hover.background;
            hover.textColor = other.hover.textColor;
            active.background = other.active.background;
            active.textColor = other.active.textColor;
            focused.background = other.focused.background;
            focused.textColor = other.focused.textColor;
            padding = other.padding;
            border = other.border;
            margin = other.margin;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
        }

        public GUIStyleState normal { get; } = new GUIStyleState();
        public GUIStyleState hover { get; } = new GUIStyleState();
        public GUIStyleState active { get; } = new GUIStyleState();
        public GUIStyleState focused { get; } = new GUIStyleState();
        public RectOffset padding { get; set; }
        public RectOffset border { get; set; }
        public RectOffset margin { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle window { get; set; } = new GUIStyle();
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle();
        public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin { get; set; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawTexture(Rect position, Texture image) =>
            DrawTexture(position, image, ScaleMode.StretchToFill, true);

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) =>
            PlayerLoop.Record(image, position, new Rect(0, 0, 1, 1), color, null);

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) =>
            PlayerLoop.Record(image, position, texCoords, color, null);

        /// <summary>Draws the window's background, runs its function at once and returns its rect, moved by a queued drag.</summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style)
        {
            PlayerLoop.Record(style.normal.background, clientRect, new Rect(0, 0, 1, 1), color, null);
            PlayerLoop.Controls.Add(new GuiControl("window", "", 0f, 0f, 0f, clientRect));
            PlayerLoop.Dragged = false;
            func(id);
            if (!PlayerLoop.Dragged) return clientRect;
            Vector2 drag = PlayerLoop.Pending.Drag.Value;
            return new Rect(clientRect.x + drag.x, clientRect.y + drag.y, clientRect.width, clientRect.height);
        }

        public static void DragWindow(Rect position) => PlayerLoop.Dragged = PlayerLoop.Pending?.Drag != null;
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            float radians = angle * Mathf.PI / 180f;
            float cos = Mathf.Cos(radians);
            float sin = Mathf.Sin(radians);
            var rotation = new Matrix4x4
            {
                m00 = cos,
                m01 = -sin,
                m03 = pivotPoint.x - cos * pivotPoint.x + sin * pivotPoint.y,
                m10 = sin,
                m11 = cos,
                m13 = pivotPoint.y - sin * pivotPoint.x - cos * pivotPoint.y
            };
            GUI.matrix = rotation * GUI.matrix;
        }
    }

    public static class GUILayout
    {
        private static readonly GUILayoutOption Option = new GUILayoutOption();

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) =>
            PlayerLoop.Controls.Add(new GuiControl("label", text, 0f, 0f, 0f, default));

        /// <summary>True in the pass of a queued click on the n-th button whose text holds the clicked text.</summary>
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            PlayerLoop.Controls.Add(new GuiControl("button", text, 0f, 0f, 0f, default));
            PlayerLoop.Input pending = PlayerLoop.Pending;
            return pending?.Click != null && text.IndexOf(pending.Click, StringComparison.Ordinal) >= 0 && --pending.Remaining == 0;
        }

        /// <summary>Returns the queued value, held in range, in the pass of a move of the n-th slider.</summary>
        public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options)
        {
            PlayerLoop.Controls.Add(new GuiControl("slider", "", value, leftValue, rightValue, default));
            PlayerLoop.Input pending = PlayerLoop.Pending;
            bool moved = pending != null && pending.Click == null && pending.Drag == null && --pending.Remaining == 0;
            return moved ? Mathf.Clamp(pending.Value, leftValue, rightValue) : value;
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => scrollPosition;

        public static void EndScrollView()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static GUILayoutOption Width(float width) => Option;
        public static GUILayoutOption Height(float height) => Option;
        public static GUILayoutOption ExpandWidth(bool expand) => Option;
        public static GUILayoutOption ExpandHeight(bool expand) => Option;
    }
}
