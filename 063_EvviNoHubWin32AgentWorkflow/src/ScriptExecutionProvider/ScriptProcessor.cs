/*
 * Runs a script for a workflow after recording which workflow the script belongs to, and turns
 * every outcome into a ScriptExecutionResponse instead of throwing. The script-to-workflow map
 * must be saved first; if the save returns false, a failure response is returned and the executor
 * is never called. Otherwise the executor's response is returned unchanged, and Failure and
 * Blocked outcomes are logged. Any exception along the way is caught and reported as a failure
 * response.
 */
using VELVEREN.Win32.Agent.Entity.Script;
using VELVEREN.Win32.Agent.Entity.Script.Enums;
using Core.Provider.Scripts;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptExecutor;
using EvviNo.Hub.Win32Agent.Common.Util;
using AssignmentStatus = VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionStatus;

namespace EvviNo.Hub.Win32Agent.Workflow.ScriptExecutionProvider
{
    public class ScriptProcessor : IScriptProcessor
    {
        private readonly IScriptExecutor scriptExecutor;
        private readonly IScriptWorkflowMapProvider scriptWorkflowMapProvider;
        private readonly ILogger<ScriptProcessor> logger;

        public ScriptProcessor(IScriptExecutor scriptExecutor, 
                                IScriptWorkflowMapProvider scriptWorkflowMapProvider,
                                ILogger<ScriptProcessor> logger)
        {
            Enforce.NotNull(scriptExecutor, nameof(scriptExecutor));
            Enforce.NotNull(scriptWorkflowMapProvider, nameof(scriptWorkflowMapProvider));
            Enforce.NotNull(logger, nameof(logger));

            this.scriptExecutor = scriptExecutor;
            this.scriptWorkflowMapProvider = scriptWorkflowMapProvider;
            this.logger = logger;
        }

        public async Task<ScriptExecutionResponse> ExecuteScriptAsync(Guid scriptUuid, Guid workflowUuid, int executionTimeoutInSeconds)
        {
            try
            {
                // The map is saved before execution; a false result stops the method before the
                // script runs.
                bool scriptWorkflowSaveResult= await scriptWorkflowMapProvider.SaveScriptWorkflowMapAsync(scriptUuid, workflowUuid)
                                                                              .ConfigureAwait(false);
                if (!scriptWorkflowSaveResult)
                {
                    // Built here instead of thrown, so callers always get a response whose
                    // ScriptErrorCode they can map to a workflow status.
                    return new ScriptExecutionResponse
                    {
                        ExecutionStatus = AssignmentStatus.Failure,
                        Errors = "Script workflow map save failed. Please check device logs.",
                        ScriptErrorCode = ScriptErrorCode.ScriptMapSave_Failed,
                    };
                }

                ScriptExecutionResponse scriptExecutionResult =   await scriptExecutor.ExecuteScriptAsync(scriptUuid, executionTimeoutInSeconds)
                                                                                      .ConfigureAwait(false);
                // If the executor returns null and Enforce.NotNull throws, the catch below turns
                // that into a failure response.
                Enforce.NotNull(scriptExecutionResult, nameof(scriptExecutionResult));

                // Only Failure and Blocked statuses are logged; any other status is returned
                // without logging.
                if (scriptExecutionResult.ExecutionStatus == AssignmentStatus.Failure)
                    logger.LogError("The script execution failed for {scriptUuid} , due to reason : {Reason}", scriptUuid, scriptExecutionResult.Errors);
                else if(scriptExecutionResult.ExecutionStatus == AssignmentStatus.Blocked)
                    logger.LogError("The script execution blocked for {scriptUuid} , due to reason : {Reason}", scriptUuid, scriptExecutionResult.Errors);

                return scriptExecutionResult;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Script Execution failed {scriptUuid}.", scriptUuid);
                // This response carries ScriptMapSave_Failed whatever threw, so an exception from
                // the executor is reported with the same code as a failed map save.
                return new ScriptExecutionResponse
                {
                    ExecutionStatus = AssignmentStatus.Failure,
                    Errors = ex.Message,
                    ScriptErrorCode = ScriptErrorCode.ScriptMapSave_Failed,
                };
            }
        }
    }
}
