/*
 * Converts byte arrays to and from text: lowercase hex with no separators, hex parsing that
 * tolerates dashes and 0x prefixes, and Base64 decoding. The parse methods report failure through
 * a bool and log the caught exception instead of throwing.
 */
using System;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Converters
{
    public static class ByteConverter
    {
        /// <summary>
        /// BitConverter gives "0A-FF"; removing the dashes and lowercasing yields "0aff". A null
        /// array gives an empty string.
        /// </summary>
        public static string ToHexString(this byte[] value) =>
            value == null ? string.Empty : BitConverter.ToString(value).Replace("-", string.Empty).ToLower();

        public static bool FromHexString(string hex, out byte[] bytes)
        {
            bytes = null;

            if (string.IsNullOrEmpty(hex)) return false;

            try
            {
                // Every "-" and "0x" is removed and the ends are trimmed, so "0x0A-FF" becomes
                // "0AFF" and parses to {0x0A, 0xFF}. Inner spaces or other non-hex characters make
                // ToByte throw, which is logged and returns false.
                hex = hex.Replace("-", string.Empty).Replace("0x", string.Empty).Trim();

                // An odd length makes the last two-character Substring run past the end and throw,
                // which ends in the catch.
                bytes = new byte[hex.Length / 2];
                for (var i = 0; i < hex.Length; i += 2)
                {
                    bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }

        public static bool FromBase64(string base64, out byte[] bytes)
        {
            // Unlike FromHexString, null or empty input counts as success and yields an empty
            // array.
            if (string.IsNullOrEmpty(base64))
            {
                bytes = Array.Empty<byte>();
                return true;
            }

            try
            {
               
                bytes = Convert.FromBase64String(base64);
                return true;
            }
            catch (FormatException ex)
            {
               Logger.TraceSource.Error(ex);
               bytes = null;
               return false;
            }
        }
    }
}
