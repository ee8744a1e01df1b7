/*
 * Post-processes a step's execution result against its step context and workflow, and builds JSON
 * context output from incoming context data for task steps, for choice steps (from the current and
 * next step names) and for parallel steps (from the branch outputs).
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IExecutionResultProcessor
    {
        Task<WorkflowStepExecutionResult> ProcessExecutionResultAsync(
            WorkflowStepExecutionResult executionResult,
            StepExecutionContext stepContext,
            Workflow workflow);

        JToken GetTaskOutput(
            JToken contextData,
            JToken resultOutput,
            string stepName);

        JToken GetChoiceOutput(JToken contextData, string currentStepName, string nextStepName);

        JToken GetParallelOutput(
            JToken contextData,
            string stepName,
            IReadOnlyList<JToken> branchOutputs);
    }
}
