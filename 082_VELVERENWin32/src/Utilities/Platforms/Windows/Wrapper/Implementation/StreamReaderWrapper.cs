using System.IO;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation
{
    /// <summary>
    /// Opens files for reading as text; the encoding follows the file's byte order mark.
    /// </summary>
    public class StreamReaderWrapper : IStreamReaderWrapper
    {
        public StreamReader CreateStreamReaderWrapper(string filePath) => new StreamReader(filePath);
    }
}
