/*
 * Declares step status events, each a subclass of WorkflowStepEventMessage. Each one forwards its
 * four identifiers to the base and adds no members. No status value is stored, so the class itself
 * is what tells one status from another. Five of the types are sealed; CompletedWithException and
 * the three waiting types are left open for subclassing.
 */
using System;

namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps
{
    /// <summary>
    /// This type has the same simple name as the Schedule namespace's WorkflowStepBlockedEvent,
    /// which also carries StepExecutionInfo, so check the imports when using it.
    /// </summary>
    public sealed class WorkflowStepBlockedEvent(
        string stepName,
        Guid workflowUuid,
        Guid contextIdentifier,
        Guid correlationId) : WorkflowStepEventMessage(stepName, workflowUuid, contextIdentifier, correlationId)
    { }

    public sealed class WorkflowStepCompletedEvent(
        string stepName,
        Guid workflowUuid,
        Guid contextIdentifier,
        Guid correlationId) : WorkflowStepEventMessage(stepName, workflowUuid, contextIdentifier, correlationId)
    { }

    /// <summary>
    /// This type is named with an Event suffix, unlike WorkflowStepCompletedWithConflicts in the
    /// Schedule namespace, which is a separate type with StepExecutionInfo.
    /// </summary>
    public sealed class WorkflowStepCompletedWithConflictsEvent(
        string stepName,
        Guid workflowUuid,
        Guid contextIdentifier,
        Guid correlationId) : WorkflowStepEventMessage(stepName, workflowUuid, contextIdentifier, correlationId)
    { }

    public class WorkflowStepCompletedWithExceptionEvent(
        string stepName,
        Guid workflowUuid,
        Guid contextIdentifier,
        Guid correlationId) : WorkflowStepEventMessage(stepName, workflowUuid, contextIdentifier, correlationId)
    { }

    public sealed class WorkflowStepFailedEvent(
        string stepName,
        Guid workflowUuid,
        Guid contextIdentifier,
        Guid correlationId) : WorkflowStepEventMessage(stepName, workflowUuid, contextIdentifier, correlationId)
    { }

    public sealed class WorkflowStepInProgressEvent(
        string stepName,
        Guid workflowUuid,
        Guid contextIdentifier,
        Guid correlationId) : WorkflowStepEventMessage(stepName, workflowUuid, contextIdentifier, correlationId)
    { }

    public class WorkflowStepWaitingForEvent(
         string stepName,
         Guid workflowUuid,
         Guid contextIdentifier,
         Guid correlationId) : WorkflowStepEventMessage(stepName, workflowUuid, contextIdentifier, correlationId)
    { }

    /// <summary>
    /// This type has no Event suffix and is a different type from WorkflowStepWaitSchedule, which
    /// is a schedule message rather than an event.
    /// </summary>
    public class WorkflowStepWaitingForSchedule(
         string stepName,
         Guid workflowUuid,
         Guid contextIdentifier,
         Guid correlationId) : WorkflowStepEventMessage(stepName, workflowUuid, contextIdentifier, correlationId)
    { }

    public class WorkflowStepWaitingForTimeWindowEvent(
         string stepName,
         Guid workflowUuid,
         Guid contextIdentifier,
         Guid correlationId) : WorkflowStepEventMessage(stepName, workflowUuid, contextIdentifier, correlationId)
    { }
}
