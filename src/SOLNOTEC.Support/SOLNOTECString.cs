using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SOLNOTEC.Support
{
    public static class SOLNOTECString
    {
        #region Private Methods

        /// <summary>
        /// Hex value of a single nibble character, or -1 when not a hex digit.
        /// </summary>
        private static int hexValue(char c)
        {
            if (c >= '0' && c <= '9')
                return c - '0';

            if (c >= 'a' && c <= 'f')
                return c - 'a' + 10;

            if (c >= 'A' && c <= 'F')
                return c - 'A' + 10;

            return -1;
        }

        #endregion

        #region Extension Methods

        /// <summary>
        /// Parses a time span with the invariant culture; null when the text is
        /// empty or cannot be read as a time span.
        /// </summary>
        public static TimeSpan? toTimeSpan(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return null;

            return TimeSpan.TryParse(input.Trim(), CultureInfo.InvariantCulture, out TimeSpan t) ? t : (TimeSpan?)null;
        }

        /// <summary>
        /// Decodes C-style "\xNN" hex escapes (how binary bytes are serialized)
        /// back to their original bytes, one char per byte. Returns null on a
        /// malformed escape instead of silently passing the text through inline.
        /// </summary>
        public static string toString(string input)
        {
            if (input == null)
                return null;

            var sb = new StringBuilder(input.Length);

            for (var idx = 0; idx < input.Length; idx++)
            {
                if (input[idx] == '\\' && idx + 1 < input.Length && input[idx + 1] == 'x')
                {
                    if (idx + 3 >= input.Length)
                        return null;

                    var hi = hexValue(input[idx + 2]);
                    var lo = hexValue(input[idx + 3]);

                    if (hi < 0 || lo < 0)
                        return null;

                    sb.Append((char)((hi << 4) | lo));
                    idx += 3;
                    continue;
                }

                sb.Append(input[idx]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Parses a URL query string of event keys ("?17,19,900-902") into the
        /// list of wanted event ids. Tokens may be single ids or ranges; anything
        /// that is not a number is skipped. A missing/empty query yields an empty
        /// list; null input yields null.
        /// </summary>
        public static List<int> toEvents(string input)
        {
            if (input == null)
                return null;

            var list = new List<int>();

            string[] parts = input.TrimStart('?').Split(',');

            foreach (string part in parts)
            {
                if (string.IsNullOrWhiteSpace(part))
                    continue;

                string[] range = part.Split('-');

                if ((range.Length > 2) || !short.TryParse(range[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out short lo))
                    continue;

                short hi;

                if (range.Length == 1)
                    hi = lo;
                else if (!short.TryParse(range[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out hi))
                    continue;

                for (int id = lo; id <= hi; id++)
                    list.Add(id);
            }

            return list;
        }
        #endregion
    }
}
