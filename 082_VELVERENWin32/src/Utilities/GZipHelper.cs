namespace VELVEREN.Win32.Utilities
{
    using System.IO;
    using System.IO.Compression;
    using System.Text;

    /// <summary>
    /// Provides gzip conversion methods.
    /// </summary>
    public static class GZipHelper
    {
        /// <summary>
        /// Compress a string to gzip format.
        /// </summary>
        /// <param name="str">input string</param>
        ///<returns> string in byte array</returns>
        public static byte[] Zip(string str)
        {
            using (var msi = new MemoryStream(Encoding.UTF8.GetBytes(str)))
            {
                using (var mso = new MemoryStream())
                {
                    using (var gs = new GZipStream(mso, CompressionMode.Compress))
                    {
                        msi.CopyTo(gs);
                    }
                    return mso.ToArray();
                }
            }
        }

        /// <summary>
        /// Un compress a byte array to string.
        /// </summary>
        /// <param name="blob">byte array which need to be unziped.</param>
        ///<returns> unzipped string</returns>
        public static string Unzip(byte[] blob)
        {
            using (var compressedStream = new MemoryStream(blob))
            {
                using (var decompressedStream = new MemoryStream())
                {
                    using (var gzs = new GZipStream(compressedStream, CompressionMode.Decompress))
                    {
                        gzs.CopyTo(decompressedStream);
                    }

                    return Encoding.UTF8.GetString(decompressedStream.ToArray());
                }
            }
        }
    }
}
