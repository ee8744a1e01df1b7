using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using VELVEREN.Win32.Utilities.GenericHelper;
using EvviNo.Hub.Common;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace VELVEREN.Win32.Utilities.RegistryManager
{
    /// <summary>
    /// Loads the registry hive (NTUSER.DAT) of a user who is not logged on under HKEY_USERS.
    /// </summary>
    public class UserRegistryLoader : IUserRegistryLoader
    {
        private static readonly UIntPtr HkeyUsers = new UIntPtr(0x80000003u);
        private readonly IHelperInternal helperInternal;
        private readonly ILogger<UserRegistryLoader> logger;

        public UserRegistryLoader(IHelperInternal helperInternal, ILogger<UserRegistryLoader> logger)
        {
            this.helperInternal = helperInternal;
            this.logger = logger;
        }

        /// <returns>The name of the loaded hive under HKEY_USERS, or empty when it could not be loaded.</returns>
        public string LoadUserReg(string userSid)
        {
            string profilePath;
            using (var profileKey = Registry.LocalMachine.OpenSubKey(RegistryConstant.UserProfileListKey + "\\" + userSid))
            {
                profilePath = profileKey?.GetValue(RegistryConstant.UserProfileImagePath)?.ToString();
            }

            if (string.IsNullOrWhiteSpace(profilePath))
            {
                this.logger.LogError("No profile path for user {userSid}", userSid);
                return string.Empty;
            }

            var hiveFile = Path.Combine(Environment.ExpandEnvironmentVariables(profilePath), RegistryConstant.UserRegDataFileName);
            var hiveName = userSid + "_Loaded";
            var impersonated = false;
            if (!this.helperInternal.SetPrivileges(new Dictionary<string, bool> { { TokenPrivileges.SeBackupName, true }, { TokenPrivileges.SeRestoreName, true } }, ref impersonated))
            {
                this.logger.LogError("Failed to set privileges to load user hive.");
                return string.Empty;
            }

            var result = RegLoadKey(HkeyUsers, hiveName, hiveFile);
            if (result != 0)
            {
                this.logger.LogError("Failed to load user hive {hiveFile}. Error: {error}", hiveFile, result);
                return string.Empty;
            }

            return hiveName;
        }

        public void Unload(string regName)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var result = RegUnLoadKey(HkeyUsers, regName);
            if (result != 0)
            {
                this.logger.LogError("Failed to unload user hive {regName}. Error: {error}", regName, result);
            }
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegLoadKeyW")]
        private static extern int RegLoadKey(UIntPtr hKey, string subKey, string file);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "RegUnLoadKeyW")]
        private static extern int RegUnLoadKey(UIntPtr hKey, string subKey);
    }
}
