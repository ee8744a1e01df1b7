/*
 * Runs a task step. The time-window policy may defer it first; otherwise a timeout is scheduled
 * when one is configured, an override creator may short-circuit the step, and the executor named
 * by the step's resource is built and run. The result is post-processed in a fixed order: null and
 * wait-for-event results leave early, a needed retry replaces the result with a delayed re-run of
 * the same step, failures go to a matching catch, and other results are marked as ending the
 * workflow or pointed at the next step. Exceptions from the executor become failed results, so
 * they pass through the same retry and catch handling.
 */
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Factories;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Interfaces.Overrides;
using LanvaRen.UEM.WorkflowEngine.Services;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.StepProcessors
{
    public class TaskProcessor : IStepProcessor
    {
        private readonly IServiceFactory stepExecutorFactory;
        private readonly IStepRetryer stepRetryer;
        private readonly ILogger<TaskProcessor> logger;
        private readonly ITimeWindowPolicyEvaluator timeWindowPolicyEvaluator;
        private readonly IStepOverrideCreator stepOverrideCreator;
        private readonly IScheduler scheduler;

        public TaskProcessor(IServiceFactory stepExecutorFactory, ILogger<TaskProcessor> logger, IStepRetryer stepRetryer, ITimeWindowPolicyEvaluator timeWindowPolicyEvaluator, IStepOverrideCreator stepOverrideCreator, IScheduler scheduler)
        {
            this.stepExecutorFactory = stepExecutorFactory;
            this.logger = logger;
            this.stepRetryer = stepRetryer;
            this.stepOverrideCreator = stepOverrideCreator;
            this.timeWindowPolicyEvaluator = timeWindowPolicyEvaluator;
            this.scheduler = scheduler;
        }

        public async Task<WorkflowStepExecutionResult> ProcessAsync(WorkflowStep workflowStep, StepExecutionContext context, Workflow workflow, bool workflowRefactorEnabled = false)
        {
            logger.LogDebug("Processing Task step:{@Step} workflow:{WorkflowUuid}", workflowStep, workflow.WorkflowUuid);

            var timeWindowResult = await timeWindowPolicyEvaluator.ExecutePolicyAsync(workflowStep.TimeWindowPolicy, context).ConfigureAwait(false);
            if (timeWindowResult.Status == WorkflowStepStatus.WaitingForTimeWindow)
            {
                return timeWindowResult;
            }

            // The timeout is scheduled before the override check and execution, so it is scheduled
            // even when the step returns early below; with TimeoutSeconds 300 the schedule is due
            // after five minutes and carries STEP_TIME_OUT info.
            if (workflowStep.TimeoutSeconds > 0)
            {
                var timeOutInfo = this.GetStepExecutionInfo(Enums.WorkflowStepStatusCode.STEP_TIME_OUT);

                await this.scheduler.ScheduleAsync(new WorkflowStepTimeoutSchedule(workflowStep.StepName, workflow.WorkflowUuid, context.CorrelationId, context.ContextIdentifier, timeOutInfo), TimeSpan.FromSeconds(workflowStep.TimeoutSeconds)).ConfigureAwait(false);
            }

            if (await this.stepOverrideCreator.IsWorkflowOverrideSupportedForStepAsync(workflowStep.Resource, context.WorkflowUuid).ConfigureAwait(false))
            {
                var overrideStatus = await this.stepOverrideCreator.CreateOverrideFromStepAsync(workflowStep, context).ConfigureAwait(false);
                // Only the Feedback behavior stops here with a wait-for-event result; any other
                // override status still falls through to running the executor.
                if (overrideStatus == Enums.OverrideBehavior.Feedback)
                {
                    return WorkflowStepExecutionResult.WaitForEvent("Override request queued for DSM.");
                }
            }

            var stepExecutor = this.InitializeStepExecutor(workflowStep);
            var executionResult = await this.ExecuteStepAsync(workflowStep, context, stepExecutor);
            return executionResult;
        }

        private IStepExecutor InitializeStepExecutor(WorkflowStep workflowStep)
        {
            // The executor key is the last colon-separated segment, so "a:b:runScript" gives
            // "runScript", and a resource with no colon is used whole.
            var resources = workflowStep.Resource.Split(':');
            var executorKey = resources.LastOrDefault();
            var stepExecutor = this.stepExecutorFactory.GetInstance<IStepExecutor>(executorKey);

            if (stepExecutor == null)
            {
                throw new ArgumentException($"'{executorKey}' type is not registered");
            }

            // The Parameter property is looked up by name on the executor's runtime type, and the
            // step's Parameters JSON is deserialized into that property's declared type before
            // being assigned, so each executor receives its own typed parameter object.
            var prop = stepExecutor.GetType().GetProperty("Parameter");
            if (prop == null)
            {
                throw new ArgumentException("'Parameter' property is missing in the step executor");
            }

            var parameter = JsonConvert.DeserializeObject(workflowStep.Parameters, prop.PropertyType);
            prop.SetValue(stepExecutor, parameter);

            return stepExecutor;

        }

        private async Task<WorkflowStepExecutionResult> ExecuteStepAsync(WorkflowStep workflowStep, StepExecutionContext context , IStepExecutor stepExecutor)
        {
            WorkflowStepExecutionResult result = await CallStepExecutorAsync(context, stepExecutor);

            // A null result from the executor is turned into a wait-for-event result instead of a
            // failure.
            if (result == null)
            {
                this.logger.LogDebug("StepExecutor returned null WorkflowStepExecutionResult, returing Waiting for event. WorkflowUuid:{WorkflowUuid} StepName:{StepName}",context.WorkflowUuid,context.StepName);
                return WorkflowStepExecutionResult.WaitForEvent("Waiting for event");
            }
            
            // Waiting results skip retry, catch and next-step handling entirely.
            if (result.Status == WorkflowStepStatus.WaitingForEvent)
            {
                return result;
            }

            // Retries are checked before catches, so a retryable failure is re-run rather than
            // caught; if a retry is needed but no plan is returned, the result falls through to
            // the handling below.
            var isRetryNeeded = await stepRetryer.IsRetryNeededAsync(workflowStep, result, context.ContextIdentifier);

            if (isRetryNeeded)
            {
                var retryPlan = stepRetryer.GetRetryPlan(workflowStep, result.StepExecutionErrorCode);

                if (retryPlan != null)
                {
                    result = await PrepareStepForRetryAsync(context, retryPlan, workflowStep, result.StepExecutionErrorCode);
                    return result;
                }

            }

            if (result.Status == WorkflowStepStatus.Failed)
            {
                // A catch listing the exact error code wins over one listing the All code,
                // whatever their order in Catches; a null Catches list yields no catch entry.
                var catchEntry = workflowStep.Catches?.FirstOrDefault(r => r.ErrorEquals.Contains(result.StepExecutionErrorCode.Value)) ??
                                 workflowStep.Catches?.FirstOrDefault(c => c.ErrorEquals.Contains(Enums.ExecutionErrorCode.All.Value));

                if (catchEntry != null)
                {
                    result.IsErrorCaught = true;
                    // The catch's Next must be a GUID string, since Guid.Parse throws a
                    // FormatException otherwise.
                    result.NextStepToExecute = Guid.Parse(catchEntry.Next);
                    return result;
                }

                // A failed step returns here whether caught or not, so the step's End and Next
                // settings are never applied to failures.
                return result;
            }

            if (workflowStep.End)
            {
                result.EndWorkflow = true;
                return result;
            }

            if (!string.IsNullOrWhiteSpace(workflowStep.Next))
            {
                // Only Completed and VersionConflictResolved results move on to the step's Next;
                // other statuses leave NextStepToExecute as the executor set it.
                if (result.Status == WorkflowStepStatus.Completed || result.Status == WorkflowStepStatus.VersionConflictResolved)
                {
                    result.NextStepToExecute = Guid.Parse(workflowStep.Next);
                }
            }
            logger.LogDebug("Step:{StepName} workflow:{WorkflowUuid} Execution Info:{StepExecutionInfo}", context.StepName, context.WorkflowUuid, result.StepExecutionInfo);

            return result;
        }

        private async Task<WorkflowStepExecutionResult> PrepareStepForRetryAsync(StepExecutionContext context, Entity.Retry retryPlan, WorkflowStep workflowStep, Enums.ExecutionErrorCode stepExecutionErrorCode)
        {
            // The attempt count is captured before the decrement so that the difference afterwards
            // gives the retry number.
            var originalMaxRetry = retryPlan.MaxAttempts;
            retryPlan = await stepRetryer.DecreaseRetryAttemptAsync(workflowStep, stepExecutionErrorCode, context.ContextIdentifier);

            var retryCount = originalMaxRetry - retryPlan.MaxAttempts;
            // The delay grows linearly with the retry number: with BackoffRate 2 and
            // IntervalSeconds 10, a decrease from 3 to 2 attempts gives retryCount 1 and a
            // 20-second interval.
            var calculatedInterval = TimeSpan.FromSeconds((retryPlan.BackoffRate * retryPlan.IntervalSeconds) * (retryCount));

            this.logger.LogDebug("{StepName} in workflow:{WorkflowUuid} is setup to be retried. Remaining retries are {RetryCount}",context.StepName,context.WorkflowUuid, retryCount);
            var result = WorkflowStepExecutionResult.WaitingToBeRetried("Step to be retried.", calculatedInterval);
            // Pointing the next step at this step's own UUID makes the delayed re-run target this
            // same step.
            result.NextStepToExecute = workflowStep.StepUuid;

            return result;
        }

        private async Task<WorkflowStepExecutionResult> CallStepExecutorAsync(StepExecutionContext context, IStepExecutor stepExecutor)
        {
            WorkflowStepExecutionResult result;
            try
            {
                result = await stepExecutor.ExecuteAsync(context);

            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Error executing the workflow step , setting the status to failed. StepName:{StepName} workflow:{WorkflowUuid}", context.StepName, context.WorkflowUuid);
                logger.LogError("Failed to CallStepExecutorAsync, StackTrace:{StackTrace}", Environment.StackTrace);
                // The exception message becomes the execution log and the error code is Runtime,
                // so a catch listing Runtime or All can route thrown exceptions.
                result = WorkflowStepExecutionResult.Failed(new Entity.StepExecutionInfo { StatusInfo = new Models.StatusInfo { Code = Extensions.WorkflowStepStatusCodeExtensions.GetValue(Enums.WorkflowStepStatusCode.STEP_FAILED_TO_EXECUTE) }, ExecutionLogs = e.Message }, Enums.ExecutionErrorCode.Runtime, context.Data);
            }

            return result;
        }

        private Entity.StepExecutionInfo GetStepExecutionInfo(Enums.WorkflowStepStatusCode workflowStepStatusCode)
        {
            // Builds status info with the given code and an empty data dictionary, used here as
            // the payload of the timeout schedule.
            return new Entity.StepExecutionInfo
            {
                StatusInfo = new Models.StatusInfo
                {
                    Code = workflowStepStatusCode.GetValue(),
                    Data = new System.Collections.Generic.Dictionary<string, string>()
                }
            };
        }
    }
}
