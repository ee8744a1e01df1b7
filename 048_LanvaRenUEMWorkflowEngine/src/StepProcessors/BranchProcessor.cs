/*
 * Runs a branch step by executing the given workflow through the workflow executor for the current
 * context. It then turns the executor's workflow status into a step result. Every status except
 * InProgress goes to the execution result processor before it is returned. InProgress returns
 * early, so nothing is processed while the branch is still running.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.StepProcessors
{
    public class BranchProcessor : IBranchProcessor
    {
        private readonly IWorkflowExecutor workflowExecutor;
        private readonly IExecutionResultProcessor executionResultProcessor;
        private readonly ILogger<BranchProcessor> logger;

        public BranchProcessor(
           IWorkflowExecutor workflowExecutor,
           IExecutionResultProcessor executionResultProcessor,
           ILogger<BranchProcessor> logger)
        {
            this.workflowExecutor = workflowExecutor;
            this.executionResultProcessor = executionResultProcessor;
            this.logger = logger;
        }

        public async Task<WorkflowStepExecutionResult> ProcessAsync(WorkflowStep workflowStep, StepExecutionContext context, Workflow workflow, bool workflowRefactorEnabled = false)
        {
            this.logger.LogDebug("Processing Branch step:{@Step} workflow:{WorkflowUuid}", workflowStep, workflow.WorkflowUuid);

            // The step UUID is passed as a string together with the context identifier and the
            // refactor flag. Only the returned Status is used below.
            var executionStatus = await this.workflowExecutor.ExecuteAsync(
                workflow, context.ContextIdentifier, workflowRefactorEnabled, workflowStep.StepUuid.ToString());

            this.logger.LogDebug("Branch step status:{Status} workflow:{WorkflowUuid}", executionStatus.Status, workflow.WorkflowUuid);

            WorkflowStepExecutionResult executionResult;

            switch (executionStatus.Status)
            {
                case WorkflowStatus.InProgress:
                    // Returns without calling ProcessExecutionResultAsync, so an in-progress
                    // branch produces no processed result on this call.
                    return WorkflowStepExecutionResult.InProgress();

                case WorkflowStatus.Completed:
                    executionResult = WorkflowStepExecutionResult.Next();
                    break;

                case WorkflowStatus.CompletedWithException:
                    executionResult = WorkflowStepExecutionResult.CompletedWithException();
                    break;

                case WorkflowStatus.Blocked:
                    executionResult = WorkflowStepExecutionResult.Block(WorkflowStepStatusCode.STEP_IN_GROUP_BLOCKED);
                    break;

                // Any status not matched above falls here and becomes a failed step with
                // STEP_IN_GROUP_FAILED and BranchFailed.
                default: // When we have any unhandled exeutionstatus.
                    executionResult = WorkflowStepExecutionResult.Failed(
                        WorkflowStepStatusCode.STEP_IN_GROUP_FAILED, ExecutionErrorCode.BranchFailed);
                    break;
            }

            // Reached only for the non-InProgress mappings. The result is processed first and then
            // returned unchanged to the caller.
            await this.executionResultProcessor.ProcessExecutionResultAsync(executionResult, context, workflow);

            return executionResult;
        }
    }
}
