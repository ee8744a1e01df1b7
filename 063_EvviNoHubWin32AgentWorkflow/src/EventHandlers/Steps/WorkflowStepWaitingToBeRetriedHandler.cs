using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Steps
{
    /// <summary>
    /// The workflow step waiting to be retried event handler.
    /// </summary>
    public class WorkflowStepWaitingToBeRetriedHandler : IWorkflowStepEventHandler<WorkflowStepWaitingToBeRetried>
    {
        private readonly IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler;
        private readonly ILogger<WorkflowStepWaitingToBeRetriedHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStepWaitingToBeRetriedHandler"/> class.
        /// </summary>
        /// <param name="workflowStepStatusReportingScheduler">The workflow step status reporting scheduler instance.</param>
        /// <param name="logger">The logger instance.</param>
        public WorkflowStepWaitingToBeRetriedHandler(
            IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler,
            ILogger<WorkflowStepWaitingToBeRetriedHandler> logger)
        {
            this.workflowStepStatusReportingScheduler = workflowStepStatusReportingScheduler;
            this.logger = logger;
        }

        /// <summary>
        /// Handles the <see cref="WorkflowStepWaitingToBeRetried"/>.
        /// </summary>
        /// <param name="message">The workflowStepWaitingToBeRetried instance.</param>
        /// <returns>The task containing the result.</returns>
        public Task HandleAsync(WorkflowStepWaitingToBeRetried message)
        {
            this.logger.LogDebug("Received '{EventType}' : {@EventData}", nameof(WorkflowStepWaitingToBeRetried), message);
            this.workflowStepStatusReportingScheduler.AccumulateWorkFlowStepReported(message.ContextIdentifier, message.WorkflowUuid);
            return Task.CompletedTask;
        }
    }
}
