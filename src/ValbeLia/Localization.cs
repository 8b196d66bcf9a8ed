/*
 * Loads the tab-separated localization text resource and begins parsing it, reading its first line
 * as a header.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValbeLia
{
    public static class Localization
    {
        static string LangFileName = "Localization";

        static Dictionary<string, string> current;

        public enum LanguageType { None, English, Russian }

        public static bool IsInitialized
        {
            get;
            private set;
        }

        public static void Initialize(LanguageType lang)
        {
            TextAsset textAsset = Resources.Load<TextAsset>( LangFileName );
            int startIndex = 0;
            // Expects at least one newline; without one IndexOf returns -1 and Substring throws.
            // isHeader holds the header's first tab position, or -1 when it has none.
            int endIndex = textAsset.text.IndexOf('\n', startIndex);
            string header = textAsset.text.Substring(startIndex, endIndex - startIndex);
            startIndex = endIndex + 1;
            int isHeader = header.IndexOf('\t', 0);
            int index = 1;
        }
    }
}
