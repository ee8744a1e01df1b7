/*
 * Handles a time-window schedule message. It first publishes a waiting-for-time-window event, then
 * loads the workflow and the step by name and reads the step's stored status. It reports
 * WaitingForTimeWindow only while that stored status still says so. A missing workflow, a missing
 * step or any other status gives Next.
 */
namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule.Handlers
{
    using LanvaRen.UEM.WorkflowEngine.Enums;
    using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::Microsoft.Extensions.Logging;
    using System.Linq;
    using System.Threading.Tasks;

    public class WorkflowStepWaitingforTimeWindowScheduleHandler : IWorkflowStepScheduleHandler<WorkflowStepWaitingForTimeWindowSchedule>
    {
        private readonly ILogger<WorkflowStepWaitingforTimeWindowScheduleHandler> logger;
        private readonly IEventPublisher publisher;
        private readonly IWorkflowStatusRepository workflowStatusRepository;
        private readonly IWorkflowRepository workflowRepository;

        public WorkflowStepWaitingforTimeWindowScheduleHandler(
            ILogger<WorkflowStepWaitingforTimeWindowScheduleHandler> logger,
            IEventPublisher publisher,
            IWorkflowStatusRepository workflowStatusRepository,
            IWorkflowRepository workflowRepository)
        {
            this.logger = logger;
            this.publisher = publisher;
            this.workflowStatusRepository = workflowStatusRepository;
            this.workflowRepository = workflowRepository;
        }

        public async Task<WorkflowStepExecutionResult> HandleAsync(WorkflowStepWaitingForTimeWindowSchedule message)
        {
            logger.LogDebug("Received {MessageType} : {@MessageData}", nameof(WorkflowStepWaitingForTimeWindowSchedule), message);
            // Published before any lookup, so the event goes out even when the workflow or step
            // turns out not to exist.
            await publisher.PublishWorkflowStepEventAsync(new WorkflowStepWaitingForTimeWindowEvent(message.StepName, message.WorkflowUuid, message.ContextIdentifier, message.CorrelationId));
            var workflow = await workflowRepository.GetWorkflowAsync(message.WorkflowUuid);
            if (workflow == null) 
            {
                logger.LogDebug("Workflow does not exist {WorkflowUuid}", message.WorkflowUuid);
                return WorkflowStepExecutionResult.Next();
            }
            // The first step with a matching name is taken, so duplicate names do not throw here
            // as they do in the shared result handler; string Equals compares ordinally and is
            // case-sensitive.
            var currentStep = workflow.Steps.FirstOrDefault(s => s.StepName.Equals(message.StepName));
            if (currentStep == null) 
            {
                logger.LogDebug("Step does not exists for the given {StepName} in workflow:{WorkflowUuid}", message.StepName, message.WorkflowUuid);
                return WorkflowStepExecutionResult.Next();
            }
            var workflowStepInDB = await workflowStatusRepository.GetWorkflowStepStatusAsync(currentStep.StepUuid, message.ContextIdentifier);
            // The null-conditional makes a missing status compare unequal, so that case falls
            // through to Next.
            if (workflowStepInDB?.Status == WorkflowStepStatus.WaitingForTimeWindow)
            {
                 logger.LogDebug("Step status of {StepName} in workflow:{WorkflowUuid} is {Status}", message.StepName, message.WorkflowUuid, WorkflowStepStatus.WaitingForTimeWindow.ToString());
                 // Uses the same fixed status code as the event handler for this wait.
                 return WorkflowStepExecutionResult.WaitingForTimeWindow(WorkflowStepStatusCode.WAITING_FOR_TIME_WINDOW);
            }
            return WorkflowStepExecutionResult.Next();
        }
    }
}
