/*
 * Checks whether a step may run now under its time window policy, and schedules a later recheck
 * when it may not. EvaluatePolicyAsync resolves a named choice-value provider for the policy's
 * check type and asks it about the policy's window type. It maps the answer to the in-progress or
 * waiting result. ExecutePolicyAsync then schedules a waiting-for-time-window message after
 * IntervalBetweenChecks seconds when the result is waiting. Both results are static instances, so
 * every call returns the same object for each outcome.
 */
using System.Collections.Generic;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
using LanvaRen.UEM.WorkflowEngine.Factories;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    using System;
    using LanvaRen.UEM.WorkflowEngine.Entity;
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using Newtonsoft.Json.Linq;
    using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages;

    public sealed class TimeWindowPolicyEvaluator : ITimeWindowPolicyEvaluator
    {
        /// <summary>
        /// Provider names passed to the service factory. A check type missing from this map makes
        /// the lookup throw KeyNotFoundException.
        /// </summary>
        private static readonly IReadOnlyDictionary<TimeWindowCheckType, string> TimeWindowCheckProviderMapping =
            new Dictionary<TimeWindowCheckType, string>
            {
                { TimeWindowCheckType.In, "Device.IsInTimeWindow" },
                { TimeWindowCheckType.Out, "Device.IsNotInTimeWindow" }
            };

        // The step is allowed to be executed
        private static readonly WorkflowStepExecutionResult InProgress = WorkflowStepExecutionResult.InProgress();

        // Step is not compliant with the time window policy and should wait for another time window policy event
        private static readonly WorkflowStepExecutionResult WaitingForTimeWindow =
            WorkflowStepExecutionResult.WaitingForTimeWindow(WorkflowStepStatusCode.WAITING_FOR_TIME_WINDOW, null);

        private readonly ILogger<TimeWindowPolicyEvaluator> logger;
        private readonly IServiceFactory stepExecutorFactory;
        private readonly IScheduler scheduler;

        public TimeWindowPolicyEvaluator(IServiceFactory stepExecutorFactory, ILogger<TimeWindowPolicyEvaluator> logger, IScheduler scheduler)
        {
            this.stepExecutorFactory = stepExecutorFactory;
            this.logger = logger;
            this.scheduler = scheduler;
        }

        public async Task<WorkflowStepExecutionResult> ExecutePolicyAsync(TimeWindowPolicy timeWindowPolicy, StepExecutionContext context)
        {
            // No policy places no restriction on timing, so the step may proceed.
            if (timeWindowPolicy == null)
            {
                return InProgress;
            }

            logger.LogDebug("Evaluating the policy {@TimeWindowPolicy} for step:{StepName} uuid:{StepUuid} workflow:{WorkflowUuid}", timeWindowPolicy, context.StepName, context.StepUuid, context.WorkflowUuid);

            var policyEvaluationResult = await EvaluatePolicyAsync(timeWindowPolicy, context).ConfigureAwait(false);

            // Only the waiting outcome schedules a recheck. In-progress results return at once.
            if (policyEvaluationResult.Status == WorkflowStepStatus.WaitingForTimeWindow)
            {
                logger.LogDebug("The step with uuid {StepUuid} is not compliant with the time window policy workflow:{WorkflowUuid}", context.StepUuid, context.WorkflowUuid);
                // The message identifies the step by name, workflow uuid, context identifier and
                // correlation id, and is delayed by the policy's interval in seconds.
                await scheduler.ScheduleAsync(
                    new WorkflowStepWaitingForTimeWindowSchedule(
                        context.StepName,
                        context.WorkflowUuid,
                        context.ContextIdentifier,
                        context.CorrelationId),
                    TimeSpan.FromSeconds(timeWindowPolicy.IntervalBetweenChecks)).ConfigureAwait(false);
            }

            return policyEvaluationResult;
        }

        private async Task<WorkflowStepExecutionResult> EvaluatePolicyAsync(TimeWindowPolicy policy, StepExecutionContext context)
        {
            var provider = stepExecutorFactory.GetInstance<IChoiceValueProvider>(TimeWindowCheckProviderMapping[policy.CheckType]);
            var timeWindowInformationResponse = await provider.GetValueAsync(context, new[] { policy.TimeWindowType }).ConfigureAwait(false);
            // Reads the top-level value property of the provider's response.
            var value = timeWindowInformationResponse.SelectToken("$.value");
            // Only an explicit false counts as outside the window. A missing or null value token
            // counts as inside. For example, {"value": false} yields waiting, while {} yields in
            // progress.
            var isWithinTimeWindow = value?.Value<bool>() != false;
            return isWithinTimeWindow ? InProgress : WaitingForTimeWindow;
        }
    }
}
