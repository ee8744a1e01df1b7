/*
 * Restricts a directory's access permissions, by default still letting users read.
 */
namespace VELVEREN.Win32.Utilities.SecurityManager
{
    public interface IFileSystemAccessController
    {
        void RestrictAccessPermission(string directoryPath, bool allowUserRead = true);
    }
}
