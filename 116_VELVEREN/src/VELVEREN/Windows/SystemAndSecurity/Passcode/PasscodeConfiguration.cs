/*
 * Applies local account and passcode rules by running Windows tools as child processes and by
 * writing registry values. Every step waits for its process to exit before the next one runs. Each
 * public method catches and logs its own exceptions, so a failure ends that method's remaining
 * steps and never reaches the caller. ApplyPasscodePolicy works through a temporary secedit
 * export: it exports the settings, rewrites the matching lines, imports the edited file, deletes
 * it, and then exports again to a kept snapshot.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;

using VELVEREN.Win32.Utilities.ProcessStartHelper;

using Microsoft.Extensions.Logging;

namespace VELVEREN.Windows.SystemAndSecurity.Passcode
{
    public class PasscodeConfiguration : IPasscodeConfiguration
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IRegistryManager registryManager;
        private readonly IAwProcessFactory awProcessFactory;
        private readonly IHelper helper;
        private readonly ILogger<PasscodeConfiguration> logger;
        public PasscodeConfiguration(IFileSystemWrapper fileSystemWrapper, IRegistryManager registryManager, IAwProcessFactory awProcessFactory, IHelper helper, ILogger<PasscodeConfiguration> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.registryManager = registryManager;
            this.awProcessFactory = awProcessFactory;
            this.helper = helper;
            this.logger = logger;
        }
        /// <summary>
        /// The threshold goes straight into the command text. For example, 5 produces "/C net
        /// accounts /lockoutthreshold:5", which cmd.exe from the system directory runs with no
        /// window.
        /// </summary>
        public void ApplyAccountLockoutPolicy(int lockoutThreshold)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    FileName = System.IO.Path.Combine(helper.GetSystemDirectoryPath(), "cmd.exe"),
                    Arguments = "/C net accounts /lockoutthreshold:" + lockoutThreshold,
                    LoadUserProfile = false,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                var process = awProcessFactory.GetNewAwProcessInstance();
                process.Start(startInfo);
                // Waiting ensures the method returns only after net accounts has finished.
                process.WaitForExit();
            }
            catch (Exception exception)
            {
                logger.LogError("{Exception}", exception);
            }
        }

        /// <summary>
        /// Writes to the current user's policy Desktop key in the 64-bit registry view, creating
        /// the key if it is missing.
        /// </summary>
        public void ApplyScreenLockoutPolicy(int lockoutDuration)
        {
            try
            {
                var policiesBaseKey = registryManager.OpenBaseKey(Microsoft.Win32.RegistryHive.CurrentUser, Microsoft.Win32.RegistryView.Registry64);
                var desktopBasedKeyMDM = registryManager.CreateSubKey(policiesBaseKey, @"Software\Policies\Microsoft\Windows\Control Panel\Desktop", true);
                // ScreenSaverIsSecure is written as a DWord of 1 from the string "1", which turns
                // on the password prompt when the screen saver ends.
                registryManager.SetValue(desktopBasedKeyMDM, "ScreenSaverIsSecure", "1", Microsoft.Win32.RegistryValueKind.DWord);
                // Invariant culture keeps the digits culture-neutral: for example, 600 is stored
                // as "600".
                registryManager.SetValue(desktopBasedKeyMDM, "ScreenSaveTimeOut", lockoutDuration.ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "ApplyScreenLockoutPolicy exception.");
            }
        }

        public void ApplyPasscodePolicy(int minPinAge, int maxPinAge, int minLength, bool allowSimple, int passcodeHistory, bool reversibleEncryption)
        {
            try
            {
                // The same path is used in turn by the export, the read, the rewrite, the
                // configure run and the delete, so all of these steps must agree on it.
                string securitySettingsTempFile = Path.Combine(helper.AgentBinaryPath, "LocalSecurity.cfg");
                var startInfo = new ProcessStartInfo
                {
                    FileName = Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\secedit.exe"),
                    Arguments = $@"/export /cfg ""{securitySettingsTempFile}"" /quiet",
                    CreateNoWindow = true,
                    UseShellExecute = false
                };
                var process = awProcessFactory.GetNewAwProcessInstance();
                process.Start(startInfo);
                // The wait is required because the next step reads the exported file, which exists
                // only after secedit has finished.
                process.WaitForExit();

                logger.LogDebug("Retrieved the current security policy setting");

                StringBuilder stringBuilder = new StringBuilder();
                var securitySettingsText = fileSystemWrapper.ReadAllLines(securitySettingsTempFile);

                logger.LogDebug("Temporary file - {securitySettingsTempFile}", securitySettingsTempFile);

                logger.LogDebug("Updating the security policy based on the profile.");
                logger.LogDebug("-------New profile settings--------------");

                // DevicePasswordEnabled is set to 0 as a DWord under HKLM in the 64-bit view. This
                // happens before any line is rewritten, so the value stays written even if a later
                // step throws.
                var policiesBaseKey = registryManager.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                var certBasedKeyMDM = registryManager.CreateSubKey(policiesBaseKey, @"SOFTWARE\Microsoft\PolicyManager\default\DeviceLock\DevicePasswordEnabled", true);
                registryManager.SetValue(certBasedKeyMDM, "value", 0, Microsoft.Win32.RegistryValueKind.DWord);

                // Each line is copied through unchanged unless it contains one of the keys as a
                // case-sensitive substring. A matching line is replaced whole; for example, with
                // minPinAge 1 it becomes "MinimumPasswordAge = 1", with the spacing secedit export
                // uses. If a line matched several keys, the last matching if would win.
                foreach (var lineFromConfig in securitySettingsText)
                {
                    var newSecuritySetting = lineFromConfig;
                    if (lineFromConfig.Contains("MinimumPasswordAge"))
                    {
                        newSecuritySetting = $"MinimumPasswordAge = {minPinAge}";
                        logger.LogDebug("{newSecuritySetting}", newSecuritySetting);
                    }
                    // The export also lists registry values by path, and one of those paths
                    // contains MaximumPasswordAge. Excluding lines that contain MACHINE\System\
                    // keeps that registry entry intact and rewrites only the policy line.
                    if (lineFromConfig.Contains("MaximumPasswordAge") && !lineFromConfig.Contains(@"MACHINE\System\"))
                    {
                        newSecuritySetting = $"MaximumPasswordAge = {maxPinAge}";
                        logger.LogDebug("{newSecuritySetting}", newSecuritySetting);
                    }
                    if (lineFromConfig.Contains("MinimumPasswordLength"))
                    {
                        newSecuritySetting = $"MinimumPasswordLength = {minLength}";
                        logger.LogDebug("{newSecuritySetting}", newSecuritySetting);
                    }
                    if (lineFromConfig.Contains("PasswordComplexity"))
                    {
                        int policyVal = allowSimple ? 1 : 0;
                        newSecuritySetting = $"PasswordComplexity = {policyVal}";
                        logger.LogDebug("{newSecuritySetting}", newSecuritySetting);
                    }
                    if (lineFromConfig.Contains("PasswordHistorySize"))
                    {
                        newSecuritySetting = $"PasswordHistorySize = {passcodeHistory}";
                        logger.LogDebug("{newSecuritySetting}", newSecuritySetting);
                    }
                    if (lineFromConfig.Contains("ClearTextPassword"))
                    {
                        int policyVal = reversibleEncryption ? 1 : 0;
                        // For example, reversibleEncryption true writes "ClearTextPassword = 1".
                        newSecuritySetting = $"ClearTextPassword = {policyVal}";
                        logger.LogDebug("{newSecuritySetting}", newSecuritySetting);
                    }
                    // Every line, changed or not, is appended in its original order, so the
                    // rewritten file keeps the export's sections and headers.
                    stringBuilder.AppendLine(newSecuritySetting);
                }
                fileSystemWrapper.WriteAllText(securitySettingsTempFile, stringBuilder.ToString());
                // Only the SECURITYPOLICY area of the edited file is applied. The secedit.sdb
                // database path is relative, so it resolves against the child process's working
                // directory.
                var updateSecuritySettingsStartInfo = new ProcessStartInfo
                {
                    FileName = Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\secedit.exe"),
                    Arguments = $@"/configure /db secedit.sdb /cfg ""{securitySettingsTempFile}"" /quiet /areas SECURITYPOLICY",
                    CreateNoWindow = true,
                    UseShellExecute = false
                };

                var securityPolicyUpdateProcess = awProcessFactory.GetNewAwProcessInstance();
                securityPolicyUpdateProcess.Start(updateSecuritySettingsStartInfo);
                securityPolicyUpdateProcess.WaitForExit();

                logger.LogDebug("Updation of the security policy done.");
                // The temporary file is deleted only when every earlier step completed without
                // throwing; after an exception, it stays in the agent binary folder.
                fileSystemWrapper.DeleteFile(securitySettingsTempFile);

                // The second export records the policy as applied and is not deleted, so
                // PasscodeProfile.cfg remains after the method returns.
                string codeVersionFile = Path.Combine(helper.AgentBinaryPath, "PasscodeProfile.cfg");
                var codeStartInfo = new ProcessStartInfo
                {
                    FileName = Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\secedit.exe"),
                    Arguments = $@"/export /cfg ""{codeVersionFile}"" /quiet",
                    CreateNoWindow = true,
                    UseShellExecute = false
                };

                var codeVersionProcess = awProcessFactory.GetNewAwProcessInstance();
                codeVersionProcess.Start(codeStartInfo);
                codeVersionProcess.WaitForExit();

                logger.LogDebug("Local copy of the applied security policy created. File name : {passcodeProfileFile}", codeVersionFile);
            }
            catch (Exception exception)
            {
                logger.LogError("{Exception}", exception);
            }
        }
    }
}
