namespace VELVEREN.Win32.BaselineGPO.Utilities.Uem
{
    /// <summary>
    /// Compress and Decompress are expected to round-trip: Decompress(Compress(x)) returns x.
    /// </summary>
    public interface ICompression
    {
        /// <summary>
        /// This method will compress string value
        /// </summary>
        /// <param name="fileContent">string value of the content</param>
        /// <returns>A string value of compressed content</returns>
        public string Compress(string fileContent);

        /// <summary>
        /// This method will decompress string value
        /// </summary>
        /// <param name="fileContent">string value of the content</param>
        /// <returns>A string value of de-compressed content</returns>
        public string Decompress(string fileContent);
    }
}
