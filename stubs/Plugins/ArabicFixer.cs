// Stand-in for the ArabicSupport plugin: Arabic letter shaping (Presentation Forms-B) and right-to-left visual order.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // Base letter -> isolated form; the forms follow it as isolated, final[, initial, medial].
        // Right-joining letters (two forms) join only to the letter before them.
        static readonly Dictionary<char, char> Isolated = new Dictionary<char, char>();
        static readonly HashSet<char> RightJoining = new HashSet<char>();

        static ArabicFixer()
        {
            // U+0621..U+063A and U+0641..U+064A map in order onto U+FE80.., each with 1, 2 or 4 forms
            // (counts per letter in n).
            char form = '\uFE80';
            string letters = "\u0621\u0622\u0623\u0624\u0625\u0626\u0627\u0628\u0629\u062A\u062B\u062C\u062D\u062E\u062F\u0630\u0631\u0632\u0633\u0634\u0635\u0636\u0637\u0638\u0639\u063A"
                + "\u0641\u0642\u0643\u0644\u0645\u0646\u0647\u0648\u0649\u064A";
            int[] n = { 1, 2, 2, 2, 2, 4, 2, 4, 2, 4, 4, 4, 4, 4, 2, 2, 2, 2, 4, 4, 4, 4, 4, 4, 4, 4,
                        4, 4, 4, 4, 4, 4, 4, 2, 2, 4 };
            for (int i = 0; i < letters.Length; i++)
            {
                Isolated[letters[i]] = form;
                if (n[i] == 2) RightJoining.Add(letters[i]);
                form += (char)n[i];
            }
        }

        const char Lam = '\u0644';
        const char Tatweel = '\u0640';

        // Lam followed by one of these alefs becomes a ligature (isolated form; final is +1).
        static char LamAlef(char alef)
        {
            switch (alef)
            {
                case '\u0622': return '\uFEF5';
                case '\u0623': return '\uFEF7';
                case '\u0625': return '\uFEF9';
                case '\u0627': return '\uFEFB';
                default: return '\0';
            }
        }

        static bool IsMark(char c) { return (c >= '\u064B' && c <= '\u065F') || c == '\u0670'; }
        static bool IsLetter(char c) { return Isolated.ContainsKey(c) || c == Tatweel; }
        // Joins to the letter after it (dual-joining letters and tatweel).
        static bool JoinsForward(char c) { return c == Tatweel || (Isolated.ContainsKey(c) && !RightJoining.Contains(c) && c != '\u0621'); }
        // Joins to the letter before it (every letter but hamza).
        static bool JoinsBackward(char c) { return c == Tatweel || (Isolated.ContainsKey(c) && c != '\u0621'); }

        public static string Fix(string str)
        {
            if (string.IsNullOrEmpty(str)) return str;
            string[] lines = str.Split('\n');
            for (int i = 0; i < lines.Length; i++)
                lines[i] = Reorder(Shape(lines[i]));
            return string.Join("\n", lines);
        }

        static string Shape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (!IsLetter(c)) { sb.Append(c); continue; }
                int prev = i - 1;
                while (prev >= 0 && IsMark(s[prev])) prev--;
                int next = i + 1;
                while (next < s.Length && IsMark(s[next])) next++;
                bool joinPrev = prev >= 0 && JoinsForward(s[prev]) && JoinsBackward(c);
                if (c == Lam && next < s.Length && LamAlef(s[next]) != '\0')
                {
                    // Marks between lam and alef are kept after the ligature.
                    sb.Append((char)(LamAlef(s[next]) + (joinPrev ? 1 : 0)));
                    sb.Append(s, i + 1, next - i - 1);
                    i = next;
                    continue;
                }
                bool joinNext = next < s.Length && JoinsForward(c) && JoinsBackward(s[next]);
                if (c == Tatweel) { sb.Append(c); continue; }
                char iso = Isolated[c];
                if (joinPrev && joinNext) sb.Append((char)(iso + 3));
                else if (joinNext) sb.Append((char)(iso + 2));
                else if (joinPrev) sb.Append((char)(iso + 1));
                else sb.Append(iso);
            }
            return sb.ToString();
        }

        // 1: left-to-right (Latin letters, digits), -1: right-to-left (Arabic), 0: neutral.
        static int Direction(char c)
        {
            if (char.IsDigit(c) || (c < '\u0590' && char.IsLetter(c))) return 1;
            if ((c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFEFC')) return -1;
            return 0;
        }

        static char Mirror(char c)
        {
            switch (c)
            {
                case '(': return ')'; case ')': return '(';
                case '[': return ']'; case ']': return '[';
                case '{': return '}'; case '}': return '{';
                case '<': return '>'; case '>': return '<';
                default: return c;
            }
        }

        // The line is a right-to-left paragraph: runs of left-to-right text keep their order,
        // everything else is reversed (with mirrored brackets), and the runs are laid out right to left.
        static string Reorder(string s)
        {
            int len = s.Length;
            var ltr = new bool[len];
            for (int i = 0; i < len; i++)
            {
                int d = Direction(s[i]);
                if (d != 0) { ltr[i] = d > 0; continue; }
                // A neutral is left-to-right only between two left-to-right characters.
                int a = i - 1; while (a >= 0 && Direction(s[a]) == 0) a--;
                int b = i + 1; while (b < len && Direction(s[b]) == 0) b++;
                ltr[i] = a >= 0 && b < len && Direction(s[a]) > 0 && Direction(s[b]) > 0;
            }
            var sb = new StringBuilder(len);
            int end = len;
            while (end > 0)
            {
                int start = end - 1;
                if (ltr[start])
                {
                    while (start > 0 && ltr[start - 1]) start--;
                    sb.Append(s, start, end - start);
                }
                else
                {
                    sb.Append(Mirror(s[start]));
                }
                end = start;
            }
            return sb.ToString();
        }
    }
}
