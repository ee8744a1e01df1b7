using System;
using System.IO;
using Ionic.Zip;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;

namespace VELVEREN.Win32.Utilities.Wrapper.Implementation
{
    /// <summary>
    /// Splits archives and files into pieces for upload.
    /// </summary>
    public class ZipFileManager : IZipFileManager
    {
        /// <summary>
        /// Saves the archive again as a split (spanned) zip: segments of at most
        /// <paramref name="maxSegmentSize"/> bytes named .z01, .z02, ... beside
        /// <paramref name="spannedFileFullPath"/>, which holds the last segment.
        /// </summary>
        public int SpanZipFile(string zipFileFullPath, string spannedFileFullPath, int maxSegmentSize)
        {
            using (var zip = ZipFile.Read(zipFileFullPath))
            {
                zip.MaxOutputSegmentSize = maxSegmentSize;
                zip.Save(spannedFileFullPath);
                return zip.NumberOfSegmentsForMostRecentSave;
            }
        }

        /// <summary>
        /// Reads the file in chunks of <paramref name="chunkSize"/> bytes; the last one holds the rest.
        /// </summary>
        public byte[][] SplitFile(string filePath, int chunkSize)
        {
            var content = File.ReadAllBytes(filePath);
            var chunks = new byte[(content.Length + chunkSize - 1) / chunkSize][];
            for (var i = 0; i < chunks.Length; i++)
            {
                var offset = i * chunkSize;
                chunks[i] = new byte[Math.Min(chunkSize, content.Length - offset)];
                Buffer.BlockCopy(content, offset, chunks[i], 0, chunks[i].Length);
            }

            return chunks;
        }
    }
}
