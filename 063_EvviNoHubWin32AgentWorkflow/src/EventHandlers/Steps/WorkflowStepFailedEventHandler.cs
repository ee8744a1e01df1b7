using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Steps
{
    /// <summary>
    /// Workflow step failed event handler
    /// </summary>
    public class WorkflowStepFailedEventHandler : IWorkflowStepEventHandler<WorkflowStepFailedEvent>
    {
        private readonly IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler;
        private readonly ILogger<WorkflowStepFailedEventHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStepFailedEventHandler"/> class.
        /// </summary>
        /// <param name="workflowStepStatusReportingScheduler">The workflow step status reporting scheduler instance.</param>
        /// <param name="logger">The logger instance.</param>
        public WorkflowStepFailedEventHandler(
            IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler,
            ILogger<WorkflowStepFailedEventHandler> logger)
        {
            this.workflowStepStatusReportingScheduler = workflowStepStatusReportingScheduler;
            this.logger = logger;
        }

        /// <summary>
        /// Handles the <see cref="WorkflowStepFailedEvent"/>.
        /// </summary>
        /// <param name="message">The Event message.</param>
        /// <returns>Task.</returns>
        public Task HandleAsync(WorkflowStepFailedEvent message)
        {
            this.logger.LogWarning("Received '{EventType}' : {@EventData}", nameof(WorkflowStepFailedEvent), message);
            this.workflowStepStatusReportingScheduler.AccumulateWorkFlowStepReported(message.ContextIdentifier, message.WorkflowUuid);
            return Task.CompletedTask;
        }
    }
}
