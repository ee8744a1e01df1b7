/*
 * Guid helpers that split a Guid into its Data1 to Data4 fields, format it in uppercase with
 * braces, parse strings into a Guid and return Guid.Empty on failure, and test for the empty Guid.
 */
using System;
using System.Linq;

namespace EvviNo.Hub.SfdAgent.Common
{
    public static class GuidExtensions
    {
        public static void GetData(this Guid guid, out uint data1, out ushort data2, out ushort data3,
            out byte[] data4)
        {
            // ToByteArray stores Data1, Data2 and Data3 little-endian, so each is rebuilt low byte
            // first; for {00112233-4455-6677-8899-AABBCCDDEEFF}, bytes 0 to 3 are 33 22 11 00 and
            // data1 becomes 0x00112233.
            var guidArray = guid.ToByteArray();
            data1 = (uint) (guidArray[3] << 24) + (uint) (guidArray[2] << 16) + (uint) (guidArray[1] << 8) +
                    guidArray[0];
            data2 = (ushort) (guidArray[5] << 8 | guidArray[4]);
            data3 = (ushort) (guidArray[7] << 8 | guidArray[6]);
            data4 = guidArray.Skip(8).Take(8).ToArray();
        }

        public static string AsString(this Guid guid, bool emptyAsEmptyString = false)
        {
            if (emptyAsEmptyString && guid.IsEmpty()) return string.Empty;
            // Format B wraps the hyphenated digits in braces, and ToUpper makes the hex letters
            // uppercase.
            return guid.ToString("B").ToUpper();
        }

        public static Guid FromString(this string value)
        {
            // Failure is swallowed: a null, empty or unparsable string returns Guid.Empty.
            FromString(value, out var guid);
            return guid;
        }

        public static bool FromString(this string value, out Guid guid)
        {
            guid = Guid.Empty;
            if (string.IsNullOrEmpty(value)) return false;
            return Guid.TryParse(value, out guid);
        }

        public static bool IsEmpty(this Guid guid) => guid == Guid.Empty;
    }
}
