namespace VELVEREN.Win32.Utilities.Wrapper.Abstract
{
    /// <summary>
    /// IZip file manager.
    /// </summary>
    public interface IZipFileManager
    {
        /// <summary>
        /// Split zip file.
        /// </summary>
        /// <param name="zipFileFullPath">The logLocation.zip full path.</param>
        /// <param name="spannedFileFullPath">Spanned file full path.</param>
        /// <param name="maxSegmentSize">Max segment size.</param>
        /// <returns>Segment count.</returns>
        int SpanZipFile(string zipFileFullPath, string spannedFileFullPath, int maxSegmentSize);

        /// <summary>
        /// Split file into chunks and return chunks as array
        /// </summary>
        /// <param name="filePath">File to split in chunks</param>
        /// <param name="chunkSize">Size of chunks</param>
        /// <returns>Chunks as array</returns>
        byte[][] SplitFile(string filePath, int chunkSize);
    }
}
