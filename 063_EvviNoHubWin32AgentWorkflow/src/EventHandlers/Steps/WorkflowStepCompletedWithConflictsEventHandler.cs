using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Steps
{
    /// <summary>
    /// The workflow step completed with conflicts event handler.
    /// </summary>
    public class WorkflowStepCompletedWithConflictsEventHandler : IWorkflowStepEventHandler<WorkflowStepCompletedWithConflictsEvent>
    {
        private readonly IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler;
        private readonly ILogger<WorkflowStepCompletedWithConflictsEventHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStepCompletedWithConflictsEventHandler"/> class.
        /// </summary>
        /// <param name="workflowStepStatusReportingScheduler">The workflowStepStatusReportingScheduler instance.</param>
        /// <param name="logger">The logger instance.</param>
        public WorkflowStepCompletedWithConflictsEventHandler(IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler, ILogger<WorkflowStepCompletedWithConflictsEventHandler> logger)
        {
            this.workflowStepStatusReportingScheduler = workflowStepStatusReportingScheduler;
            this.logger = logger;
        }

        /// <summary>
        /// Handles WorkflowStepCompletedWithConflicts Event 
        /// </summary>
        /// <param name="message">Workflow step completed with conflicts event</param>
        /// <returns>Task</returns>
        public Task HandleAsync(WorkflowStepCompletedWithConflictsEvent message)
        {
            this.logger.LogWarning("Received '{EventType}' : {@EventData}", nameof(WorkflowStepCompletedWithConflictsEvent), message);
            this.workflowStepStatusReportingScheduler.AccumulateWorkFlowStepReported(message.ContextIdentifier, message.WorkflowUuid);

            return Task.CompletedTask;
        }
    }
}
