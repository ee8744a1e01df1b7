/*
 * Declares a path-based file existence check and file deletion behind one interface.
 */
namespace EvviNo.Sdk.Security.Helper.Platforms.UWP
{
    public interface IFileSystemHelper
    {
        bool IsFileExists(string filePath);

        void DeleteFile(string filePath);
    }
}
