/*
 * Checks for the zero and minus-one handle values used by Win32 for missing or invalid handles,
 * and maps a Guid to a big integer and to a hash that depends only on its bytes.
 */
using System;
using System.Numerics;

namespace EvviNo.Hub.SfdAgent.Extensions
{
    public static class IntPtrExtensions
    {
        public static bool IsZeroOrMinusOne(this IntPtr ptr) => ptr == IntPtr.Zero || ptr == new IntPtr(-1);

        public static BigInteger ToBigInteger(this Guid guid)
        {
            BigInteger id = 0;
            byte[] guidBytes = guid.ToByteArray();
            int exponent = guidBytes.Length;
            foreach (var guidByte in guidBytes)
            {
                // Reads the ToByteArray output as a big-endian base-256 number with the first byte
                // most significant; 01 followed by fifteen zero bytes gives 256^15.
                id += guidByte * BigInteger.Pow(256, --exponent);
            }

            return id;
        }

        /// <summary>
        /// The big integer is never negative, so a positive mod keeps the remainder below mod and
        /// within int range; a mod of zero throws DivideByZeroException.
        /// </summary>
        public static int ToPredictableHashCode(this Guid guid, int mod = int.MaxValue) => Math.Abs((int)(guid.ToBigInteger() % mod));
    }
}
