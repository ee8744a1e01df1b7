/*
 * Reads and sets single flags in a capability byte array, where flag n lives in byte n / 8 at bit
 * n % 8, least significant bit first. For example, flag 10 is byte 1 with mask 0x04. Values not
 * defined in DeviceCapabilityBit, or positions beyond the array's length, read as false and are
 * never written.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class DeviceCapabilityExtensions
    {
        public static bool IsSet(this byte[] capabilityBytes, DeviceCapabilityBit capabilityBit)
        {
            if (Enum.IsDefined(typeof(DeviceCapabilityBit), capabilityBit))
            {
                var byteIndex = (int)capabilityBit / 8;
                var bitIndex = (int)capabilityBit % 8;

                if (capabilityBytes.Length > byteIndex)
                {
                    return (capabilityBytes[byteIndex] & (1 << bitIndex)) > 0;
                }
            }

            return false;
        }

        public static void Set(this byte[] capabilityBytes, DeviceCapabilityBit capabilityBit)
        {
            if (Enum.IsDefined(typeof(DeviceCapabilityBit), capabilityBit))
            {
                var byteIndex = (int)capabilityBit / 8;
                var bitIndex = (int)capabilityBit % 8;

                if (capabilityBytes.Length > byteIndex)
                {
                    // Only this bit is turned on; the other bits in the byte are preserved.
                    capabilityBytes[byteIndex] |= (byte)(1 << bitIndex);
                }
            }
        }
    }
}
