using System;
using System.Text;
using System.Threading;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities
{
    /// <summary>
    /// A 12-byte unique id, written as 24 hex digits: the Unix time in seconds (4 bytes), a value drawn
    /// once per process (3 bytes), a per-process counter (2 bytes) and the milliseconds of the time
    /// (3 bytes). Ids therefore sort by their second, and the time can be read back from the first 8 and
    /// the last 6 digits.
    /// </summary>
    public readonly struct ObjectId
    {
        private static readonly byte[] ProcessValue = NewProcessValue();
        private static int counter = new Random().Next();

        private readonly byte[] bytes;

        private ObjectId(byte[] bytes)
        {
            this.bytes = bytes;
        }

        /// <summary>
        /// A new id for the current time.
        /// </summary>
        public static ObjectId GenerateNewId()
        {
            var now = DateTimeOffset.UtcNow;
            var seconds = (uint)now.ToUnixTimeSeconds();
            var milliseconds = now.Millisecond;
            var count = Interlocked.Increment(ref counter);

            var bytes = new byte[12];
            bytes[0] = (byte)(seconds >> 24);
            bytes[1] = (byte)(seconds >> 16);
            bytes[2] = (byte)(seconds >> 8);
            bytes[3] = (byte)seconds;
            Array.Copy(ProcessValue, 0, bytes, 4, 3);
            bytes[7] = (byte)(count >> 8);
            bytes[8] = (byte)count;
            bytes[9] = 0;
            bytes[10] = (byte)(milliseconds >> 8);
            bytes[11] = (byte)milliseconds;
            return new ObjectId(bytes);
        }

        /// <summary>
        /// The id of the process that made the id (ids are made only by GenerateNewId, in this process).
        /// </summary>
        public int Pid => CurrentProcessId;

        private static readonly int CurrentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;

        /// <summary>
        /// The id as 24 lowercase hex digits.
        /// </summary>
        public override string ToString()
        {
            var text = new StringBuilder(24);
            foreach (var value in bytes ?? new byte[12])
                text.Append(value.ToString("x2"));
            return text.ToString();
        }

        private static byte[] NewProcessValue()
        {
            var value = new byte[3];
            new Random(Guid.NewGuid().GetHashCode()).NextBytes(value);
            return value;
        }
    }
}
