using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Utilities;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;
using Core.Provider;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
    using VELVEREN.Win32.Agent.Entity.Profiles;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using VELVEREN.Win32.NortaRia.Profiles.Handlers;
    using VELVEREN.Win32.ProjectResources;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.AgentSettingsTracker;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Core.Business;
    using Core.Model;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Represents the device settings profile
    /// </summary>
    public class WinRtSharedDeviceSettingsProfileHandler : IProfileHandler
    {
        /// <summary>
        /// The agent settings handler
        /// </summary>
        private readonly IAgentSettingsHandler agentSettingsHandler;

        /// <summary>
        /// The agent setting business
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger<WinRtSharedDeviceSettingsProfileHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WinRtSharedDeviceSettingsProfileHandler" /> class.
        /// </summary>
        /// <param name="agentSettingBusiness">The win rt agent settings reader.</param>
        /// <param name="agentSettingsHandler">The agent settings handler.</param>
        /// <param name="logger">The logger</param>
        public WinRtSharedDeviceSettingsProfileHandler(IAgentSettingBusiness agentSettingBusiness, IAgentSettingsHandler agentSettingsHandler, ILogger<WinRtSharedDeviceSettingsProfileHandler> logger)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(agentSettingsHandler, nameof(agentSettingsHandler));
            Enforce.NotNull(logger, nameof(logger));

            this.agentSettingsHandler = agentSettingsHandler;
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// Installs the profile asynchronous.
        /// </summary>
        /// <param name="characteristic">The characteristic.</param>
        /// <param name="isLocalEnforcement">The flag to indicate to whether on-demand apply profile.</param>
        /// <returns>The execution result</returns>
        public async Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            try
            {
                await this.agentSettingsHandler.ExtractAndSaveSharedDeviceSettingsAsync(characteristic.CompletePayLoad).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError("{Exception}", ex);
                await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel { Key = "IsSharedDeviceSettingsFetched", Value = bool.FalseString }).ConfigureAwait(false);
                return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failed };
            }

            return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Success };
        }

        /// <summary>
        /// Installs the profile asynchronous.
        /// </summary>
        /// <param name="profileGroupId">The profile group identifier.</param>
        /// <param name="isLocalEnforcement">The flag to indicate to whether on-demand apply profile.</param>
        /// <returns>
        /// The execution result
        /// </returns>
        /// <exception cref="NotSupportedException">Always.</exception>
        public Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uns the installation profile asynchronous.
        /// </summary>
        /// <param name="characteristic">The characteristic.</param>
        /// <returns>
        /// The execution result
        /// </returns>
        /// <exception cref="NotSupportedException">Always.</exception>
        public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uns the installation profile asynchronous.
        /// </summary>
        /// <param name="profileGroupId">The profile group identifier.</param>
        /// <returns>
        /// The execution result
        /// </returns>
        /// <exception cref="NotSupportedException">Always.</exception>
        public Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Implementation of install profile for users process.
        /// </summary>
        /// <param name="ipcProfileEntity">Profile entity</param>
        /// <returns>
        /// Result from profile handler and the the operation status for ipc success or failure.
        /// </returns>
        /// <exception cref="NotSupportedException">Always.</exception>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Implementation of uninstall profile for users process.
        /// </summary>
        /// <param name="ipcProfileEntity">Profile entity</param>
        /// <returns>
        /// Result from profile handler and the the operation status for ipc sucess or failure.
        /// </returns>
        /// <exception cref="NotSupportedException">Always.</exception>
        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity)
        {
            throw new NotSupportedException();
        }
    }
}
