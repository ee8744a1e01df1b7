using System.IO;

namespace EvviNo.Hub.SfdAgent.Extensions
{
    /// <summary>
    /// Reading of fixed-size fields that the plans write with <see cref="Stream.Write(byte[], int, int)"/>.
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads exactly <paramref name="count"/> bytes into the start of <paramref name="buffer"/>.
        /// </summary>
        /// <exception cref="EndOfStreamException">The stream ends first.</exception>
        public static void ReadFully(this Stream stream, byte[] buffer, int count)
        {
            var offset = 0;
            while (offset < count)
            {
                var read = stream.Read(buffer, offset, count - offset);
                if (read == 0)
                {
                    throw new EndOfStreamException();
                }

                offset += read;
            }
        }
    }
}
