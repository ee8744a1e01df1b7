/*
 * Holds the four step identifiers as get-only properties, implementing IWorkflowStepEventMessage
 * directly, so it is not a WorkflowStepEventMessage subclass.
 */
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using System;

namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;

public class WorkflowStepWaitingToBeRetried(
     string stepName,
     Guid workflowUuid,
     Guid contextIdentifier,
     Guid correlationId) : IWorkflowStepEventMessage
{
    public string StepName { get; } = stepName;

    public Guid WorkflowUuid { get; } = workflowUuid;

    public Guid ContextIdentifier { get; } = contextIdentifier;

    public Guid CorrelationId { get; } = correlationId;
}
