using System;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    /// <summary>
    /// What a step processor, executor or choice value provider knows about the step it runs:
    /// the workflow and device context, the step, its input data, the correlation and the timeout.
    /// </summary>
    public class StepExecutionContext
    {
        public StepExecutionContext(Guid workflowUuid, Guid contextIdentifier, Guid stepUuid, string stepName, JToken data, Guid correlationId, int timeoutInSeconds)
        {
            WorkflowUuid = workflowUuid;
            ContextIdentifier = contextIdentifier;
            StepUuid = stepUuid;
            StepName = stepName;
            Data = data;
            CorrelationId = correlationId;
            TimeoutInSeconds = timeoutInSeconds;
        }

        public Guid WorkflowUuid { get; }

        public Guid ContextIdentifier { get; }

        public Guid StepUuid { get; }

        public string StepName { get; }

        public JToken Data { get; }

        public Guid CorrelationId { get; }

        public int TimeoutInSeconds { get; }
    }
}
