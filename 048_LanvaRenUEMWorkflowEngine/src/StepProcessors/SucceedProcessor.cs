/*
 * Handles a succeed step by logging it and returning the Next result with EndWorkflow set to true,
 * without inspecting the step itself, as an already completed task.
 */
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.StepProcessors
{
    public class SucceedProcessor : IStepProcessor
    {
        private readonly ILogger<SucceedProcessor> logger;

        public SucceedProcessor(ILogger<SucceedProcessor> logger)
        {
            this.logger = logger;
        }

        public Task<WorkflowStepExecutionResult> ProcessAsync(WorkflowStep workflowStep, StepExecutionContext context, Workflow workflow, bool workflowRefactorEnabled = false)
        {
            logger.LogDebug("Processing Succeeded step:{@Step} workflow:{WorkflowUuid}", workflowStep, workflow.WorkflowUuid);

            var result = WorkflowStepExecutionResult.Next();
            result.EndWorkflow = true;

            return Task.FromResult(result);
        }
    }
}
