using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Steps
{
    /// <summary>
    /// The workflow step waiting for schedule event handler.
    /// </summary>
    public class WorkflowStepWaitingForScheduleHandler : IWorkflowStepEventHandler<WorkflowStepWaitingForSchedule>
    {
        private readonly ILogger<WorkflowStepWaitingForScheduleHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStepWaitingForScheduleHandler"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        public WorkflowStepWaitingForScheduleHandler(ILogger<WorkflowStepWaitingForScheduleHandler> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Handles the <see cref="WorkflowStepWaitingForSchedule"/>.
        /// </summary>
        /// <param name="message">The workflowStepWaitingForSchedule instance.</param>
        /// <returns>The task containing the result.</returns>
        public Task HandleAsync(WorkflowStepWaitingForSchedule message)
        {
            this.logger.LogInformation("Received '{EventType}' : {@EventData}", nameof(WorkflowStepWaitingForSchedule), message);

            return Task.CompletedTask;
        }
    }
}
