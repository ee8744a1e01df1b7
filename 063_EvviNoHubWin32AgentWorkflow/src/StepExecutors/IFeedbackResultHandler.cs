/*
 * Contract for turning workflow feedback into a step execution result, with a flag that controls
 * whether an event is published.
 */
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using LanvaRen.UEM.WorkflowEngine;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    public interface IFeedbackResultHandler
    {
        Task<WorkflowStepExecutionResult> HandleFeedbackAsync(WorkflowFeedbackEntity workflowFeedbackEntity, bool publishEvent);
    }
}
