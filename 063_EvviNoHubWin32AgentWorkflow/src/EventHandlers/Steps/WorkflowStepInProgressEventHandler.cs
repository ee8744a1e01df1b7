using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Steps
{
    /// <summary>
    /// Workflow step in progress event handler
    /// </summary>
    public class WorkflowStepInProgressEventHandler : IWorkflowStepEventHandler<WorkflowStepInProgressEvent>
    {
        private readonly ILogger<WorkflowStepInProgressEventHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStepInProgressEventHandler"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        public WorkflowStepInProgressEventHandler(ILogger<WorkflowStepInProgressEventHandler> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Handles the <see cref="WorkflowStepInProgressEvent"/>
        /// </summary>
        /// <param name="message">WorkflowStepInProgressEvent.</param>
        /// <returns>Task.</returns>
        public Task HandleAsync(WorkflowStepInProgressEvent message)
        {
            this.logger.LogDebug("Received '{EventType}' : {@EventData}", nameof(WorkflowStepInProgressEvent), message);
            return Task.CompletedTask;
        }
    }
}
