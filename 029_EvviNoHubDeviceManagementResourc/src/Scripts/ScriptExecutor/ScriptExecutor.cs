/*
 * Runs one script resource: fetches and checks its definition through the script payload query,
 * decodes the command, puts the script's variables in front of it, runs it through the PowerShell
 * executor in the script's context and architecture, keeps the execution detail and queues the
 * script for the next partial script sample. A definition that cannot be had or a variable that
 * cannot be resolved ends the run before anything is executed.
 */
namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptExecutor
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity.DeviceSensors;
    using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
    using VELVEREN.Win32.Agent.Entity.Script;
    using VELVEREN.Win32.Agent.Entity.Script.Enums;
    using VELVEREN.Win32.Utilities.Extensions;
    using VELVEREN.Win32.Utilities.Powershell;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Common;
    using EvviNo.Hub.Common.Extensions;
    using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptData;
    using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptSample;
    using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptVariables;
    using EvviNo.Hub.Win32Agent.Common.Util;

    public class ScriptExecutor : IScriptExecutor
    {
        /// <summary>
        /// Used when neither the caller nor the script gives a timeout; the PowerShell helper's own default.
        /// </summary>
        private const int DefaultTimeoutInSeconds = 300;

        private readonly IScriptPayloadQuery scriptPayloadQuery;
        private readonly IScriptVariableHandler scriptVariableHandler;
        private readonly IWindowsPowershellExecutor powershellExecutor;
        private readonly IHandleScriptData scriptDataHandler;
        private readonly IScriptSampleBatcher scriptSampleBatcher;
        private readonly ILogger<ScriptExecutor> logger;

        public ScriptExecutor(IScriptPayloadQuery scriptPayloadQuery, IScriptVariableHandler scriptVariableHandler, IWindowsPowershellExecutor powershellExecutor,
            IHandleScriptData scriptDataHandler, IScriptSampleBatcher scriptSampleBatcher, ILogger<ScriptExecutor> logger)
        {
            Enforce.NotNull(scriptPayloadQuery, nameof(scriptPayloadQuery));
            Enforce.NotNull(scriptVariableHandler, nameof(scriptVariableHandler));
            Enforce.NotNull(powershellExecutor, nameof(powershellExecutor));
            Enforce.NotNull(scriptDataHandler, nameof(scriptDataHandler));
            Enforce.NotNull(scriptSampleBatcher, nameof(scriptSampleBatcher));
            Enforce.NotNull(logger, nameof(logger));
            this.scriptPayloadQuery = scriptPayloadQuery;
            this.scriptVariableHandler = scriptVariableHandler;
            this.powershellExecutor = powershellExecutor;
            this.scriptDataHandler = scriptDataHandler;
            this.scriptSampleBatcher = scriptSampleBatcher;
            this.logger = logger;
        }

        public async Task<ScriptExecutionResponse> ExecuteScriptAsync(Guid scriptUuid, int executionTimeoutInSeconds)
        {
            var scriptData = await scriptPayloadQuery.GetScriptDataAsync(scriptUuid).ConfigureAwait(false);
            if (scriptData.ExecutionStatus != ExecutionStatus.Completed)
            {
                // A script the server blocks for this device is reported as blocked, any other
                // fetch or validation failure as a failure.
                return new ScriptExecutionResponse
                {
                    ExecutionStatus = scriptData.ScriptErrorCode == ScriptErrorCode.BlockedScriptUuid ? ExecutionStatus.Blocked : ExecutionStatus.Failure,
                    Errors = scriptData.Errors,
                    ScriptErrorCode = scriptData.ScriptErrorCode
                };
            }

            var script = scriptData.ScriptDefinitionPayload.Script.First();
            var command = new StringBuilder(script.ScriptData.ConvertFromBase64String());
            if (script.ScriptVariables != null && script.ScriptVariables.Any())
            {
                command = await scriptVariableHandler.AddScriptVariablesAsync(command, script.ScriptVariables).ConfigureAwait(false);
                if (command == null)
                {
                    logger.LogError("Script variables of {ScriptUuid} could not be resolved.", scriptUuid);
                    return new ScriptExecutionResponse
                    {
                        ExecutionStatus = ExecutionStatus.Failure,
                        Errors = "Script variables could not be resolved.",
                        ScriptErrorCode = ScriptErrorCode.ErrorWithScriptVariable
                    };
                }
            }

            var timeout = executionTimeoutInSeconds > 0 ? executionTimeoutInSeconds : script.TimeOut ?? DefaultTimeoutInSeconds;
            var response = await powershellExecutor.ExecutePowershellCommandWithUiAsync(
                command.ToString(),
                timeout,
                script.ExecutionArchitecture.ToEnum(ExecutionArchitecture.Unknown, true),
                script.ExecutionContext.ToEnum(ExecutionContext.LocalSystem, true),
                new PowershellCommandData { Type = PowershellExecutorSourceType.Script, Uuid = scriptUuid.ToString(), Name = script.Name }).ConfigureAwait(false);

            await scriptDataHandler.SaveScriptExecutionDetailAsync(scriptUuid, response).ConfigureAwait(false);
            await scriptSampleBatcher.AddToBatchAsync(scriptUuid).ConfigureAwait(false);

            return new ScriptExecutionResponse
            {
                Results = response.Results,
                ExecutionStatus = response.ExecutionStatus,
                TerminatingError = response.TerminatingError,
                Errors = response.Errors,
                ExecutionTime = response.ExecutionTime,
                ResultsProperties = response.ResultsProperties,
                ExitCode = response.ExitCode,
                ErrorCode = response.ErrorCode,
                ScriptErrorCode = response.ExitCode == 0 ? ScriptErrorCode.NoError : ScriptErrorCode.ScriptNonSuccessReturnCode
            };
        }
    }
}
