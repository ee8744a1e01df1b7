/*
 * Immutable message carrying the workflow UUID, context identifier, step name and correlation ID
 * that identify one step for scheduling, all set once through the constructor.
 */
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using System;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    public class InstallScheduleMessage : IWorkflowStepScheduleMessage
    {
        public InstallScheduleMessage(Guid workflowUuid, Guid contextIdentifier, string stepName, Guid correlationId)
        {
            WorkflowUuid = workflowUuid;
            ContextIdentifier = contextIdentifier;
            StepName = stepName;
            CorrelationId = correlationId;
        }

        public Guid WorkflowUuid { get; }

        public Guid ContextIdentifier { get; }

        public string StepName { get; }

        public Guid CorrelationId { get; }
    }
}
