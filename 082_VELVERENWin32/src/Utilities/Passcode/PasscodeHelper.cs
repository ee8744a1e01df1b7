using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities
{
    public class PasscodeHelper : IPasscodeHelper
    {
        private const int LogonInteractive = 2;
        private const int LogonProviderDefault = 0;
        private const int ErrorAccountRestriction = 1327;
        private const string SystemAccessSection = "[System Access]";

        private readonly IHelper helper;
        private readonly ILogger<PasscodeHelper> logger;

        public PasscodeHelper(IHelper helper, ILogger<PasscodeHelper> logger)
        {
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// A logon with an empty password succeeds, or is refused only because the password is blank,
        /// when the account has no password.
        /// </summary>
        public bool PasscodePresent
        {
            get
            {
                if (LogonUser(Environment.UserName, Environment.UserDomainName, string.Empty, LogonInteractive, LogonProviderDefault, out var token))
                {
                    CloseHandle(token);
                    return false;
                }

                return Marshal.GetLastWin32Error() != ErrorAccountRestriction;
            }
        }

        public bool IsInDomain()
        {
            return !string.IsNullOrEmpty(IPGlobalProperties.GetIPGlobalProperties().DomainName);
        }

        public bool CheckPasscodeComplianceWithProfile()
        {
            var profilePath = Path.Combine(helper.AgentBinaryPath, "profile.cfg");
            if (!File.Exists(profilePath))
            {
                return true;
            }

            var exportPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".inf");
            try
            {
                RunSecedit($"/export /cfg \"{exportPath}\" /areas SECURITYPOLICY");
                var current = ReadSystemAccess(exportPath);
                return ReadSystemAccess(profilePath).All(setting => current.TryGetValue(setting.Key, out var value) && value == setting.Value);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to compare the password policy with the profile");
                return false;
            }
            finally
            {
                File.Delete(exportPath);
            }
        }

        public void UpdateLocalSecuritySettings(string profilePath)
        {
            try
            {
                var database = Path.Combine(helper.AgentBinaryPath, "secedit.sdb");
                RunSecedit($"/configure /db \"{database}\" /cfg \"{profilePath}\" /areas SECURITYPOLICY /quiet");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to apply the security profile {ProfilePath}", profilePath);
            }
        }

        private static Dictionary<string, string> ReadSystemAccess(string path)
        {
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var inSection = false;
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line.StartsWith("["))
                {
                    inSection = string.Equals(line, SystemAccessSection, StringComparison.OrdinalIgnoreCase);
                    continue;
                }

                var separator = line.IndexOf('=');
                if (inSection && separator > 0)
                {
                    settings[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }

            return settings;
        }

        private void RunSecedit(string arguments)
        {
            var startInfo = new ProcessStartInfo(Path.Combine(helper.GetSystemDirectoryPath(), "secedit.exe"), arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                logger.LogInformation("secedit {Arguments} exited with {ExitCode}", arguments, process.ExitCode);
            }
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
