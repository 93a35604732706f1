// Stand-in for the Unity engine: GUILayout draws each control as one console line, and a click is a
// label that the host queued in GUILayout.clicks; Random.Range as the engine's, max excluded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUILayout
    {
        /// <summary>
        /// Labels of the toggles the user clicks; each click is used once
        /// </summary>
        public static readonly HashSet<string> clicks = new HashSet<string>();

        public static void BeginHorizontal(string style = null)
        {
        }

        public static void BeginVertical(string style = null)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void EndVertical()
        {
        }

        public static void Label(string text)
        {
            Console.WriteLine(text);
        }

        public static bool Toggle(bool value, string text)
        {
            if (clicks.Remove(text))
                value = !value;
            Console.WriteLine((value ? "[x] " : "[ ] ") + text);
            return value;
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }
}
