using System.Linq;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Provides methods to encode and decode retry metadata (retry interval and retry count)
    /// </summary>
    public static class RetryStatus
    {
        /// <summary>
        /// Encodes retry interval and retry count into a single unsigned integer status for storage.
        /// </summary>
        public static uint GetRetryInfo(ushort retryInterval, byte retryCount)
        {
            return (uint)(((retryInterval << 16) & 0xFFFF0000) | ((retryCount << 8) & 0x0000FFFF));// 16-bit retry interval + 8-bit retry count
        }

        /// <summary>
        /// Decodes the retry interval from an encoded status value.
        /// </summary>
        public static ushort GetRetryInterval(uint status)
        {
            return (ushort)((status >> 16) & 0xFFFF);
        }

        /// <summary>
        /// Decodes the retry count from an encoded status value.
        /// </summary>
        public static byte GetRetryCount(uint status)
        {
            return (byte)(((status & 0x0000FFFF) >> 8) & 0xFF);
        }
    }
}
