/*
 * Handles a step-success event by building a plain Next result and passing it to the shared result
 * handler, which decides the following step and resumes the workflow.
 */
namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Handlers
{
    using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::Microsoft.Extensions.Logging;
    using System.Threading.Tasks;

    public class HandleWorkflowStepSuccess : IWorkflowStepEventHandler<WorkflowStepSuccessEvent>
    {
        private readonly IWorkflowStepEventResultHandler workflowStepEventResultHandler;
        private readonly ILogger<HandleWorkflowStepSuccess> logger;

        public HandleWorkflowStepSuccess(
            IWorkflowStepEventResultHandler workflowStepEventResultHandler,
            ILogger<HandleWorkflowStepSuccess> logger)
        {
            this.workflowStepEventResultHandler = workflowStepEventResultHandler;
            this.logger = logger;
        }

        public async Task HandleAsync(WorkflowStepSuccessEvent message)
        {
            // Success is logged at debug level, unlike the warning level used for blocked,
            // conflicting and failed steps.
            logger.LogDebug("Received {EventType} : {@EventData}", nameof(WorkflowStepSuccessEvent), message);
            // No step info is attached; the shared handler rebuilds the step context from the
            // stored step status.
            var result = WorkflowStepExecutionResult.Next();
            await workflowStepEventResultHandler.HandleAsync(message, result);
        }
    }
}
