/*
 * Turns a step timeout schedule into a failure. It publishes a WorkflowStepFailureEvent with the
 * message's identifiers and ExecutionErrorCode.Timeout, then returns a failed result with the same
 * code.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule.Handlers;

public class WorkflowStepTimeoutScheduleHandler(IEventPublisher publisher) : IWorkflowStepScheduleHandler<WorkflowStepTimeoutSchedule>
{
    public async Task<WorkflowStepExecutionResult> HandleAsync(WorkflowStepTimeoutSchedule message)
    {
        await publisher.PublishWorkflowStepEventAsync(new WorkflowStepFailureEvent(message.StepName, message.WorkflowUuid, message.ContextIdentifier, message.StepExecutionInfo, message.CorrelationId, ExecutionErrorCode.Timeout));

        // The publish is awaited first, so if it throws, no failed result is returned.
        return WorkflowStepExecutionResult.Failed(message.StepExecutionInfo, ExecutionErrorCode.Timeout);
    }
}
