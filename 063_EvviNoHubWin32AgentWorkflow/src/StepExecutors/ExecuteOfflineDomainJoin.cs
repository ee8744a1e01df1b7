/*
 * Decides whether the device still has to join a domain and, while the join is pending, turns
 * later status feedback into workflow step results. When the device is not joined yet,
 * ExecuteAsync registers a feedback record with the tracking manager and tells the workflow engine
 * to wait for a "Domain Join" event. Feedback then comes back through HandleFeedbackAsync, which
 * maps its action status to a step result and, if asked, publishes a matching step event. The
 * Parameter property holds the state that both methods share: its DomainConfigUUID becomes the
 * ResourceUuid of every tracked record, so it must be set before either method runs.
 */
using System;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.DomainJoin;
using Newtonsoft.Json.Linq;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
using LanvaRen.UEM.WorkflowEngine.Models;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using VELVEREN.Win32.Utilities;
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    /// <summary>
    /// Represents a step executor for an offline domain join execution.
    /// This class is responsible for coordinating and executing the offline domain join process.
    /// </summary>
    public class ExecuteOfflineDomainJoin : IStepExecutor, IFeedbackResultHandler
    {
        private readonly ILogger<ExecuteOfflineDomainJoin> logger;
        private readonly IWorkflowMessagePublisher workflowMessagePublisher;
        private readonly IOfflineDomainJoinTrackingManager trackingManager;
        private readonly IDomainAccountHelper domainAccountHelper;
        /// <summary>
        /// Assigned from outside rather than through the constructor. Both ExecuteAsync and the
        /// default branch of HandleFeedbackAsync read DomainConfigUUID from it.
        /// </summary>
        public OfflineDomainJoinParameters Parameter { get; set; }

        /// <summary>
        /// Only stores the injected collaborators. No work happens until the engine calls
        /// ExecuteAsync or HandleFeedbackAsync.
        /// </summary>
        public ExecuteOfflineDomainJoin(ILogger<ExecuteOfflineDomainJoin> logger, IWorkflowMessagePublisher workflowMessagePublisher, IOfflineDomainJoinTrackingManager trackingManager, IDomainAccountHelper domainAccountHelper)
        {
            this.logger = logger;
            this.workflowMessagePublisher = workflowMessagePublisher;
            this.trackingManager = trackingManager;
            this.domainAccountHelper = domainAccountHelper;
        }

        /// <summary>
        /// Executes the offline domain join step within the workflow.
        /// </summary>
        /// <param name="context">The execution context containing details about the current workflow step.</param>
        /// <returns>
        /// A task that represents the asynchronous operation, containing the result of the step execution.
        /// </returns>
        public async Task<WorkflowStepExecutionResult> ExecuteAsync(StepExecutionContext context)
        {
            // If the device already reports a domain join, the step finishes at once with no
            // tracking, so running it again after a join does not wait.
            if (!domainAccountHelper.IsDeviceDomainJoined())
            {
                // Track feedback entity to receive update from domain either success or failed.
                var workflowFeedbackEntity = new WorkflowFeedbackEntity()
                {
                    StepName = context.StepName,
                    WorkflowUuid = context.WorkflowUuid,
                    CorrelationId = context.CorrelationId,
                    ContextIdentifier = context.ContextIdentifier,
                    ResourceUuid = (Guid)(Parameter?.DomainConfigUUID)
                };
                // The record copies the step name, workflow, correlation and context identifiers
                // from the context. These are the same fields that HandleFeedbackAsync later reads
                // from incoming feedback to build its events.
                trackingManager.AddForTracking(workflowFeedbackEntity);
                logger.LogInformation("Domain Join step {StepName} of workflow {WorkflowUuid} is in progress", context.StepName, context.WorkflowUuid);
                // WaitForEvent leaves the step open instead of completing it. The outcome is
                // decided later in HandleFeedbackAsync.
                return WorkflowStepExecutionResult.WaitForEvent("Domain Join");
            }
            else
            {
                logger.LogInformation("Step {StepName} of workflow {WorkflowUuid} completed moving on to next step", context.StepName, context.WorkflowUuid);
                return WorkflowStepExecutionResult.Next();
            }
        }

        /// <summary>
        /// Handles feedback for the workflow step execution based on the provided feedback entity.
        /// </summary>
        /// <param name="workflowFeedbackEntity">The feedback entity containing the status and details of the workflow step execution.</param>
        /// <param name="publishEvent">Indicates whether to publish an event based on the feedback.</param>
        /// <returns>
        /// A task that represents the asynchronous operation, containing the result of the step execution.
        /// </returns>
        public async Task<WorkflowStepExecutionResult> HandleFeedbackAsync(WorkflowFeedbackEntity workflowFeedbackEntity, bool publishEvent)
        {
            dynamic mesage = null;
            WorkflowStepExecutionResult result;
            // Built once before the switch with the Scheduled code and the feedback's Description
            // as the message. Only the FAILED and BLOCKED branches pass it on, and the COMPLETED
            // branch ignores it.
            StepExecutionInfo stepExecutonInfo = new StepExecutionInfo()
            {
                StatusInfo = new StatusInfo()
                {
                    Message = workflowFeedbackEntity?.Description,
                    Code = WorkflowStepStatusCode.Scheduled.GetValue()
                }
            };
            logger.LogInformation("Workflow feedback entity {@workflowFeedbackEntity}", workflowFeedbackEntity);

            // Maps each status to an event and a result. COMPLETED gives a success event and Next,
            // FAILED gives a failure event and Failed with TaskFailed, and BLOCKED gives a blocked
            // event and Block. Any other status keeps waiting and creates no event.
            switch (workflowFeedbackEntity.ActionStatus)
            {
                case ActionStatus.COMPLETED:
                    logger.LogInformation("Step {StepName} of workflow {WorkflowUuid} completed moving on to next step", workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid);
                    mesage = new WorkflowStepSuccessEvent(workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid, workflowFeedbackEntity.ContextIdentifier, workflowFeedbackEntity.CorrelationId);
                    result = WorkflowStepExecutionResult.Next();
                    break;

                case ActionStatus.FAILED:
                    logger.LogError("Domain Join step {StepName} of workflow {WorkflowUuid} failed ", workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid);
                    mesage = new WorkflowStepFailureEvent(workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid, workflowFeedbackEntity.ContextIdentifier, stepExecutonInfo, workflowFeedbackEntity.CorrelationId, ExecutionErrorCode.TaskFailed);
                    result = WorkflowStepExecutionResult.Failed(stepExecutonInfo, ExecutionErrorCode.TaskFailed);
                    break;

                case ActionStatus.BLOCKED:
                    // The feedback Description is logged as the reason, and the same text reaches
                    // the blocked event through stepExecutonInfo.
                    logger.LogError("Domain Join step {StepName} of workflow {WorkflowUuid} is blocked due to '{Reason}'", workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid, workflowFeedbackEntity.Description);
                    mesage = new WorkflowStepBlockedEvent(workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid, workflowFeedbackEntity.ContextIdentifier, stepExecutonInfo, workflowFeedbackEntity.CorrelationId);
                    result = WorkflowStepExecutionResult.Block(stepExecutonInfo);
                    break;

                default:
                    logger.LogInformation("Domain Join step {StepName} of workflow {WorkflowUuid} is in progress", workflowFeedbackEntity.StepName, workflowFeedbackEntity.WorkflowUuid);
                    // A new record is built instead of reusing the incoming one. It copies only
                    // the four identifiers and takes ResourceUuid from Parameter, not from the
                    // feedback, so the step stays tracked for the next update.
                    var workflowFeedbackEntityForTracking = new WorkflowFeedbackEntity()
                    {
                        StepName = workflowFeedbackEntity.StepName,
                        WorkflowUuid = workflowFeedbackEntity.WorkflowUuid,
                        CorrelationId = workflowFeedbackEntity.CorrelationId,
                        ContextIdentifier = workflowFeedbackEntity.ContextIdentifier,
                        ResourceUuid = Parameter.DomainConfigUUID
                    };
                    trackingManager.AddForTracking(workflowFeedbackEntityForTracking);
                    // No event is created here, so mesage stays null and nothing is published for
                    // an in-progress status.
                    result = WorkflowStepExecutionResult.WaitForEvent("Domain Join");
                    break;
            }

            // Publishing needs both an event from the switch and publishEvent set to true. The
            // result is returned either way, so a caller that passes false still gets the step
            // outcome without any message being sent.
            if (mesage != null && publishEvent)
            {
                // ConfigureAwait(false) lets the method resume without returning to the captured
                // synchronization context.
                await workflowMessagePublisher.PublishWorkflowStepMessageAsync(mesage).ConfigureAwait(false);
            }

            return result;
        }
    }
}
