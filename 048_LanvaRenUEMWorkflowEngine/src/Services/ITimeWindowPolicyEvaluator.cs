/*
 * Declares applying a time window policy within a step context, producing a step execution result.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    public interface ITimeWindowPolicyEvaluator
    {
        Task<WorkflowStepExecutionResult> ExecutePolicyAsync(TimeWindowPolicy timeWindowPolicy, StepExecutionContext context);
    }
}
