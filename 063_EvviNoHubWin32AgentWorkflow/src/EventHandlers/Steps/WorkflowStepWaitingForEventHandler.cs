using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Steps
{
    /// <summary>
    /// Workflow step waiting for event handler
    /// </summary>
    public class WorkflowStepWaitingForEventHandler : IWorkflowStepEventHandler<WorkflowStepWaitingForEvent>
    {
        private readonly ILogger<WorkflowStepWaitingForEventHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStepWaitingForEventHandler"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        public WorkflowStepWaitingForEventHandler(ILogger<WorkflowStepWaitingForEventHandler> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Handles the <see cref="WorkflowStepWaitingForEvent"/>
        /// </summary>
        /// <param name="message">WorkflowStepWaitingForEvent.</param>
        /// <returns>Task.</returns>
        public Task HandleAsync(WorkflowStepWaitingForEvent message)
        {
            this.logger.LogDebug("Received '{EventType}' : {@EventData}", nameof(WorkflowStepWaitingForEvent), message);
            return Task.CompletedTask;
        }
    }
}
