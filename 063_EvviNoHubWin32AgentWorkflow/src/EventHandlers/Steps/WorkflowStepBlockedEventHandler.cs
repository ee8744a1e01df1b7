using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Steps
{
    /// <summary>
    /// Workflow step blocked event handler.
    /// </summary>
    public class WorkflowStepBlockedEventHandler : IWorkflowStepEventHandler<WorkflowStepBlockedEvent>
    {
        private readonly ILogger<WorkflowStepBlockedEventHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStepBlockedEventHandler"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        public WorkflowStepBlockedEventHandler(ILogger<WorkflowStepBlockedEventHandler> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// When implemented in a derived class, handles a step event message of a specific flavor.
        /// </summary>
        /// <param name="message">Event message.</param>
        /// <returns>Task.</returns>
        public Task HandleAsync(WorkflowStepBlockedEvent message)
        {
            this.logger.LogWarning("Received '{EventType}' : {@EventData}", nameof(WorkflowStepBlockedEvent), message);

            return Task.CompletedTask;
        }
    }
}
