/*
 * Handles a wait step. It reads the wait duration from the step's Parameters and lets the
 * time-window policy defer the step. Otherwise it schedules a wait message for the same step after
 * that many seconds and reports the step as waiting for that schedule, setting no next step or end
 * flag.
 */
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Services;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.StepProcessors
{
    public class WaitProcessor : IStepProcessor
    {
        private readonly ILogger<WaitProcessor> logger;
        private readonly IScheduler scheduler;
        private readonly ITimeWindowPolicyEvaluator timeWindowPolicyEvaluator;

        public WaitProcessor(ILogger<WaitProcessor> logger, IScheduler scheduler, ITimeWindowPolicyEvaluator timeWindowPolicyEvaluator)
        {
            this.logger = logger;
            this.scheduler = scheduler;
            this.timeWindowPolicyEvaluator = timeWindowPolicyEvaluator;
        }

        public async Task<WorkflowStepExecutionResult> ProcessAsync(WorkflowStep workflowStep, StepExecutionContext context, Workflow workflow, bool workflowRefactorEnabled = false)
        {
            logger.LogDebug("Processing Wait step:{@Step} workflow:{WorkflowUuid}", workflowStep, workflow.WorkflowUuid);

            // Parameters are deserialized before the time-window check, so malformed JSON throws
            // even when the step would have been deferred.
            var waitStep = JsonConvert.DeserializeObject<Entity.Wait>(workflowStep.Parameters);
            var timeWindowResult = await timeWindowPolicyEvaluator.ExecutePolicyAsync(workflowStep.TimeWindowPolicy, context).ConfigureAwait(false);
            if (timeWindowResult.Status == WorkflowStepStatus.WaitingForTimeWindow)
            {
                // A deferred step returns without scheduling, so no wait schedule is created on
                // this call.
                return timeWindowResult;
            }

            // With Seconds 30 the schedule is due 30 seconds from now; it carries the step name,
            // workflow UUID, context identifier and correlation ID taken from the context rather
            // than from workflowStep.
            await this.scheduler.ScheduleAsync(new WorkflowStepWaitSchedule(context.StepName, context.WorkflowUuid, context.ContextIdentifier, context.CorrelationId), TimeSpan.FromSeconds(waitStep.Seconds)).ConfigureAwait(false);
            return WorkflowStepExecutionResult.WaitingForSchedule(Enums.WorkflowStepStatusCode.WAITING_BEFORE_STEP, context.Data);

        }
    }
}
