using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.Utilities.Powershell;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    /// <summary>
    /// Runs the PowerShell command a powershell command profile carries.
    /// </summary>
    public class PowershellCommandProfileHandler : IProfileHandler
    {
        private readonly IPowershellExecutionHelper powershellExecutionHelper;
        private readonly IParserHelper parserHelper;
        private readonly IProfileHelper profileHelper;
        private readonly ILogger<PowershellCommandProfileHandler> logger;

        public PowershellCommandProfileHandler(IPowershellExecutionHelper powershellExecutionHelper, IParserHelper parserHelper, IProfileHelper profileHelper, ILogger<PowershellCommandProfileHandler> logger)
        {
            this.powershellExecutionHelper = powershellExecutionHelper;
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.logger = logger;
        }

        public async Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            try
            {
                var profileEntity = (PowershellCommandProfileEntity)parserHelper.GetProfileEntity(characteristic);
                return await InstallProfileFromEntityAsync(profileEntity, ExecutionContext.System).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unable to install powershell command profile.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failure };
            }
        }

        public async Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            try
            {
                var profileSettings = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);
                var profileEntity = (PowershellCommandProfileEntity)parserHelper.ParseProfileEntity("com.lanvaren.winrt.powershellcommand", profileSettings);
                return await InstallProfileFromEntityAsync(profileEntity, ExecutionContext.System).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unable to install powershell command profile.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failure };
            }
        }

        public async Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
        {
            try
            {
                var profileEntity = JsonConvert.DeserializeObject<PowershellCommandProfileEntity>(ipcProfileEntity.RequestObject.ToString());
                return await InstallProfileFromEntityAsync(profileEntity, ExecutionContext.User).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Unable to install powershell command profile in the user process.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failure };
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

        private async Task<ExecutionResult> InstallProfileFromEntityAsync(PowershellCommandProfileEntity profileEntity, ExecutionContext executionContext)
        {
            var response = await powershellExecutionHelper.ExecutePowershellCommandAsync(profileEntity.PowershellCommand, executionContext: executionContext).ConfigureAwait(false);
            logger.LogDebug("Powershell command profile finished: {Status}", response?.ExecutionStatus);
            return new ExecutionResult { ExecutionStatus = response?.ExecutionStatus ?? ExecutionStatus.Failure, Logs = response?.Errors };
        }
    }
}
