// Stand-in for the Unity engine's immediate-mode GUI: events, windows and layout groups run
// their callbacks; a label drawn during a repaint becomes text lines that the player shows; the
// focused text field takes what the player types.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7,
        Layout = 8,
        Used = 12
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public class Event
    {
        /// <summary>Text that the player typed with this key event.</summary>
        internal string typed;

        public static Event current { get; internal set; }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }

        public void Use()
        {
            type = EventType.Used;
        }
    }

    public class GUIContent
    {
        public static GUIContent none { get { return new GUIContent(); } }

        public string text { get; set; } = "";
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption(float value)
        {
            Value = value;
        }

        internal float Value { get; }
    }

    public class GUIStyle
    {
        public RectOffset margin { get; set; } = new RectOffset { left = 4, right = 4, top = 2, bottom = 2 };

        /// <summary>A fixed-width font of 7 by 16 pixels.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            return new Vector2(content.text.Length * 7f, 16f);
        }
    }

    public class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle box { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; set; } = new GUISkin();

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            func(id);
            return clientRect;
        }

        public static void DragWindow()
        {
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption MaxWidth(float maxWidth)
        {
            return new GUILayoutOption(maxWidth);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            if (Event.current != null && Event.current.type == EventType.Repaint)
                Engine.drawing.AddRange(text.Split('\n'));
        }

        /// <summary>Takes the text the player typed, added to what the field shows; a repaint
        /// draws a field that holds text as a line that starts with "> ".</summary>
        public static string TextField(string text, params GUILayoutOption[] options)
        {
            Event e = Event.current;
            if (e != null && e.type == EventType.Repaint && text.Length > 0) Engine.drawing.Add("> " + text);
            if (e == null || e.type != EventType.KeyDown || e.typed == null) return text;
            string typed = e.typed;
            e.Use();
            return text + typed;
        }

        /// <summary>The player has no pointer, so a button is never clicked.</summary>
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static void Space(float pixels)
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void BeginArea(Rect screenRect, GUIStyle style)
        {
        }

        public static void EndArea()
        {
        }
    }
}
