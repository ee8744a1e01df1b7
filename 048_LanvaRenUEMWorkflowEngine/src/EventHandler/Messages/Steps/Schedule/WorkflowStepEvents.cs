/*
 * Declares immutable step messages that copy their primary-constructor arguments into get-only
 * properties and hold no behaviour. The event types implement IWorkflowStepEventMessage and carry
 * a StepExecutionInfo. The schedule types implement IWorkflowStepScheduleMessage.
 * WorkflowStepTimeoutScheduleHandler consumes WorkflowStepTimeoutSchedule and answers it with a
 * WorkflowStepFailureEvent built from its fields.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Enums;
using System;

namespace LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;

/// <summary>
/// The parent Steps namespace also has a WorkflowStepBlockedEvent, which derives from
/// WorkflowStepEventMessage and has no StepExecutionInfo. References must be imported or qualified
/// so that the intended type is picked.
/// </summary>
public class WorkflowStepBlockedEvent(
    string stepName,
    Guid workflowUuid,
    Guid contextIdentifier,
    StepExecutionInfo stepExecutionInfo,
    Guid correlationId) : Interfaces.IWorkflowStepEventMessage
{

    public string StepName { get; } = stepName;

    public Guid WorkflowUuid { get; } = workflowUuid;

    public Guid ContextIdentifier { get; } = contextIdentifier;

    public StepExecutionInfo StepExecutionInfo { get; } = stepExecutionInfo;

    public Guid CorrelationId { get; } = correlationId;
}

/// <summary>
/// Unlike WorkflowStepCompletedWithConflictsEvent in the Steps namespace, this type carries
/// StepExecutionInfo and implements the interface directly.
/// </summary>
public class WorkflowStepCompletedWithConflicts(
    string stepName,
    Guid workflowUuid,
    Guid contextIdentifier,
    StepExecutionInfo stepExecutionInfo,
    Guid correlationId) : Interfaces.IWorkflowStepEventMessage
{

    public string StepName { get; } = stepName;

    public Guid WorkflowUuid { get; } = workflowUuid;

    public Guid ContextIdentifier { get; } = contextIdentifier;

    public Guid CorrelationId { get; } = correlationId;

    public StepExecutionInfo StepExecutionInfo { get; } = stepExecutionInfo;
}

/// <summary>
/// It is the only event here that carries an ExecutionErrorCode; the timeout handler creates it
/// with ExecutionErrorCode.Timeout.
/// </summary>
public class WorkflowStepFailureEvent(
    string stepName,
    Guid workflowUuid,
    Guid contextIdentifier,
    StepExecutionInfo stepExecutionInfo,
    Guid correlationId,
    ExecutionErrorCode stepExecutionErrorCode) : Interfaces.IWorkflowStepEventMessage
{

    public string StepName { get; } = stepName;

    public Guid WorkflowUuid { get; } = workflowUuid;

    public Guid ContextIdentifier { get; } = contextIdentifier;

    public ExecutionErrorCode StepExecutionErrorCode { get; } = stepExecutionErrorCode;

    public StepExecutionInfo StepExecutionInfo { get; } = stepExecutionInfo;

    public Guid CorrelationId { get; } = correlationId;
}

/// <summary>
/// The constructor takes correlationId before stepExecutionInfo, and stepExecutionInfo defaults to
/// null. Consumers of a success event must therefore allow StepExecutionInfo to be null.
/// </summary>
public class WorkflowStepSuccessEvent(
    string stepName,
    Guid workflowUuid,
    Guid contextIdentifier,
    Guid correlationId,
    StepExecutionInfo stepExecutionInfo = null) : Interfaces.IWorkflowStepEventMessage
{

    public string StepName { get; } = stepName;

    public Guid WorkflowUuid { get; } = workflowUuid;

    public Guid ContextIdentifier { get; } = contextIdentifier;

    public Guid CorrelationId { get; } = correlationId;
    public StepExecutionInfo StepExecutionInfo { get; } = stepExecutionInfo;
}

/// <summary>
/// The constructor takes correlationId before contextIdentifier, the reverse of every other type in
/// this file. A positional caller using the usual order would silently swap the two Guids.
/// </summary>
public class WorkflowStepTimeoutSchedule(
        string stepName,
        Guid workflowUuid,
        Guid correlationId,
        Guid contextIdentifier,
        StepExecutionInfo stepExecutionInfo) : Interfaces.IWorkflowStepScheduleMessage
{
    public string StepName { get; } = stepName;
    public Guid WorkflowUuid { get; } = workflowUuid;
    public Guid ContextIdentifier { get; } = contextIdentifier;
    public Guid CorrelationId { get; } = correlationId;
    public StepExecutionInfo StepExecutionInfo { get; } = stepExecutionInfo;

}

/// <summary>
/// Both wait schedules carry only the four identifiers and have no StepExecutionInfo.
/// </summary>
public class WorkflowStepWaitSchedule(
    string stepName,
    Guid workflowUuid,
    Guid contextIdentifier,
    Guid correlationId) : Interfaces.IWorkflowStepScheduleMessage
{
    public string StepName { get; } = stepName;
    public Guid WorkflowUuid { get; } = workflowUuid;
    public Guid ContextIdentifier { get; } = contextIdentifier;
    public Guid CorrelationId { get; } = correlationId;
}

public class WorkflowStepWaitingForTimeWindowSchedule(
    string stepName,
    Guid workflowUuid,
    Guid contextIdentifier,
    Guid correlationId) : Interfaces.IWorkflowStepScheduleMessage
{
    public string StepName { get; } = stepName;
    public Guid WorkflowUuid { get; } = workflowUuid;
    public Guid ContextIdentifier { get; } = contextIdentifier;
    public Guid CorrelationId { get; } = correlationId;
}
