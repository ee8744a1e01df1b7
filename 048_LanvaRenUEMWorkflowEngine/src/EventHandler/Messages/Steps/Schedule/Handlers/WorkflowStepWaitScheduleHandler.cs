/*
 * Handles a wait schedule message by publishing a success event for the same step, workflow,
 * context and correlation ID, then returning Next; the wait finishes as soon as it is scheduled.
 */
namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule.Handlers
{
    using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::Microsoft.Extensions.Logging;
    using System.Threading.Tasks;

    public class WorkflowStepWaitScheduleHandler : IWorkflowStepScheduleHandler<WorkflowStepWaitSchedule>
    {
        private readonly ILogger<WorkflowStepWaitScheduleHandler> logger;
        private readonly IEventPublisher publisher;

        public WorkflowStepWaitScheduleHandler(
            ILogger<WorkflowStepWaitScheduleHandler> logger,
            IEventPublisher publisher)
        {
            this.logger = logger;
            this.publisher = publisher;
        }

        public async Task<WorkflowStepExecutionResult> HandleAsync(WorkflowStepWaitSchedule message)
        {
            logger.LogDebug("Received {MessageType} : {@MessageData}", nameof(WorkflowStepWaitSchedule), message);
            // Publishing comes before the return, so a publish failure propagates and Next is
            // never returned.
            await publisher.PublishWorkflowStepEventAsync(new WorkflowStepSuccessEvent(message.StepName, message.WorkflowUuid, message.ContextIdentifier, message.CorrelationId));
            // The result does not depend on what the published event later causes.
            return WorkflowStepExecutionResult.Next();
        }
    }
}
