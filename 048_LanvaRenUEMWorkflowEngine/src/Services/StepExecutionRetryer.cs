/*
 * Decides whether a failed step gets another attempt, and uses up one attempt from a retry plan
 * kept in the step's persisted status. DecreaseRetryAttemptAsync loads that status and reuses its
 * stored plan, or picks one from the step definition the first time. It then decrements the
 * attempt count, marks the step WaitingToBeRetried and writes it back. IsRetryNeededAsync later
 * reads the same stored plan, so the count written by one call is what limits the next check.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    public class StepExecutionRetryer : IStepRetryer
    {
        private readonly IWorkflowStatusRepository workflowStatusRepository;

        private readonly ILogger<StepExecutionRetryer> logger;

        public StepExecutionRetryer(IWorkflowStatusRepository workflowStatusRepository, ILogger<StepExecutionRetryer> logger)
        {
            this.workflowStatusRepository = workflowStatusRepository;
            this.logger = logger;
        }

        public async Task<bool> IsRetryNeededAsync(WorkflowStep workflowStep, WorkflowStepExecutionResult workflowStepExecutionResult, Guid stepExecutionContextId)
        {
            // Any exception, including a repository failure, is logged and reported as no retry
            // rather than thrown.
            var retryNeeded = false;
            try
            {
                if (workflowStepExecutionResult.Status == WorkflowStepStatus.Failed)
                {
                    if (workflowStep.Retries != null)
                    {
                        var deviceWorkflowStepStatus = await workflowStatusRepository.GetWorkflowStepStatusAsync(workflowStep.StepUuid, stepExecutionContextId);

                        // A step already Completed, InProgress or Failed in storage is not
                        // retried.
                        if (ValidRetryState(deviceWorkflowStepStatus.Status))
                        {
                            // A null stored plan means no attempt has been used yet, so a retry is
                            // allowed. Otherwise attempts must remain. With MaxAttempts 3, three
                            // decrements reach 0 and stop retries.
                            if (deviceWorkflowStepStatus.AttemptedRetryPlan == null || deviceWorkflowStepStatus.AttemptedRetryPlan.MaxAttempts > 0)
                            {
                                retryNeeded = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, $"Exception processing Retry for step:{{@WorkflowStep}} result:{{@WorkflowStepExecutionResult}}", workflowStep, workflowStepExecutionResult);
            }

            return retryNeeded;
        }

        public async Task<Retry> DecreaseRetryAttemptAsync(WorkflowStep workflowStep, ExecutionErrorCode executionErrorCode, Guid stepExecutionContextId)
        {
            var deviceWorkflowStepStatus = await workflowStatusRepository.GetWorkflowStepStatusAsync(workflowStep.StepUuid, stepExecutionContextId);

            // Reusing the stored plan carries the remaining count across attempts. The definition
            // is consulted only when nothing is stored yet.
            var retryPlan = deviceWorkflowStepStatus.AttemptedRetryPlan ?? this.GetRetryPlan(workflowStep, executionErrorCode);

            if (retryPlan == null)
            {
                return null;
            }

            retryPlan.MaxAttempts -= 1;
            deviceWorkflowStepStatus.AttemptedRetryPlan = retryPlan;
            deviceWorkflowStepStatus.Status = WorkflowStepStatus.WaitingToBeRetried;
            deviceWorkflowStepStatus.WorkflowUuid = workflowStep.WorkflowUuid;

            // Persists the decremented plan and new status, which the next IsRetryNeededAsync call
            // reads.
            await workflowStatusRepository.AddOrUpdateWorkflowStepStatusAsync(new System.Collections.Generic.List<DeviceWorkflowStep>() { deviceWorkflowStepStatus });

            return deviceWorkflowStepStatus.AttemptedRetryPlan;
        }

        public Retry GetRetryPlan(WorkflowStep workflowStep, ExecutionErrorCode executionErrorCode)
        {
            if (workflowStep.Retries == null)
            {
                return null;
            }

            // A retry listing the exact error code takes precedence over a catch-all entry. The
            // earliest match wins.
            var retry = workflowStep.Retries.FirstOrDefault(
                r => r.ErrorEquals.Contains(executionErrorCode.Value));

            if (retry == null)
            {
                var retryAll = workflowStep.Retries.FirstOrDefault(r => r.ErrorEquals.Contains(ExecutionErrorCode.All.Value));
                // The catch-all entry is cloned, so decrementing MaxAttempts later leaves the step
                // definition's All entry unchanged.
                retry = retryAll?.Clone() as Retry;
            }

            return retry;
        }

        private bool ValidRetryState(WorkflowStepStatus dbStatus)
        {
            if (dbStatus == WorkflowStepStatus.Completed || dbStatus == WorkflowStepStatus.InProgress || dbStatus == WorkflowStepStatus.Failed)
            {
                return false;
            }

            return true;
        }
    }
}
