/*
 * Converts field by field between System.Guid and the BITS interop GUID, with string helpers built
 * on GuidExtensions.
 */
using System;
using System.Runtime.InteropServices;
using EvviNo.Hub.SfdAgent.Common;
using NativeBits = BITSReference1_5;

namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    public static class GUIDConverter
    {
        public static string AsString(this NativeBits.GUID nativeGuid)
        {
            return nativeGuid.ToGuid().AsString(false);
        }

        /// <summary>
        /// The unchecked casts reinterpret the unsigned fields as the signed types the Guid
        /// constructor takes, keeping the bits, so a Data1 of 0xFFFFFFFF becomes -1. Data4 must
        /// hold exactly 8 bytes or the constructor throws.
        /// </summary>
        public static Guid ToGuid(this NativeBits.GUID nativeGuid)
        {
            // Convert this native BITS structure to a Guid
            return new Guid(
                unchecked((int)nativeGuid.Data1),   //  public uint Data1;
                unchecked((short)nativeGuid.Data2), //  public ushort Data2;
                unchecked((short)nativeGuid.Data3), //  public ushort Data3;
                nativeGuid.Data4);                  //  public BYTE[] Data4;
        }

        /// <summary>
        /// Ignores the success flag, so an unparsable string yields a newly constructed, unfilled
        /// GUID.
        /// </summary>
        public static NativeBits.GUID FromString(string value)
        {
            NativeBits.GUID nativeGuid;
            FromString(value, out nativeGuid);
            return nativeGuid;
        }

        public static bool FromString(string value, out NativeBits.GUID nativeGuid)
        {
            // Set first because the out parameter must be assigned before the early return on a
            // failed parse.
            nativeGuid = new NativeBits.GUID();
            Guid dotnetGuid = default;
            if (!GuidExtensions.FromString(value, out dotnetGuid))
            {
                return false;
            }

            nativeGuid = new NativeBits.GUID();

            dotnetGuid.GetData(out UInt32 data1, out UInt16 data2, out UInt16 data3, out Byte[] data4);

            nativeGuid.Data1 = data1;
            nativeGuid.Data2 = data2;
            nativeGuid.Data3 = data3;
            nativeGuid.Data4 = data4;
            return true;
        }
    }
}
