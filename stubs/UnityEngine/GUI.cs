// Stands in for the Unity engine's immediate-mode GUI and gizmos: controls are listed as text, the
// player clicks one by its text, and a gizmo is a line on standard output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUIStyle
    {
        public static implicit operator GUIStyle(string str) { return new GUIStyle(); }
    }

    public sealed class GUILayoutOption { }

    public static class GUILayout
    {
        static List<string> drawing = new List<string>();
        static string click;

        // The controls of the last frame, and the player's click on the control showing that text (its surrounding spaces trimmed).
        public static List<string> Controls = new List<string>();
        public static void Click(string text) { click = text; }

        internal static void EndFrame()
        {
            Controls = drawing;
            drawing = new List<string>();
            click = null;
        }

        public static void Label(string text) { drawing.Add(text); }

        public static void Space(float pixels) { }

        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; i++) drawing.Add((i == selected ? "(*) " : "( ) ") + texts[i]);
            int clicked = Array.FindIndex(texts, t => t.Trim() == click);
            return clicked >= 0 ? clicked : selected;
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            drawing.Add("[" + text + "]");
            return text.Trim() == click;
        }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius)
        {
            Console.WriteLine("[gizmo] wire sphere at " + center + " radius " + radius + " " + color);
        }
    }
}
