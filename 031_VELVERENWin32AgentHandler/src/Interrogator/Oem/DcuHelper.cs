using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Oem
{
    /// <summary>
    /// Locates the vendor update utility (its command-line tool, version and files). Version 3 and
    /// later installs under Program Files and logs under the update service folder; older versions
    /// install under Program Files (x86) and keep their files in their own data folder.
    /// </summary>
    public class DcuHelper : IDcuHelper
    {
        private const string CliName = "dcu-cli.exe";
        private const string ProductFolder = @"Dell\CommandUpdate";

        public Version GetVersionOfDcu()
        {
            var installPath = GetInstallPathOfDcu();
            if (string.IsNullOrWhiteSpace(installPath))
            {
                return null;
            }

            var fileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(installPath, CliName)).FileVersion;
            return Version.TryParse(fileVersion, out var version) ? version : null;
        }

        public string GetInstallPathOfDcu()
        {
            return new[] { Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86 }
                .Select(folder => Path.Combine(Environment.GetFolderPath(folder), ProductFolder))
                .FirstOrDefault(path => File.Exists(Path.Combine(path, CliName)));
        }

        public string GetDcuCliPath(Version dcuVersion, string dcuInstallPath) => Path.Combine(dcuInstallPath, CliName);

        public string GetDcuPolicyFilePath(Version dcuVersion, string dcuInstallPath) => GetPolicyXmlPath(dcuVersion);

        public string GetDcuActivityLogFilePath(Version dcuVersion, string dcuInstallPath)
        {
            return IsVersion3OrLater(dcuVersion)
                ? Path.Combine(DataFolder(), @"Dell\UpdateService\Log\Activity.log")
                : Path.Combine(DataFolder(), ProductFolder, "ActivityLog.xml");
        }

        public string GetPolicyXmlPath(Version dcuVersion)
        {
            return IsVersion3OrLater(dcuVersion)
                ? Path.Combine(DataFolder(), @"Dell\UpdateService\Clients\CommandUpdate\Preferences\Policy.xml")
                : Path.Combine(DataFolder(), ProductFolder, "Policy.xml");
        }

        private static bool IsVersion3OrLater(Version dcuVersion) => dcuVersion != null && dcuVersion.Major >= 3;

        private static string DataFolder() => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
    }
}
