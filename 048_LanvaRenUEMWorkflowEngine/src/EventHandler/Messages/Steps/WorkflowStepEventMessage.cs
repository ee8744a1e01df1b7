/*
 * Abstract base that stores the name, workflow, context and correlation identifiers as get-only
 * properties; the Steps status events pass these through their primary constructors.
 */
using System;
using LanvaRen.UEM.WorkflowEngine.Interfaces;

namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps;

/// <summary>
/// Base class for workflow step-specific events
/// </summary>
public abstract class WorkflowStepEventMessage(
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
