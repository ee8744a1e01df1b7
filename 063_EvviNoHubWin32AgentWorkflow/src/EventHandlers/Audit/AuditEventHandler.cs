/*
 * Turns workflow audit events into hub audit records and publishes them. HandleAsync picks a
 * handler by event type. The workflow-step handler loads the workflow, finds the named step and
 * reads that step's stored status. The workflow handler loads the workflow and its status for the
 * event's context, plus a deployment mode. Each handler fills a HubAudit, logs it and publishes it
 * on the "LORDADEX.Hub.Audit" topic. Lookup misses and exceptions are logged and swallowed, so a
 * failed event only leaves log entries and no audit record.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Repositories;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Audits.Workflows;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using IWorkflowRepository = LanvaRen.UEM.WorkflowEngine.Interfaces.IWorkflowRepository;
using WorkflowStatus = EvviNo.Hub.Audits.Workflows.WorkflowStatus;
using WorkflowStepStatus = EvviNo.Hub.Audits.Workflows.WorkflowStepStatus;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Audit
{
    public class AuditEventHandler : IAuditEventHandler
    {
        /// <summary>
        /// Shared by every timestamp in both handlers and always formatted with the invariant
        /// culture. 'T' and 'Z' are not .NET format specifiers, so they are copied as literal
        /// characters: 09:05:07 on a given day renders as the date digits followed by "T090507Z".
        /// </summary>
        private const string DateTimeFormat = "yyyyMMddTHHmmssZ";
        private readonly ILogger<AuditEventHandler> logger;
        private readonly IHandleCommunication handleCommunication;
        private readonly IWorkflowRepository workflowRepository;
        private readonly IWorkflowStatusRepository workflowStatusRepository;
        private readonly IWorkflowStepStatusRepository workflowStepStatusRepository;
        private readonly IWorkflowEventHelper workflowEventHelper;

        /// <summary>
        /// Stores the dependencies only. The repositories and helper are not queried until an event
        /// arrives.
        /// </summary>
        public AuditEventHandler(
            ILogger<AuditEventHandler> logger,
            IHandleCommunication handleCommunication,
            IWorkflowStatusRepository workflowStatusRepository,
            IWorkflowRepository workflowRepository,
            IWorkflowStepStatusRepository workflowStepStatusRepository,
            IWorkflowEventHelper workflowEventHelper)
        {
            this.logger = logger;
            this.handleCommunication = handleCommunication;
            this.workflowStatusRepository = workflowStatusRepository;
            this.workflowRepository = workflowRepository;
            this.workflowStepStatusRepository = workflowStepStatusRepository;
            this.workflowEventHelper = workflowEventHelper;
        }

        /// <summary>
        /// Single entry point for audit table events; it completes without throwing, because each
        /// handler catches its own exceptions and unknown types only produce a warning.
        /// </summary>
        public async Task HandleAsync(AuditEventType eventType, IMessage message)
        {
            logger.LogDebug(
                "Received audit table event, Type:'{@EventType}', EventData: {@EventData}",
                eventType,
                message);

            // The message is downcast with "as", so a message whose runtime type does not match
            // the event type reaches the handler as null. The handler then logs a warning instead
            // of throwing.
            switch (eventType)
            {
                case AuditEventType.WorkflowStep:
                    await HandleWorkflowStepEvent(message as IWorkflowStepEventMessage).ConfigureAwait(false);
                    break;
                case AuditEventType.Workflow:
                    await HandleWorkflowEvent(message as IWorkflowEventMessage).ConfigureAwait(false);
                    break;
                default:
                    logger.LogWarning("Unknown event type: {EventType}", eventType);
                    break;
            }
        }

        /// <summary>
        /// Builds and publishes a step-level audit record. Each lookup that comes back empty logs a
        /// warning and returns before anything is published.
        /// </summary>
        private async Task HandleWorkflowStepEvent(IWorkflowStepEventMessage workflowStepEventMessage)
        {
            if (workflowStepEventMessage == null)
            {
                logger.LogWarning("Received null workflow step event message.");
                return;
            }
            
            logger.LogInformation(
                "Handling workflow step event. StepId: {StepName}, WorkflowId: {WorkflowId}, ContextId: {ContextId}, CorrelationId: {CorrelationId}",
                workflowStepEventMessage.StepName,
                workflowStepEventMessage.WorkflowUuid,
                workflowStepEventMessage.ContextIdentifier,
                workflowStepEventMessage.CorrelationId);

            // Declared outside the try block so that the catch block can log whatever was loaded
            // before the failure; values that were never reached stay null.
            LanvaRen.UEM.WorkflowEngine.Workflow workflow = null;
            System.Collections.Generic.List<LanvaRen.UEM.WorkflowEngine.DeviceWorkflowStep> stepStatuses = null;
            LanvaRen.UEM.WorkflowEngine.DeviceWorkflowStep stepStatus = null;
            
            try
            {
                workflow = await workflowRepository.GetWorkflowAsync(workflowStepEventMessage.WorkflowUuid).ConfigureAwait(false);
                if (workflow == null)
                {
                    logger.LogWarning(
                        "No workflow found for WorkflowUuid: {WorkflowUuid}",
                        workflowStepEventMessage.WorkflowUuid);
                    return;
                }

                // The step is matched by name ignoring case, so "Install" and "INSTALL" select the
                // same step. If several steps share a name, only the first in list order is used,
                // and a null Steps collection yields no match.
                var step = workflow.Steps?
                    .FirstOrDefault(workflowStep => workflowStep.StepName.Equals(
                        workflowStepEventMessage.StepName,
                        StringComparison.OrdinalIgnoreCase));
                if (step == null)
                {
                    logger.LogWarning(
                        "No workflow step found for StepName: {StepName}",
                        workflowStepEventMessage.StepName);
                    return;
                }

                // The status query is keyed only by the step's UUID, with a one-element list; the
                // event's context identifier is not part of this lookup.
                stepStatuses = await workflowStepStatusRepository.GetWorkflowStepStatusesAsync(
                         new System.Collections.Generic.List<Guid> { step.StepUuid })
                     .ConfigureAwait(false);
                if (stepStatuses == null || stepStatuses.Count == 0)
                {
                    logger.LogWarning(
                        "No workflow step status found for StepName: {StepName}",
                        workflowStepEventMessage.StepName);
                    return;
                }

                // Only the first returned status feeds the audit; any further entries are ignored.
                stepStatus = stepStatuses[0];

                // EventSource and EventTime describe the publication: EventTime is the current UTC
                // time at this point, not the time the step was reported.
                HubAudit hubAudit = new HubAudit();
                hubAudit.EventSource = EventSource.EvtWf;
                hubAudit.CorrelationId = workflowStepEventMessage.CorrelationId.ToString();
                hubAudit.EventTime = DateTimeOffset.UtcNow.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                // Optional values that are absent are written as the literal string "null", so the
                // published record carries text rather than missing fields. ErrorCode converts the
                // status code through GetStatusCode before turning it into text.
                hubAudit.WorkflowStepStatus = new WorkflowStepStatus
                {
                    WorkflowUuid = workflow.WorkflowUuid.ToString(),
                    WorkflowName = workflow.WorkflowName,
                    WorkflowVersion = workflow.Version,
                    StepStatus = stepStatus.Status.ToString(),
                    StepName = step.StepName ?? "null",
                    ErrorMessage = stepStatus.StepExecutionInfo?.StatusInfo?.Message ?? "null",
                    ErrorCode = stepStatus.StepExecutionInfo?.StatusInfo?.Code.GetStatusCode().ToString() ?? "null",
                    ExecutionId = stepStatus.StepExecutionInfo?.StatusInfo?.ExecutionId.ToString() ?? "null",
                    ExecutionErrorCode = stepStatus.ExecutionErrorCode?.Value ?? "null",
                    SampleReportedTime = stepStatus.ReportedAt.ToString(
                        DateTimeFormat,
                        CultureInfo.InvariantCulture),
                    ModifiedTime = stepStatus.LastModifiedOn.ToString(
                        DateTimeFormat,
                        CultureInfo.InvariantCulture) ?? "null",
                    NextStepUuid = stepStatus.NextStepUuid?.ToString() ?? "null"
                };

                // Logs the audit record before publishing, so the log shows what was sent even if
                // publishing then fails.
                logger.LogInformation(
                    "WorkflowStepEventMessage: {WorkflowStepEventMessage}, HubAuditData: {HubAudit}",
                    workflowStepEventMessage.ToString(),
                    hubAudit);

                // Both handlers publish to this same topic, and the audit kind is told apart by
                // which of WorkflowStepStatus or WorkflowStatus is set on the HubAudit.
                await handleCommunication.PublishEventAsync(
                    "LORDADEX.Hub.Audit",
                    hubAudit)
                 .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Logs the message fields with null-conditional access, along with whatever
                // workflow and step status data was loaded. The exception is not rethrown, so
                // HandleAsync still completes normally.
                logger.LogError(
                    ex,
                    "Error handling workflow event. Message: {ErrorMessage}, EventType: {EventType}, WorkflowId: {WorkflowId}, StepName: {StepName}, ContextId: {ContextId}, CorrelationId: {CorrelationId}, Workflow: {@Workflow}, WorkflowStatus: {@WorkflowStatus}, StepStatuses: {@StepStatuses}, StackTrace: {StackTrace}",
                    ex.Message,
                    workflowStepEventMessage?.GetType().Name,
                    workflowStepEventMessage?.WorkflowUuid,
                    workflowStepEventMessage?.StepName,
                    workflowStepEventMessage?.ContextIdentifier,
                    workflowStepEventMessage?.CorrelationId,
                    workflow,
                    stepStatus,
                    stepStatuses,
                    ex.StackTrace);
            }
        }

        /// <summary>
        /// Builds and publishes a workflow-level audit record from the workflow definition and its
        /// status for one context.
        /// </summary>
        private async Task HandleWorkflowEvent(IWorkflowEventMessage workflowEventMessage)
        {
            if (workflowEventMessage == null)
            {
                logger.LogWarning("Received null workflow event message.");
                return;
            }

            logger.LogInformation(
                "Handling workflow event. WorkflowId: {WorkflowId}, ContextId: {ContextId}, CorrelationId: {CorrelationId}",
                workflowEventMessage.WorkflowUuid,
                workflowEventMessage.ContextIdentifier,
                workflowEventMessage.CorrelationId);

            LanvaRen.UEM.WorkflowEngine.Workflow workflow = null;
            LanvaRen.UEM.WorkflowEngine.DeviceWorkflow workflowStatus = null;
            try
            {
                // The definition is looked up by UUID alone; when it is missing, no status lookup
                // is made.
                workflow = await workflowRepository.GetWorkflowAsync(workflowEventMessage.WorkflowUuid).ConfigureAwait(false);
                if (workflow == null)
                {
                    logger.LogWarning(
                        "No workflow found for WorkflowUuid: {WorkflowUuid}",
                        workflowEventMessage.WorkflowUuid);
                    return;
                }
                
                // Unlike the step handler, the status lookup uses both the workflow UUID and the
                // event's context identifier, so it selects the status of one context.
                workflowStatus = await workflowStatusRepository.GetWorkflowStatusAsync(
                        workflowEventMessage.WorkflowUuid,
                        workflowEventMessage.ContextIdentifier)
                    .ConfigureAwait(false);
                if (workflowStatus == null)
                {
                    logger.LogWarning(
                        "No workflow status found for WorkflowUuid: {WorkflowUuid}",
                        workflowEventMessage.WorkflowUuid);
                    return;
                }

                // The deployment mode is keyed by the UUID on the loaded status record, not by the
                // UUID from the message.
                var deploymentMode = workflowEventHelper.GetDeploymentMode(workflowStatus.WorkflowUuid);

                var hubAudit = new HubAudit();
                hubAudit.EventSource = EventSource.EvtWf;
                hubAudit.CorrelationId = workflowEventMessage.CorrelationId.ToString();
                hubAudit.EventTime = DateTimeOffset.UtcNow.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                // Missing name, version and type become the string "null", but a missing
                // deployment mode becomes an empty string. A null Steps collection counts as 0
                // steps.
                hubAudit.WorkflowStatus = new WorkflowStatus
                {
                    WorkflowUuid = workflowStatus.WorkflowUuid.ToString(),
                    WorkflowName = workflow.WorkflowName ?? "null",
                    WorkflowVersion = workflow.Version ?? "null",
                    WorkflowStatus_ = workflowStatus.Status.ToString(),
                    WorkflowType = workflow.Type ?? "null",
                    DeploymentMode = deploymentMode ?? string.Empty,
                    WorkflowStepsCount = workflow.Steps?.Count ?? 0,
                    SampleReportedTime = workflowStatus?.ReportedAt.ToString(
                        DateTimeFormat,
                        CultureInfo.InvariantCulture) ?? "Unknown",
                    ModifiedTime = workflowStatus?.LastModifiedOn.ToString(
                        DateTimeFormat,
                        CultureInfo.InvariantCulture) ?? "Unknown"
                };

                logger.LogInformation(
                    "WorkflowEventMessage: {WorkflowEventMessage}, HubAuditData: {HubAudit}",
                    workflowEventMessage.ToString(),
                    hubAudit);

                // Publication happens only after both lookups succeed. A failure here is caught
                // below like any lookup failure.
                await handleCommunication.PublishEventAsync(
                    "LORDADEX.Hub.Audit",
                    hubAudit)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The error log carries the workflow and status objects loaded so far, which are
                // null if the failure came before their lookup.
                logger.LogError(
                    ex,
                    "Error handling workflow event. EventType: {EventType}, WorkflowId: {WorkflowId}, ContextId: {ContextId}, CorrelationId: {CorrelationId}, Workflow: {@Workflow}, WorkflowStatus: {@WorkflowStatus}",
                    workflowEventMessage?.GetType().Name,
                    workflowEventMessage?.WorkflowUuid,
                    workflowEventMessage?.ContextIdentifier,
                    workflowEventMessage?.CorrelationId,
                    workflow,
                    workflowStatus);
            }
        }
    }
}
