using System;
using System.Text;

namespace SOLNOTEC.Support
{
    /// <summary>
    /// Copies between byte buffers and transport strings.
    /// </summary>
    public static class SOLNOTECCopy
    {
        #region Public Methods

        /// <summary>
        /// One char per byte (Latin-1), so that bytes above 0x7F pass unchanged.
        /// </summary>
        public static string BytesToString(byte[] bytes)
        {
            if (bytes == null)
                return string.Empty;

            var sb = new StringBuilder(bytes.Length);

            foreach (byte b in bytes)
                sb.Append((char)b);

            return sb.ToString();
        }

        #endregion
    }
}
