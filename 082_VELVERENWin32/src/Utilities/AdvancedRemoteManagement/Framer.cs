using System;

namespace VELVEREN.Win32.Utilities.AdvancedRemoteManagement
{
    /// <summary>
    /// Frames the messages exchanged with the remote management (Assist) pipe: a 4-byte
    /// little-endian length followed by the payload. The reader takes one fixed-size buffer from
    /// the stream, so the length tells where the payload ends inside it.
    /// </summary>
    public class Framer : IFramer
    {
        private const int HeaderSize = sizeof(int);

        public byte[] FrameIt(byte[] data)
        {
            var framed = new byte[HeaderSize + data.Length];
            Buffer.BlockCopy(BitConverter.GetBytes(data.Length), 0, framed, 0, HeaderSize);
            Buffer.BlockCopy(data, 0, framed, HeaderSize, data.Length);
            return framed;
        }

        /// <summary>
        /// Returns the payload of the frame at the start of <paramref name="data"/>; a length past
        /// the end of the buffer gives what the buffer holds.
        /// </summary>
        public byte[] DeframeIt(byte[] data)
        {
            if (data == null || data.Length < HeaderSize)
            {
                return Array.Empty<byte>();
            }

            var length = Math.Max(0, Math.Min(BitConverter.ToInt32(data, 0), data.Length - HeaderSize));
            var payload = new byte[length];
            Buffer.BlockCopy(data, HeaderSize, payload, 0, length);
            return payload;
        }
    }
}
