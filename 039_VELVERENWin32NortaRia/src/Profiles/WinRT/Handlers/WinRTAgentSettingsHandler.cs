using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.AgentSettingsTracker;
using Core.Business;
using Core.Model;
using Core.Provider;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;
using System.Xml;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers
{
    /// <summary>
    /// Represents the implementation of win32 data sample interval profile handler.
    /// </summary>
    public class WinRTAgentSettingsHandler : IProfileHandler
    {
        /// <summary>
        /// The agent setting business
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// The ipc helper
        /// </summary>
        private readonly IIpcHelper ipcHelper;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger<WinRTAgentSettingsHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WinRTAgentSettingsHandler"/> class.
        /// </summary>
        /// <param name="agentSettingBusiness">The agent setting business</param>
        /// <param name="ipcHelper">The ipc helper.</param>
        /// <param name="logger">The logger</param>
        public WinRTAgentSettingsHandler(IAgentSettingBusiness agentSettingBusiness, IIpcHelper ipcHelper, ILogger<WinRTAgentSettingsHandler> logger)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(ipcHelper, nameof(ipcHelper));

            this.agentSettingBusiness = agentSettingBusiness;
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Parses the response for data sample interval.
        /// </summary>
        /// <param name="settingResult">Setting result Xml</param>
        /// <returns>
        /// WinRT Setting Dictionary</returns>
        public IDictionary<string, string> ParseResponseForDataSampleInterval(string settingResult)
        {
            Dictionary<string, string> resultSetting = new Dictionary<string, string>();
            string parmName = string.Empty;

            if (string.IsNullOrEmpty(settingResult))
            {
                return new Dictionary<string, string>();
            }

            using (var sreader = new StringReader(settingResult))
            using (XmlReader reader = XmlReader.Create(sreader))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "parm")
                    {
                        // Read multiple attributes on an element
                        if (reader.MoveToFirstAttribute())
                        {
                            parmName = reader.Value;
                        }

                        if (reader.MoveToNextAttribute())
                        {
                            if (!resultSetting.ContainsKey(parmName))
                            {
                                resultSetting.Add(parmName, reader.Value);
                            }
                        }
                    }
                }

                return resultSetting;
            }
        }

        /// <summary>
        /// Installs the profile asynchronous.
        /// </summary>
        /// <param name="characteristic">The characteristic.</param>
        /// <param name="isLocalEnforcement">if set to <c>true</c> [is local enforcement].</param>
        /// <returns>Task of execution Result</returns>
        public async Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            try
            {
                var win32DataSampleInterval = this.ParseResponseForDataSampleInterval(characteristic.CompletePayLoad);

                if (win32DataSampleInterval.Count == 0)
                {
                    return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failed };
                }

                var existingAgentSettings = await this.agentSettingBusiness.GetAllSettingsAsync().ConfigureAwait(false);
                var modelList = win32DataSampleInterval.Select(pair => new AgentSettingModel
                {
                    Key = pair.Key,
                    Value = pair.Value
                });

                await this.agentSettingBusiness.SaveAgentSettingAsync(modelList.ToList()).ConfigureAwait(false);
                var settingsToUpdate = await this.agentSettingBusiness.GetAllSettingsAsync().ConfigureAwait(false);
                var snapShot = new AgentSettingsSnapShot(existingAgentSettings, settingsToUpdate);
                await this.ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity { IpcTypes = IpcTypes.SaveAgentSettings, RequestObject = snapShot }).ConfigureAwait(false);
                await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel { Key = "IsAgentSettingsPending", Value = bool.FalseString }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError("{Exception}", ex);
                await this.agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel { Key = "IsAgentSettingsPending", Value = bool.TrueString }).ConfigureAwait(false);
                return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Failed };
            }

            return new ExecutionResult() { ExecutionStatus = ExecutionStatus.Success };
        }

        /// <summary>
        /// Installs the profile asynchronous.
        /// </summary>
        /// <param name="profileGroupId">The profileGroupId.</param>
        /// <param name="isLocalEnforcement">if set to <c>true</c> [is local enforcement].</param>
        /// <returns>
        /// status on Success.
        /// </returns>
        public Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false)
        {
            return Task.FromResult(new ExecutionResult() { ExecutionStatus = ExecutionStatus.Success });
        }

        /// <summary>
        /// Implementation of install profile for users process.
        /// </summary>
        /// <param name="ipcProfileEntity">Profile entity</param>
        /// <returns>
        /// Result from profile handler and the the operation status for ipc sucess or failure.
        /// </returns>
        /// <exception cref="NotSupportedException">Always.</exception>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uns the installation profile asynchronous.
        /// </summary>
        /// <param name="characteristic">The characteristic.</param>
        /// <returns>UnInstall Result</returns>
        /// <exception cref="NotSupportedException">Always.</exception>
        public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uns the installation profile asynchronous.
        /// </summary>
        /// <param name="profileGroupId">The profileGroupId.</param>
        /// <returns>UnInstall result</returns>
        public Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            return Task.FromResult(new ExecutionResult() { ExecutionStatus = ExecutionStatus.Success });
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
