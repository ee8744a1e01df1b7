using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Intel.Ccs.Client;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Modules;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Win32Agent.Common.Util;
using IRegistryManager = VELVEREN.Win32.Utilities.RegistryManager.IRegistryManager;

namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration
{
    using System;
    
    /// <summary>
    /// Mock intel wrapper.
    /// </summary>
    public class IntelClientMockWrapper : IIntelClientWrapper
    {
        /// <summary>
        /// Instance of Logger.
        /// </summary>
        private readonly ILogger<IntelClientMockWrapper> logger;

        private readonly IRegistryManager registryManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="IntelClientMockWrapper"/> class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>
        /// <exception cref="ArgumentNullException">Null argument exception.</exception>
        public IntelClientMockWrapper(ILogger<IntelClientMockWrapper> logger, IRegistryManager registryManager)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(registryManager, nameof(registryManager));
            
            this.logger = logger;
            this.registryManager = registryManager;
        }

        /// <summary>
        /// Executes modules asynchronously.
        /// Gets intel plugin execution result.
        /// </summary>
        /// <returns>IntelExecutionResult.</returns>
        public async Task<IntelExecutionResult> ExecuteAsync()
        {
            IntelExecutionResult intelExecutionResult = null;
            try
            {
                intelExecutionResult = IntelExecutionResult(this.MockClientAndReturnExecutionResult());
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(ExecuteAsync));
            }

            return intelExecutionResult;
        }

        /// <summary>
        /// Force Executes modules asynchronously.
        /// Gets intel plugin execution result.
        /// </summary>
        /// <returns>IntelExecutionResult.</returns>
        public async Task<IntelExecutionResult> ForceExecuteAsync(IEnumerable<IModuleInfo> modules)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets a collection of vPro discovered modules.
        /// </summary>
        /// <returns> Modules.</returns>
        public IEnumerable<IModuleInfo> GetModules()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// ProvisionAsync.
        /// </summary>
        /// <param name="parameter">parameter.</param>
        /// <returns>bool.</returns>
        public async Task<bool> ProvisionAsync(IntelProvisioningParameters parameter)
        {
            try
            {
                this.logger.LogInformation("RegistryManager:{registryManager}", this.registryManager);
                using (var key = this.registryManager.CreateSubKey(@"SOFTWARE\LANVAREN\IsIntelDeviceProvisioned", true))
                {
                    if (key != null)
                    {
                        key.SetValue(@"SOFTWARE\LANVAREN\IsIntelDeviceProvisioned", true);
                        this.logger.LogInformation("Device Provision Successful, with {ClientId}", parameter.ClientId);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(ProvisionAsync));
            }

            return false;
        }

        /// <summary>
        /// UnprovisionAsync.
        /// </summary>
        /// <returns>bool.</returns>
        public async Task<bool> UnprovisionAsync()
        {
            try
            {
                using (var key = this.registryManager.CreateSubKey(@"SOFTWARE\LANVAREN", true))
                {
                    if (key != null)
                    {
                        key.DeleteSubKey("IsIntelDeviceProvisioned");
                        this.logger.LogInformation("Device UnProvision Successful");
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(UnprovisionAsync));
            }

            return false;
        }

        /// <summary>
        /// This method will trigger intel discovery and get the result.
        /// </summary>
        /// <returns>Executes modules and returns discovered modules as a Json.</returns>
        public Task<string> GetJsonAsync()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// This function will call clientAPI's executeAsync() and pass the ExecuteParameters as a parameter. 
        /// </summary>
        /// <param name="executeParameters">Parameter to pass to Execute API.</param>
        /// <returns>IntelExecutionResult.</returns>
        public Task<IntelExecutionResult> ExecuteAsync(ExecuteParameters executeParameters)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Mock Intel result.
        /// </summary>
        /// <param name="exeResult">real clientAPI execution result.</param>
        /// <returns>Intel client execution result.</returns>
        private static IntelExecutionResult IntelExecutionResult(ExecutionResult exeResult)
        {
            IntelExecutionResult executionResult = new IntelExecutionResult
            {
                Result = Enum.TryParse(exeResult?.Result.ToString(), out IntelExecutionResultType result) ? result : IntelExecutionResultType.NA,
                NextExecution = exeResult.NextExecution,
                ModuleExecutionResults = exeResult?.ModuleExecutionResults?.Any() == true ? exeResult.ModuleExecutionResults.Select(x => new IntelModuleExecutionResult
                {
                    ModuleId = x.ModuleId,
                    NextExecution = x.NextExecution,
                    Success = x.Success,
                }) : null
            };

            return executionResult;
        }

        private ExecutionResult MockClientAndReturnExecutionResult()
        {
            ExecutionResult executionResult = new ExecutionResult(
                ExecutionResultType.Success,
                TimeSpan.FromSeconds(10),
                new List<ModuleExecutionResult>());
            return executionResult;
        }
    }
}
