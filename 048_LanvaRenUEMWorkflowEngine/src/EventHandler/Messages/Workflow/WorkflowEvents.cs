/*
 * Declares workflow-level status events. Each implements IWorkflowEventMessage and exposes the
 * workflow, context and correlation Guids as get-only properties set from the primary constructor.
 * They carry no step name and share no base class, so the three properties are repeated in every
 * type.
 */
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using System;

namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Workflow
{

    /// <summary>
    /// All five types take workflowUuid, contextIdentifier and correlationId in that order.
    /// </summary>
    public class WorkflowBlockedEvent(
        Guid workflowUuid,
        Guid contextIdentifier,
        Guid correlationId) : IWorkflowEventMessage
    {

        public Guid WorkflowUuid { get; } = workflowUuid;

        public Guid ContextIdentifier { get; } = contextIdentifier;

        public Guid CorrelationId { get; } = correlationId;
    }


    /// <summary>
    /// No status value is stored; only the class distinguishes a completed workflow from the other
    /// states.
    /// </summary>
    public class WorkflowCompletedEvent(
        Guid workflowUuid,
        Guid contextIdentifier,
        Guid correlationId) : IWorkflowEventMessage
    {

        public Guid WorkflowUuid { get; } = workflowUuid;

        public Guid ContextIdentifier { get; } = contextIdentifier;

        public Guid CorrelationId { get; } = correlationId;
    }

    public class WorkflowCompletedWithExceptionEvent(
        Guid workflowUuid,
        Guid contextIdentifier,
        Guid correlationId) : IWorkflowEventMessage
    {

        public Guid WorkflowUuid { get; } = workflowUuid;

        public Guid ContextIdentifier { get; } = contextIdentifier;

        public Guid CorrelationId { get; } = correlationId;
    }

    public class WorkflowFailedEvent(
        Guid workflowUuid,
        Guid contextIdentifier,
        Guid correlationId) : IWorkflowEventMessage
    {

        public Guid WorkflowUuid { get; } = workflowUuid;
        public Guid ContextIdentifier { get; } = contextIdentifier;
        public Guid CorrelationId { get; } = correlationId;
    }

    public class WorkflowInProgressEvent(
        Guid workflowUuid,
        Guid contextIdentifier,
        Guid correlationId) : IWorkflowEventMessage
    {

        public Guid WorkflowUuid { get; } = workflowUuid;

        public Guid ContextIdentifier { get; } = contextIdentifier;

        public Guid CorrelationId { get; } = correlationId;
    }
}
