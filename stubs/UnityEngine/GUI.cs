// Stand-in for the Unity engine (UnityEngine): GUI (immediate-mode drawing; nothing is drawn, the labels of the frame are kept).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class GUI
    {
        /// <summary>The labels the OnGUI calls of the last frame drew, for the start and the tests to read.</summary>
        public static readonly List<string> drawn = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style) => drawn.Add(text);
    }
}
