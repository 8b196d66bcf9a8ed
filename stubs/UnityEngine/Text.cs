// Part of the Unity engine stand-in: text layout with a crude line measure, and the debug IMGUI (draws nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public struct UILineInfo
    {
        public int startCharIdx;
    }

    public struct TextGenerationSettings
    {
        public Vector2 generationExtents;
        public int fontSize;
    }

    // Every character is taken as half the font size wide; lines break at '\n' and wrap at spaces.
    public class TextGenerator
    {
        readonly List<UILineInfo> _lines;

        public TextGenerator(int initialCapacity) { _lines = new List<UILineInfo>(); }

        public IList<UILineInfo> lines { get { return _lines; } }
        public int lineCount { get { return _lines.Count; } }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            _lines.Clear();
            _lines.Add(new UILineInfo());
            float charWidth = (settings.fontSize > 0 ? settings.fontSize : 14) * 0.5f;
            int max = settings.generationExtents.x > 0 ? Math.Max(1, (int)(settings.generationExtents.x / charWidth)) : int.MaxValue;
            int start = 0, lastSpace = -1;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '\n') { start = i + 1; lastSpace = -1; }
                else
                {
                    if (str[i] == ' ') lastSpace = i;
                    if (i - start < max) continue;
                    start = lastSpace > start ? lastSpace + 1 : i;
                    lastSpace = -1;
                }
                _lines.Add(new UILineInfo { startCharIdx = start });
            }
            return true;
        }
    }

    public sealed class GUIContent
    {
        public string text { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { alignment = other.alignment; fixedWidth = other.fixedWidth; }
        public TextAnchor alignment { get; set; }
        public float fixedWidth { get; set; }
        /// <summary>
        /// Width and style are ignored here: each '\n'-separated line counts 20, so "a\nb" gives
        /// 40, where Unity measures with the style's font and wraps to the width.
        /// </summary>
        public float CalcHeight(GUIContent content, float width) { return 20f * (content.text ?? "").Split('\n').Length; }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption { }

    public class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
        /// <summary>
        /// The value comes back unchanged, so the toggle never flips here as a click would in
        /// Unity.
        /// </summary>
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
    }

    public class GUILayout
    {
        public static void Box(GUIContent content, params GUILayoutOption[] options) { }
    }
}
