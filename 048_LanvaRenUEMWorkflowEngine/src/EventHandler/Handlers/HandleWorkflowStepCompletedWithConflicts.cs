/*
 * Converts a step-completed-with-conflicts event into a CompletedWithConflicts result that keeps
 * the message's step execution info, then hands it to the shared result handler for next-step
 * selection and workflow resumption.
 */
namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Handlers
{
    using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::Microsoft.Extensions.Logging;
    using System.Threading.Tasks;

    public class HandleWorkflowStepCompletedWithConflicts : IWorkflowStepEventHandler<WorkflowStepCompletedWithConflicts>
    {
        private readonly IWorkflowStepEventResultHandler workflowStepEventResultHandler;
        private readonly ILogger<HandleWorkflowStepCompletedWithConflicts> logger;

        public HandleWorkflowStepCompletedWithConflicts(
            IWorkflowStepEventResultHandler workflowStepEventResultHandler,
            ILogger<HandleWorkflowStepCompletedWithConflicts> logger)
        {
            this.workflowStepEventResultHandler = workflowStepEventResultHandler;
            this.logger = logger;
        }

        public async Task HandleAsync(WorkflowStepCompletedWithConflicts message)
        {
            logger.LogWarning("Received '{EventType}' : {@EventData}", nameof(WorkflowStepCompletedWithConflicts), message);
            var result = WorkflowStepExecutionResult.CompletedWithConflicts(message.StepExecutionInfo);
            // Passing the message lets the shared handler read the workflow UUID, step name,
            // context identifier and correlation ID from it.
            await workflowStepEventResultHandler.HandleAsync(message, result);
        }
    }
}
