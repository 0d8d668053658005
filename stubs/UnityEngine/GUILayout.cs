// Stand-in for the Unity engine's immediate GUI (UnityEngine.GUILayout): what OnGUI draws is kept
// as text for the host to list, and a button returns true once after the host clicks its text.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        /// <summary>What OnGUI drew in the last frame; buttons in brackets.</summary>
        public static readonly List<string> drawn = new List<string>();
        private static string clicked;

        /// <summary>The host clicks the button with that text in the next OnGUI.</summary>
        public static void Click(string text)
        {
            clicked = text;
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            drawn.Add(text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            drawn.Add("[" + text + "]");
            if (clicked != text)
            {
                return false;
            }
            clicked = null;
            return true;
        }
    }
}
