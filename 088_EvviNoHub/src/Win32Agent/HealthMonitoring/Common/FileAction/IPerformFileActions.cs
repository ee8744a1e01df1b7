/*
 * Declares file operations for a recovery service: finding its install folder and executable,
 * clearing and copying directories, and hashing files. A primary file can be checked against a
 * secondary one. TryCalculateFileHash returns a validity flag alongside the hash.
 */
using System.Collections.Generic;
namespace EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction
{
    public interface IPerformFileActions
    {
        string GetRecoveryServiceInstallLocation();

        string GetRecoveryServicePath(string serviceFolder, string recoveryServiceProcessName);

        void DeleteDirectoryContent(string directory);

        bool ValidateServiceFileHash(string primaryFilePath, string secondaryFile);

        Dictionary<string, string> CalculateFileHash(string filePath);

        bool CopyDirectory(string sourceDir, string targetDir);

        (bool IsValid, string Hash) TryCalculateFileHash(string file);
    }
}
