/*
 * Opens a StreamReader over a file path behind an interface.
 */
using System.IO;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract
{
    public interface IStreamReaderWrapper
    {
        StreamReader CreateStreamReaderWrapper(string filePath);
    }
}
