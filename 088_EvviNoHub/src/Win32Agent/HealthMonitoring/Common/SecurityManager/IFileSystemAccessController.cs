/*
 * Restricts access permissions on the directory at the given path.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.SecurityManager
{
    public interface IFileSystemAccessController
    {
        void RestrictAccessPermission(string directoryPath);
    }
}
