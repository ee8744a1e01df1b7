/*
 * Static helpers for building agent sample messages: an 18-byte header of type, total size and UTC
 * timestamp, an extension that prefixes that header to a sample body, a parser for a 12-hex-digit
 * MAC string, and a registry read of an update URL. AddHeaderToSample is the path samples take,
 * and it calls GetGenericMessageHeader with the length of the finished buffer.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Interrogator;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

namespace VELVEREN.Win32.AgentHandler.Common
{
    public static class Utility
    {
        /// <summary>
        /// Subkey, read under the 64-bit HKLM view, that holds the UpdateURL value.
        /// </summary>
        private const string SubkeyAppManagerSettings = @"SOFTWARE\LANVAREN\AWAPPLICATIONMANAGER";
        /// <summary>
        /// Each of the nine fields takes two little-endian bytes from BitConverter: type, size,
        /// then UTC year, month, day, hour, minute, second and millisecond. All of them come
        /// from a single UtcNow reading.
        /// </summary>
        public static byte[] GetGenericMessageHeader(InterrogatorEnumerations sampleType, int sampleSize)
        {
            byte[] headerBuffer = new byte[18];
            // Casting to short keeps the low 16 bits, which holds every enum value defined for
            // sample types.
            byte[] intByteArray = System.BitConverter.GetBytes((short)sampleType);
            headerBuffer[0] = intByteArray[0];
            headerBuffer[1] = intByteArray[1];

            // A size above 32767 wraps to a negative short, so only the low 16 bits of the size
            // reach the header.
            intByteArray = System.BitConverter.GetBytes((short)sampleSize);
            headerBuffer[2] = intByteArray[0];
            headerBuffer[3] = intByteArray[1];

            var now = System.DateTime.UtcNow;
            // Int32 components contribute only their low two bytes; for example a millisecond of
            // 999 is 0x03E7 and is written as E7 03.
            intByteArray = System.BitConverter.GetBytes(now.Year);
            headerBuffer[4] = intByteArray[0];
            headerBuffer[5] = intByteArray[1];

            intByteArray = System.BitConverter.GetBytes(now.Month);
            headerBuffer[6] = intByteArray[0];
            headerBuffer[7] = intByteArray[1];

            intByteArray = System.BitConverter.GetBytes(now.Day);
            headerBuffer[8] = intByteArray[0];
            headerBuffer[9] = intByteArray[1];

            intByteArray = System.BitConverter.GetBytes(now.Hour);
            headerBuffer[10] = intByteArray[0];
            headerBuffer[11] = intByteArray[1];

            intByteArray = System.BitConverter.GetBytes(now.Minute);
            headerBuffer[12] = intByteArray[0];
            headerBuffer[13] = intByteArray[1];
            intByteArray = System.BitConverter.GetBytes(now.Second);
            headerBuffer[14] = intByteArray[0];
            headerBuffer[15] = intByteArray[1];
            intByteArray = System.BitConverter.GetBytes(now.Millisecond);
            headerBuffer[16] = intByteArray[0];
            headerBuffer[17] = intByteArray[1];

            return headerBuffer;
        }

        /// <summary>
        /// Always opens the 64-bit registry view, so a 32-bit process reads the same key as a
        /// 64-bit one; returns null when the subkey or the value is missing.
        /// </summary>
        public static string GetApplicationManagerUrl()
        {
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                string appManagerURL = null;
                using (var appManagerRegKey = localMachine.OpenSubKey(SubkeyAppManagerSettings))
                {
                    if (appManagerRegKey?.GetValue("UpdateURL") != null)
                    {
                        appManagerURL = appManagerRegKey.GetValue("UpdateURL").ToString();
                    }
                }
                return appManagerURL;
            }
        }

        /// <summary>
        /// Needs at least 12 hex digits with no separators: shorter input throws
        /// IndexOutOfRangeException, and a separator within the first 12 characters makes
        /// Convert.ToInt32 throw FormatException. For example "001A2B3C4D5E" gives 00 1A 2B 3C 4D
        /// 5E, and characters past the twelfth are ignored.
        /// </summary>
        public static byte[] GetMacAddressInBytes(string macAddress)
        {
            char[] macChars = macAddress.ToArray();

            byte[] buffer = new byte[6];
            int index = 0;
            for (int i = 0; i < 12; i++)
            {
                // The inner i++ reads the high digit and the loop's own i++ then steps past the
                // low digit, so twelve characters take six passes.
                byte macByte = (byte)System.Convert.ToInt32(string.Concat(macChars[i++].ToString(), macChars[i].ToString()), 16);
                buffer[index++] = macByte;
            }

            return buffer;
        }

        public static byte[] AddHeaderToSample(this List<byte> sample, InterrogatorEnumerations interrogator)
        {
            // The size written into the header is the whole buffer, header included: a 100-byte
            // sample is recorded as 118.
            byte[] retBuf = new byte[sample.Count + 18];
            var sampleHeader = GetGenericMessageHeader(interrogator, retBuf.Length);
            sampleHeader.CopyTo(retBuf, 0);
            sample.CopyTo(retBuf, 18);
            return retBuf;
        }
    }
}
