/*
 * Maps a step-failure event to a Failed result that carries the step execution info and the error
 * code, then hands it to the shared result handler, where the error code drives the retry-or-catch
 * decision.
 */
namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Handlers
{
    using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::Microsoft.Extensions.Logging;
    using System.Threading.Tasks;

    public class HandleWorkflowStepFailure : IWorkflowStepEventHandler<WorkflowStepFailureEvent>
    {
        private readonly IWorkflowStepEventResultHandler workflowStepEventResultHandler;
        private readonly ILogger<HandleWorkflowStepFailure> logger;

        public HandleWorkflowStepFailure(
            IWorkflowStepEventResultHandler workflowStepEventResultHandler,
            ILogger<HandleWorkflowStepFailure> logger)
        {
            this.workflowStepEventResultHandler = workflowStepEventResultHandler;
            this.logger = logger;
        }

        public async Task HandleAsync(WorkflowStepFailureEvent message)
        {
            logger.LogWarning("Received '{EventType}' : {@EventData}", nameof(WorkflowStepFailureEvent), message);
            // This error code is matched against the ErrorEquals lists of the step's retry and
            // catch rules, so it has to be carried through here.
            var result = WorkflowStepExecutionResult.Failed(message.StepExecutionInfo, message.StepExecutionErrorCode);
            await workflowStepEventResultHandler.HandleAsync(message, result);
        }
    }
}
