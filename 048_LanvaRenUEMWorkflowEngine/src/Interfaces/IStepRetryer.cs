/*
 * Declares retry handling for a step: deciding from an execution result whether to retry,
 * consuming an attempt, and reading the retry plan.
 */
namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    using LanvaRen.UEM.WorkflowEngine.Entity;
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using System;
    using System.Threading.Tasks;

    public interface IStepRetryer
    {
        Task<bool> IsRetryNeededAsync(WorkflowStep workflowStep, WorkflowStepExecutionResult workflowStepExecutionResult, Guid stepExecutionContextId);

        /// <summary>
        /// Takes the execution context id, which GetRetryPlan does not, and is asynchronous.
        /// </summary>
        Task<Retry> DecreaseRetryAttemptAsync(WorkflowStep workflowStep, ExecutionErrorCode executionErrorCode, Guid stepExecutionContextId);

        Retry GetRetryPlan(WorkflowStep workflowStep, ExecutionErrorCode executionErrorCode);
    }
}
