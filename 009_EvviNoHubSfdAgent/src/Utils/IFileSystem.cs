/*
 * Minimal file operations behind an interface: existence check, delete, move.
 */
namespace EvviNo.Hub.SfdAgent.Utils
{
    public interface IFileSystem
    {
        bool FileExists(string path);
        void DeleteFile(string path);
        void MoveFile(string source, string target);
    }
}
