using System;
using System.Text;

namespace SOLNOTEC.Support
{
    /// <summary>
    /// Readable hex dumps of binary payloads for trace lines.
    /// </summary>
    public static class SOLNOTECDump
    {
        #region Public Methods

        /// <summary>
        /// The prefix followed by each char of the payload (one char per byte) as two hex digits, space separated.
        /// </summary>
        public static string Hex(string prefix, string payload)
        {
            var sb = new StringBuilder(prefix ?? string.Empty);

            foreach (char c in payload ?? string.Empty)
                sb.Append(((byte)c).ToString("X2")).Append(' ');

            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// The prefix followed by each byte as two hex digits, space separated.
        /// </summary>
        public static string Hex(string prefix, byte[] bytes)
        {
            return Hex(prefix, SOLNOTECCopy.BytesToString(bytes));
        }

        #endregion
    }
}
