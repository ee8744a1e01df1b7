/*
 * Contract for turning profile feedback into a workflow step execution result, with an option to
 * publish an event.
 */
using LanvaRen.UEM.WorkflowEngine;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    public interface IProfileFeedbackResultHandler
    {
        Task<WorkflowStepExecutionResult> HandleProfileFeedbackAsync(WorkflowFeedbackEntity workflowFeedbackEntity, bool publishEvent);
    }
}
