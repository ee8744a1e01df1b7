using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Steps
{
    /// <summary>
    /// Workflow step completed event handler
    /// </summary>
    public class WorkflowStepCompletedEventHandler : IWorkflowStepEventHandler<WorkflowStepCompletedEvent>
    {
        private readonly IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler;
        private readonly ILogger<WorkflowStepCompletedEventHandler> logger;


        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStepCompletedEventHandler"/> class.
        /// </summary>
        /// <param name="workflowStepStatusReportingScheduler">The workflowStepStatusReportingScheduler instance.</param>
        /// <param name="logger">The logger instance.</param>
        public WorkflowStepCompletedEventHandler(
            IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler,
            ILogger<WorkflowStepCompletedEventHandler> logger)
        {
            this.workflowStepStatusReportingScheduler = workflowStepStatusReportingScheduler;
            this.logger = logger;
        }


        /// <summary>
        /// Handles WorkflowStepCompletedEvent
        /// </summary>
        /// <param name="message">Workflow step completed event</param>
        /// <returns>Task</returns>
        public Task HandleAsync(WorkflowStepCompletedEvent message)
        {
            this.logger.LogDebug("Received '{EventType}' : {@EventData}", nameof(WorkflowStepCompletedEvent), message);
            this.workflowStepStatusReportingScheduler.AccumulateWorkFlowStepReported(message.ContextIdentifier, message.WorkflowUuid);
            return Task.CompletedTask;
        }
    }
}
