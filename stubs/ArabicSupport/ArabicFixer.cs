// Stand-in for the ArabicSupport plug-in's ArabicFixer: joins Arabic letters and lays them out right to left.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // Number of presentation forms (Unicode Arabic Presentation Forms-B, from U+FE80 on, in
        // the order isolated, final, initial, medial) of each letter U+0621..U+064A; '0' = none.
        // 1 = isolated only, 2 = joins to the right only, 4 = joins on both sides.
        private const string FormCounts = "12222424244444222244444444" + "000000" + "4444444224";
        private const char FirstLetter = '\u0621';
        private const char LastLetter = '\u064A';
        private const char Tatweel = '\u0640';
        private const char Lam = '\u0644';

        private static readonly int[] FirstForm = BuildFirstForms();

        /// <summary>Text with Arabic letters shaped and each line in right-to-left order; other text unchanged.</summary>
        public static string Fix(string str)
        {
            if (string.IsNullOrEmpty(str) || !HasArabic(str))
            {
                return str;
            }
            string[] lines = str.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (HasArabic(lines[i]))
                {
                    lines[i] = Reorder(Shape(lines[i]));
                }
            }
            return string.Join("\n", lines);
        }

        private static int[] BuildFirstForms()
        {
            var first = new int[FormCounts.Length];
            int next = 0xFE80;
            for (int i = 0; i < FormCounts.Length; i++)
            {
                first[i] = next;
                next += FormCounts[i] - '0';
            }
            return first;
        }

        private static bool HasArabic(string text)
        {
            foreach (char c in text)
            {
                if (IsArabic(c))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsArabic(char c)
        {
            return c >= '\u0600' && c <= '\u06FF' || c >= '\uFE70' && c <= '\uFEFF';
        }

        private static int FormCount(char c)
        {
            return c >= FirstLetter && c <= LastLetter ? FormCounts[c - FirstLetter] - '0' : 0;
        }

        private static bool IsDiacritic(char c)
        {
            return c >= '\u064B' && c <= '\u065F' || c == '\u0670';
        }

        /// <summary>Joins to the letter after it (on its left when written).</summary>
        private static bool JoinsForward(char c)
        {
            return c == Tatweel || FormCount(c) == 4;
        }

        /// <summary>Joins to the letter before it.</summary>
        private static bool JoinsBackward(char c)
        {
            return c == Tatweel || FormCount(c) >= 2;
        }

        private static int AlefIndex(char c)
        {
            switch (c)
            {
                case '\u0622': return 0;
                case '\u0623': return 1;
                case '\u0625': return 2;
                case '\u0627': return 3;
                default: return -1;
            }
        }

        private static char Neighbour(string text, int index, int step)
        {
            for (int i = index + step; i >= 0 && i < text.Length; i += step)
            {
                if (!IsDiacritic(text[i]))
                {
                    return text[i];
                }
            }
            return '\0';
        }

        /// <summary>Each letter in its isolated, final, initial or medial form; lam-alef as one ligature.</summary>
        private static string Shape(string text)
        {
            var shaped = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                int forms = FormCount(c);
                if (forms == 0)
                {
                    shaped.Append(c);
                    continue;
                }
                bool joinsPrevious = JoinsBackward(c) && JoinsForward(Neighbour(text, i, -1));
                char next = Neighbour(text, i, 1);
                int alef = c == Lam ? AlefIndex(next) : -1;
                if (alef >= 0)
                {
                    shaped.Append((char)(0xFEF5 + 2 * alef + (joinsPrevious ? 1 : 0)));
                    i = text.IndexOf(next, i + 1);
                    continue;
                }
                bool joinsNext = JoinsForward(c) && JoinsBackward(next);
                int form = joinsPrevious && joinsNext ? 3 : joinsNext ? 2 : joinsPrevious ? 1 : 0;
                shaped.Append((char)(FirstForm[c - FirstLetter] + form));
            }
            return shaped.ToString();
        }

        /// <summary>Reverses the line for left-to-right display, keeping runs of Latin letters and digits in their order.</summary>
        private static string Reorder(string line)
        {
            var pieces = new List<string>();
            int i = 0;
            while (i < line.Length)
            {
                int start = i;
                if (IsLeftToRight(line[i]))
                {
                    while (i < line.Length && (IsLeftToRight(line[i]) || IsInsideRun(line, i)))
                    {
                        i++;
                    }
                }
                else
                {
                    i++;
                }
                pieces.Add(line.Substring(start, i - start));
            }
            pieces.Reverse();
            return string.Concat(pieces);
        }

        private static bool IsLeftToRight(char c)
        {
            return !IsArabic(c) && char.IsLetterOrDigit(c);
        }

        /// <summary>Punctuation such as '.' or ':' between two left-to-right characters ("3.5", "10:30").</summary>
        private static bool IsInsideRun(string line, int i)
        {
            char c = line[i];
            return (c == '.' || c == ',' || c == ':' || c == '-' || c == '/') && i + 1 < line.Length && IsLeftToRight(line[i + 1]);
        }
    }
}
