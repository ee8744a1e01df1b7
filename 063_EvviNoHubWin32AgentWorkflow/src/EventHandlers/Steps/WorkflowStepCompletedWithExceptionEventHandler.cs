/*
 * Logs each step-completed-with-exception event at warning level and reports the event's context
 * identifier and workflow UUID to the step status reporting scheduler. The work is synchronous and
 * returns an already completed task.
 */
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Steps
{
    /// <summary>
    /// WorkflowStepCompletedWithExceptionEventHandler
    /// </summary>
    public class WorkflowStepCompletedWithExceptionEventHandler : IWorkflowStepEventHandler<WorkflowStepCompletedWithExceptionEvent>
    {
        /// <summary>
        /// The completed, conflict, failed and waiting-to-be-retried handlers make the same
        /// AccumulateWorkFlowStepReported call, so all of these outcomes are counted alike.
        /// </summary>
        private readonly IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler;
        private readonly ILogger<WorkflowStepCompletedWithExceptionEventHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStepCompletedWithExceptionEventHandler"/> class.
        /// </summary>
        /// <param name="workflowStepStatusReportingScheduler">The workflowStepStatusReportingScheduler instance.</param>
        /// <param name="logger">The logger instance.</param>
        public WorkflowStepCompletedWithExceptionEventHandler(IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler, ILogger<WorkflowStepCompletedWithExceptionEventHandler> logger)
        {
            this.workflowStepStatusReportingScheduler = workflowStepStatusReportingScheduler;
            this.logger = logger;
        }

        /// <summary>
        /// Handles the <see cref="WorkflowStepCompletedWithExceptionEvent"/>
        /// </summary>
        /// <param name="message">WorkflowStepCompletedWithExceptionEvent.</param>
        /// <returns>Task.</returns>
        public Task HandleAsync(WorkflowStepCompletedWithExceptionEvent message)
        {
            this.logger.LogWarning("Received '{EventType}' : {@EventData}", nameof(WorkflowStepCompletedWithExceptionEvent), message);
            // Only the context identifier and the workflow UUID reach the scheduler, and the rest
            // of the event appears only in the log line above.
            this.workflowStepStatusReportingScheduler.AccumulateWorkFlowStepReported(message.ContextIdentifier, message.WorkflowUuid);
            return Task.CompletedTask;
        }
    }
}
