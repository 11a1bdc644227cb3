using UnityEngine;
using System.Text.RegularExpressions;
using System;


namespace Core.Arch.Extensions
{
    public static class StringExtensions
    {
        // Find @name) in the string
        static readonly Regex RegexForEscapedItems = new Regex(@"@(.+?)\)");

        /// <summary>
        /// Splits apart our internal semantic instructions (@example), and the message delivered by the narrator
        /// </summary>
        /// <param name="str">The unsplit full string</param>
        /// <returns>The two strings split in order</returns>
        public static string[] SplitParsedTextFromString(this string str)
        {
            var splits = RegexForEscapedItems.Split(str);
            // Exactly one tag gives three parts: text before, the captured tag, and text after;
            // any text before the tag is dropped.
            if (splits.Length == 3)
            {
                string spokenString = splits[2].TrimStart();
                return new[] { splits[1], spokenString };
            }
            else
            {
                Debug.LogError("No escape symbols e.g. (@example) found in string: " + str);
                // Returns null for lines with no tag or with more than one, so callers must check.
                return null;
            }
        }

        /// <summary>
        /// Returns only the tag, or null when the line does not split into one tag.
        /// </summary>
        public static string SplitParsedTextOnly(this string str)
        {
            var strings = SplitParsedTextFromString(str);

            if (strings != null)
                return strings[0];
            else
            {
                Debug.LogWarning("No escape symbols e.g. (@example) found in string: " + str);
                return null;
            }
        }
    }
}
