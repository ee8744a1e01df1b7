/*
 * Turns a blocked-step event into a Block result that keeps the message's step execution info,
 * then passes it with the message to the shared step event result handler, which picks the next
 * step and resumes the workflow.
 */
namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Handlers
{
    using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::Microsoft.Extensions.Logging;
    using System.Threading.Tasks;

    public class HandleWorkflowStepBlocked : IWorkflowStepEventHandler<WorkflowStepBlockedEvent>
    {
        private readonly IWorkflowStepEventResultHandler workflowStepEventResultHandler;
        private readonly ILogger<HandleWorkflowStepBlocked> logger;

        public HandleWorkflowStepBlocked(
            IWorkflowStepEventResultHandler workflowStepEventResultHandler,
            ILogger<HandleWorkflowStepBlocked> logger)
        {
            this.workflowStepEventResultHandler = workflowStepEventResultHandler;
            this.logger = logger;
        }

        public async Task HandleAsync(WorkflowStepBlockedEvent message)
        {
            // Logged at warning level; the @ in the template makes the logger record the whole
            // message as structured data.
            logger.LogWarning("Received '{EventType}' : {@EventData}", nameof(WorkflowStepBlockedEvent), message);
            var result = WorkflowStepExecutionResult.Block(message.StepExecutionInfo);
            await workflowStepEventResultHandler.HandleAsync(message, result);
        }
    }
}
