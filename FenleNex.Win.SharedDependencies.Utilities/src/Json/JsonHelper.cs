/*
 * Reformats JSON text by scanning it one character at a time, adding line breaks and four-space
 * indentation after opening brackets and commas and before closing brackets, plus a space after
 * colons. A flag tracks whether the scan is inside a string literal, so brackets, commas and
 * colons there are copied unchanged. The input is not parsed or checked.
 */
using System;
using System.Linq;
using System.Text;

namespace FenleNex.Win.SharedDependencies.Utilities.Json
{
    /// <summary>
    /// Helper functions for JSON text formatting.
    /// </summary>
    public static partial class JsonHelper
    {
        /// <summary>
        /// Standard indentation string for formatted JSON output.
        /// </summary>
        private static readonly string INDENT_STRING = "    ";

        /// <summary>
        /// Formats a JSON string with line breaks and indentation so that it is easier to read.
        /// </summary>
        /// <param name="s">The source JSON string to be formatted.</param>
        /// <returns>The indented representation of the input.</returns>
        public static string ToJSONString(string s)
        {
            // Current nesting depth. A closing bracket with no opener drives it negative, and
            // Enumerable.Range then throws ArgumentOutOfRangeException.
            int indent = 0;

            StringBuilder sb = new StringBuilder();
            // True while the scan is inside a quoted string.
            bool inEscape = false;
            // Appends INDENT_STRING n times, so depth 2 gives eight spaces.
            Action<int> AppendIndent = (n) => ForEach(Enumerable.Range(0, n), item => sb.Append(INDENT_STRING));

            // An empty string returns an empty string.
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                switch (c)
                {
                    case '{':
                    case '[':
                        sb.Append(c);
                        if (!inEscape)
                        {
                            sb.AppendLine();
                            indent += 1;
                            AppendIndent(indent);
                        }
                        break;

                    case '}':
                    case ']':
                        if (inEscape)
                        {
                            sb.Append(c);
                        }
                        else
                        {
                            // The closing bracket goes on its own line, one level shallower. For
                            // example, {"a":1} becomes "{", then "    \"a\": 1", then "}" on three
                            // lines.
                            sb.AppendLine();
                            indent -= 1;
                            AppendIndent(indent);
                            sb.Append(c);
                        }
                        break;

                    case '"':
                        sb.Append(c);
                        bool escaped = false;
                        // Counts the backslashes just before the quote. An odd count, as in \",
                        // means the quote is escaped and inEscape is left as it is. An even count,
                        // as in \\", means the quote really opens or closes a string.
                        int index = i;
                        while (index > 0 && (s[index - 1] == '\\'))
                        {
                            escaped = !escaped;
                            index--;
                        }
                        if (!escaped)
                        {
                            inEscape = !inEscape;
                        }
                        break;

                    case ',':
                        sb.Append(c);
                        if (!inEscape)
                        {
                            sb.AppendLine();
                            AppendIndent(indent);
                        }
                        break;

                    case ':':
                        sb.Append(c);
                        if (!inEscape)
                        {
                            sb.Append(" ");
                        }
                        break;

                    default:
                        sb.Append(c);
                        break;
                }
            }

            return sb.ToString();
        }

        private static void ForEach<T>(System.Collections.Generic.IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
