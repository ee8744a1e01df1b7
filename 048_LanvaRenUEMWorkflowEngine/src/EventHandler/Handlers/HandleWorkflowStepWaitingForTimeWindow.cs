/*
 * Handles the event that announces a step is waiting for its time window by building a
 * WaitingForTimeWindow result and passing it to the shared result handler, which re-targets the
 * same step whenever the result's status is WaitingForTimeWindow before it resumes the workflow.
 */
namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Handlers
{
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::Microsoft.Extensions.Logging;
    using System.Threading.Tasks;

    public class HandleWorkflowStepWaitingForTimeWindow : IWorkflowStepEventHandler<WorkflowStepWaitingForTimeWindowEvent>
    {
        private readonly IWorkflowStepEventResultHandler workflowStepEventResultHandler;
        private readonly ILogger<HandleWorkflowStepWaitingForTimeWindow> logger;

        public HandleWorkflowStepWaitingForTimeWindow(
            IWorkflowStepEventResultHandler workflowStepEventResultHandler,
            ILogger<HandleWorkflowStepWaitingForTimeWindow> logger)
        {
            this.workflowStepEventResultHandler = workflowStepEventResultHandler;
            this.logger = logger;
        }

        public async Task HandleAsync(WorkflowStepWaitingForTimeWindowEvent message)
        {
            logger.LogDebug("Received {EventType} : {@EventData}", nameof(WorkflowStepWaitingForTimeWindowEvent), message);
            // The status code is a fixed constant and is not taken from the message.
            var result = WorkflowStepExecutionResult.WaitingForTimeWindow(WorkflowStepStatusCode.WAITING_FOR_TIME_WINDOW);
            await workflowStepEventResultHandler.HandleAsync(message, result);
        }
    }
}
