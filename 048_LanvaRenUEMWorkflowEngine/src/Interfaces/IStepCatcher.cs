/*
 * Declares two ways to build the catch result of a parallel step from its branches.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IStepCatcher
    {
        WorkflowStepExecutionResult GetParallelCatchExecutionResult(IReadOnlyList<DeviceWorkflowStep> branchSteps, WorkflowStep parallelStep, JToken stepOutput);

        /// <summary>
        /// The async variant takes branch results as tasks paired with their steps, which the
        /// implementation may await, plus branch UUIDs and a context identifier.
        /// </summary>
        Task<WorkflowStepExecutionResult> GetParallelCatchExecutionResultAsync(
           IReadOnlyList<Guid> brancheUuids,
           IReadOnlyList<(Task<WorkflowStepExecutionResult> ExecutionResult, WorkflowStep Step)> branchStepResults,
           Guid contextIdentifier,
           WorkflowStep parallelStep,
           JToken stepOutput);
    }
}
