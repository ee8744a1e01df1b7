/*
 * Runs one script as a workflow step and turns the script processor's response into a workflow
 * result. ExecuteAsync passes the script id from Parameter, the workflow id and the context
 * timeout to the processor, then switches on the returned execution status. Executed moves on to
 * the next step. Blocked and Failed carry a StepExecutionInfo built by
 * MapToWorkflowStepExecutionInfo. Any other status becomes a general failure. Parameter must be
 * assigned before ExecuteAsync is called, because it is read without a null check.
 */
using VELVEREN.Win32.Agent.Entity.Script;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Agent.Entity;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow.ScriptExecutionProvider;
using EvviNo.Hub.Win32Agent.Workflow.StatusCode;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    /// <summary>
    /// Workflow step executor class
    /// </summary>
    public class ExecuteScript : IStepExecutor
    {
        private readonly IScriptProcessor scriptProcessor = null;
        private readonly ILogger<ExecuteScript> logger = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExecuteScript"/> class.
        /// </summary>
        /// <param name="scriptProcessor">Script processor object</param>
        /// <param name="logger">Logger object</param>
        public ExecuteScript(IScriptProcessor scriptProcessor, ILogger<ExecuteScript> logger)
        {
            // Dependencies are stored as given, with no null check, so a null argument only
            // surfaces when ExecuteAsync first uses it.
            this.scriptProcessor = scriptProcessor;
            this.logger = logger;
        }

        /// <summary>
        /// Gets or sets the workflow step params
        /// </summary>
        public ScriptExecutorParameters Parameter { get; set; }

        /// <summary>
        /// Executes the script unit of work
        /// </summary>
        /// <param name="context">Workflow step execution context</param>
        /// <returns>Returns Next/Failed/Blocked based on the execution operation</returns>
        public async Task<WorkflowStepExecutionResult> ExecuteAsync(StepExecutionContext context)
        {
            // Every branch of the switch below assigns this, so the method never returns null from
            // here.
            WorkflowStepExecutionResult scriptExecution = null;

            // Execute Script
            var scriptResponse = await this.scriptProcessor.ExecuteScriptAsync(this.Parameter.ScriptUuid, context.WorkflowUuid, context.TimeoutInSeconds).ConfigureAwait(false);
            // Created up front so the default branch can fill it in. The Blocked and Failed
            // branches replace it with a mapped instance, and the Executed branch does not use it.
            StepExecutionInfo stepExecutionInfo = new StepExecutionInfo();

            switch (scriptResponse.ExecutionStatus)
            {
                case ExecutionStatus.Blocked:
                    // The raw Errors text is logged as the reason even when the mapping below
                    // leaves it out of ExecutionLogs.
                    this.logger.LogError("Execution of script {ScriptUuid} in step {StepName} of workflow {WorkflowUuid} is blocked due to the reason : {Reason}", this.Parameter.ScriptUuid, context.StepName, context.WorkflowUuid, scriptResponse.Errors);
                    stepExecutionInfo = MapToWorkflowStepExecutionInfo(scriptResponse);
                    scriptExecution = WorkflowStepExecutionResult.Block(stepExecutionInfo);
                    break;
                case ExecutionStatus.Failed:
                    this.logger.LogError("Execution of script {ScriptUuid} in step {StepName} of workflow {WorkflowUuid} failed due to the reason : {Reason}", this.Parameter.ScriptUuid, context.StepName, context.WorkflowUuid, scriptResponse.Errors);
                    stepExecutionInfo = MapToWorkflowStepExecutionInfo(scriptResponse);
                    // Exit code 408 selects Timeout as the error code, and any other exit code,
                    // e.g. 1, reports TaskFailed.
                    scriptExecution = WorkflowStepExecutionResult.Failed(stepExecutionInfo, scriptResponse.ExitCode == 408 ? ExecutionErrorCode.Timeout : ExecutionErrorCode.TaskFailed);
                    break;
                case ExecutionStatus.Executed:
                    // Success carries no StepExecutionInfo, and the status name itself is logged
                    // as the message.
                    this.logger.LogInformation("Step {StepName} of workflow {WorkflowUuid} completed moving on to next step. Message : {Reason}", context.StepName, context.WorkflowUuid, scriptResponse.ExecutionStatus.ToString());
                    scriptExecution = WorkflowStepExecutionResult.Next();
                    break;
                default:
                    // Any status not handled above is reported as a general failure with a fixed
                    // log text instead of the response's own errors.
                    stepExecutionInfo.StatusInfo = new LanvaRen.UEM.WorkflowEngine.Models.StatusInfo
                    {
                        Code = WorkflowStepStatusCode.GeneralFailure.GetValue(),
                    };
                    stepExecutionInfo.ExecutionLogs = "Unknown error.";
                    this.logger.LogError("Execution of script {ScriptUuid} in step {StepName} of workflow {WorkflowUuid} failed due to the reason : {Reason}", this.Parameter.ScriptUuid, context.StepName, context.WorkflowUuid, "Unknown error occurred");
                    scriptExecution = WorkflowStepExecutionResult.Failed(stepExecutionInfo, ExecutionErrorCode.TaskFailed);
                    break;
            }

            return scriptExecution;
        }

        private StepExecutionInfo MapToWorkflowStepExecutionInfo(ScriptExecutionResponse scriptResponse)
        {
            // StatusInfo is always created, so callers get a non-null object even when no code is
            // mapped and Code keeps its default.
            StepExecutionInfo stepExecutionInfo = new StepExecutionInfo()
            {
                StatusInfo = new LanvaRen.UEM.WorkflowEngine.Models.StatusInfo(),
            };

            // The script's own error code takes precedence over the processor error code. If both
            // are null, Code stays unset.
            if (scriptResponse.ScriptErrorCode != null)
            {
                stepExecutionInfo.StatusInfo.Code = WorkflowStatusMapperUtils.MapResourceCodeToWorkflow(scriptResponse.ScriptErrorCode.Value).GetValue();
            }
            else if (scriptResponse.ErrorCode != null)
            {
                stepExecutionInfo.StatusInfo.Code = WorkflowStatusMapperUtils.MapResourceCodeToWorkflow(scriptResponse.ErrorCode.Value).GetValue();
            }

            // Errors text is copied to ExecutionLogs unless the processor error is one of these
            // two codes or the text is blank. A null ErrorCode compares unequal to both codes, so
            // it does not prevent the copy.
            if (scriptResponse.ErrorCode != PowershellErrorCode.EndpointDisconnected
                && scriptResponse.ErrorCode != PowershellErrorCode.SystemContextExecutionNotSupported
                && !string.IsNullOrWhiteSpace(scriptResponse.Errors))
            {
                stepExecutionInfo.ExecutionLogs = scriptResponse.Errors;
            }

            return stepExecutionInfo;
        }
    }
}
