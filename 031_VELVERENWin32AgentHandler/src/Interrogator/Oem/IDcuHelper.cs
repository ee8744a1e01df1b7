/*
 * Declares lookups for an installed tool's version and install path, and builds its CLI, policy
 * and log file paths from that version and path.
 */
using System;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Oem
{
    public interface IDcuHelper
    {
        Version GetVersionOfDcu();
        string GetInstallPathOfDcu();

        string GetDcuCliPath(Version dcuVersion, string dcuInstallPath);

        string GetDcuPolicyFilePath(Version dcuVersion, string dcuInstallPath);

        string GetDcuActivityLogFilePath(Version dcuVersion, string dcuInstallPath);

        string GetPolicyXmlPath(Version dcuVersion);
    }
}
