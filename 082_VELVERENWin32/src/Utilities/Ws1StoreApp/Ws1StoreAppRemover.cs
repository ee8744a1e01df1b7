/*
 * Removes a store app once per device through the IPC helper and records the outcome in agent
 * settings. RemoveWs1AppAsync is guarded by the Ws1StoreAppRemoved setting, sends a
 * RemoveWS1StoreApp request, turns the response into an ExecutionResult and, only on success,
 * stores the flags that stop later runs. Failures are logged and leave the flag unset, so the next
 * call tries again.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Core;
using Core.Business;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.Ws1StoreApp
{
    public class Ws1StoreAppRemover
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IIpcHelper ipcHelper;
        private readonly ILogger<Ws1StoreAppRemover> logger;

        public Ws1StoreAppRemover(IAgentSettingBusiness agentSettingBusiness, IIpcHelper ipcHelper)
            : this(agentSettingBusiness, ipcHelper, EvviNo.Hub.Logging.Log.CreateLogger<Ws1StoreAppRemover>())
        { }

        public Ws1StoreAppRemover(IAgentSettingBusiness agentSettingBusiness, IIpcHelper ipcHelper,
            ILogger<Ws1StoreAppRemover> logger)
        {
            // Null services are rejected here; the logger is assigned as given.
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(ipcHelper, nameof(ipcHelper));

            this.agentSettingBusiness = agentSettingBusiness;
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        public async Task RemoveWs1AppAsync()
        {
            try
            {
                // The setting defaults to false when absent, so a fresh device attempts removal.
                if (!(await agentSettingBusiness.GetSettingAsync("Ws1StoreAppRemoved",
                    false)))
                {
                    logger.LogInformation($"Starting Lordadex Store App Removal");
                    var result = await ipcHelper.DelegateToIpcAsync(new VELVEREN.Win32.Agent.Entity.Ipc.IpcEntity
                    {
                        IpcTypes = VELVEREN.Win32.Agent.Entity.Ipc.IpcTypes.RemoveWS1StoreApp
                    });

                    ExecutionResult executionResult = null;

                    // IPC method is used by multiple features having different return types
                    executionResult = result?.Response is string || result?.Response is ExecutionResult
                        ? (result?.Response is string ? JsonConvert.DeserializeObject<ExecutionResult>(result?.Response?.ToString()) : result?.Response as ExecutionResult)
                        : null;

                    if (executionResult?.ExecutionStatus == Agent.Entity.ProvisionJob.Conditions.ExecutionStatus.success)
                    {
                        // Both settings are saved in a single call with the value True, so later
                        // calls skip the IPC request.
                        await agentSettingBusiness.SaveAgentSettingAsync(new List<Core.Model.AgentSettingModel>()
                        {
                            new Core.Model.AgentSettingModel()
                            {
                                Key = "Ws1StoreAppRemoved",
                                Value = Boolean.TrueString
                            },
                              new Core.Model.AgentSettingModel()
                              {
                                  Key = "IsEvviNoInstalled",
                                  Value = Boolean.TrueString
                              }
                        });
                        logger.LogInformation($"Lordadex Store App removed");
                    }
                    else
                    {
                        logger.LogError("Lordadex Store App removal failed");
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from settings access or IPC are logged and swallowed, leaving the
                // flag unset.
                logger.LogError(e, "Lordadex Store App removal failed");
            }
        }
    }
}
