/*
 * Extends step processing with a parent-step pass for parallel steps, given a scope GUID.
 */
using System;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IParallelProcessor : IStepProcessor
    {
        Task<bool> ProcessParentStep(StepExecutionContext context, Workflow workflow, Guid currentScope);
    }
}
