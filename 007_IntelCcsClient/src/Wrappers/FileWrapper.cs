/*
 * Forwards file operations to System.IO behind IFileWrapper, so the classes that receive the
 * wrapper can do their reads, writes and attribute changes through an interface.
 */
namespace Intel.Ccs.Client.Wrappers
{
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;

    internal class FileWrapper : IFileWrapper
    {
        public byte[] ReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public async Task<string> ReadAllTextAsync(string path)
        {
            // StreamReader detects the encoding from a byte order mark, and reads as UTF-8 when
            // there is none.
            using var streamReader = new StreamReader(path);
            var content = await streamReader.ReadToEndAsync();
            streamReader.Close();

            return content;
        }

        public async Task WriteAllTextAsync(string path, string content, bool append = false)
        {
            // With append false an existing file is overwritten; with true the content is added at
            // its end. A missing file is created in both cases.
            using var streamWriter = new StreamWriter(path, append);

            await streamWriter.WriteAsync(content);
            streamWriter.Close();
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        public void Delete(string path)
        {
            File.Delete(path);
        }

        public string GetFileVersionInfo(string fullName)
        {
            // FileVersion is null when the file has no version resource.
            return FileVersionInfo.GetVersionInfo(fullName).FileVersion;
        }

        public void SetAttributes(string path, FileAttributes fileAttributes)
        {
            File.SetAttributes(path, fileAttributes);
        }

        public FileAttributes GetAttributes(string path)
        {
            return File.GetAttributes(path);
        }
    }
}
