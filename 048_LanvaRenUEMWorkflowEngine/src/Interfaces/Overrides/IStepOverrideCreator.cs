/*
 * Declares building an override from a step and its context, and checking override support for a
 * resource within a workflow.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces.Overrides
{
    public interface IStepOverrideCreator
    {
        Task<OverrideBehavior> CreateOverrideFromStepAsync(WorkflowStep workflowStep, StepExecutionContext context);

        Task<bool> IsWorkflowOverrideSupportedForStepAsync(string resource, System.Guid workflowUuid);
    }
}
