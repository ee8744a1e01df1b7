using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Windows.SystemAndSecurity.Passcode;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    /// <summary>
    /// Applies the passcode profile (password, account lockout and screen lockout policies) to the device.
    /// </summary>
    public class PasscodeProfileHandler : IProfileHandler
    {
        private readonly IPasscodeConfiguration passcodeConfiguration;
        private readonly IParserHelper parserHelper;
        private readonly IProfileHelper profileHelper;
        private readonly ILogger<PasscodeProfileHandler> logger;

        public PasscodeProfileHandler(IPasscodeConfiguration passcodeConfiguration, IParserHelper parserHelper, IProfileHelper profileHelper, ILogger<PasscodeProfileHandler> logger)
        {
            this.passcodeConfiguration = passcodeConfiguration;
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.logger = logger;
        }

        public async Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            try
            {
                var passcodeProfileEntity = (PasscodeProfileEntity)parserHelper.GetProfileEntity(characteristic);
                return await InstallProfileFromEntityAsync(passcodeProfileEntity).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unable to install passcode profile.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failure };
            }
        }

        public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            try
            {
                var profileSettings = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                var passcodeProfileEntity = (PasscodeProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.passcode", profileSettings);
                return await InstallProfileFromEntityAsync(passcodeProfileEntity).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unable to install passcode profile.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failure };
            }
        }

        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
        {
            try
            {
                // The screen lockout lives in the user's hive, so the user process applies it.
                var passcodeProfileEntity = JsonConvert.DeserializeObject<PasscodeProfileEntity>(ipcProfileEntity.RequestObject.ToString());
                passcodeConfiguration.ApplyScreenLockoutPolicy(passcodeProfileEntity.ScreenLockout.LockoutDuration);
                return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Success });
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unable to install passcode profile in the user process.");
                return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Failure });
            }
        }

        public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Success });
        }

        public Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Success });
        }

        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity)
        {
            throw new NotSupportedException();
        }

        private async Task<ExecutionResult> InstallProfileFromEntityAsync(PasscodeProfileEntity passcodeProfileEntity)
        {
            logger.LogDebug("Installing passcode profile from entity.");
            passcodeConfiguration.ApplyPasscodePolicy(passcodeProfileEntity.MinimumPasswordAge, passcodeProfileEntity.MaximumPasswordAge, passcodeProfileEntity.MinimumPasswordLength,
                passcodeProfileEntity.DevicePasswordComplexity, passcodeProfileEntity.PasswordHistory, passcodeProfileEntity.ReversibleEncryptionForPasswordStorage);
            passcodeConfiguration.ApplyAccountLockoutPolicy(passcodeProfileEntity.AccountLockout.LockoutThreshold);
            passcodeConfiguration.ApplyScreenLockoutPolicy(passcodeProfileEntity.ScreenLockout.LockoutDuration);
            if (!string.IsNullOrEmpty(passcodeProfileEntity.ExpirePassword))
            {
                await new UnifiedAgentSettings().SetPasswordExpiredAsync(passcodeProfileEntity.ExpirePassword).ConfigureAwait(false);
            }

            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Success };
        }
    }
}
