using System;
using VELVEREN.Win32.Utilities;

namespace VELVEREN.Win32.BaselineGPO.Utilities.Uem
{
    /// <summary>
    /// The compressed content of a setting file: the gzip of the UTF-8 text, in base64.
    /// </summary>
    public class Compression : ICompression
    {
        public string Compress(string fileContent)
        {
            return Convert.ToBase64String(GZipHelper.Zip(fileContent));
        }

        public string Decompress(string fileContent)
        {
            return GZipHelper.Unzip(Convert.FromBase64String(fileContent));
        }
    }
}
