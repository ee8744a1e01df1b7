/*
 * File existence checks and byte reads behind IFileWrapper, used by AssemblyReader and
 * SecurityValidator.
 */
using System.IO;

namespace Intel.Ccs.ClientCollector.Wrappers
{
    internal class FileWrapper : IFileWrapper
    {
        public byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }
    }
}
