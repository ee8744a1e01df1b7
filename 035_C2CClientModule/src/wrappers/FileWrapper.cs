/*
 * Forwards existence checks and byte reads to System.IO.File. ReadAllText uses a StreamReader,
 * which detects the encoding from a byte order mark and otherwise assumes UTF-8.
 */
using C2CClientModule.Interfaces;
using System.IO;

namespace C2CClientModule.wrappers
{
    internal class FileWrapper : IFileWrapper
    {
        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        public string ReadAllText(string path)
        {
            using var fileStream = new StreamReader(path);

            return fileStream.ReadToEnd();
        }

        public byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }
    }
}
