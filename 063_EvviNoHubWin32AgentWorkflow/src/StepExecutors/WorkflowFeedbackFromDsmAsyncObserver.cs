/*
 * Receives DSM resource action results through a subscription and routes each workflow-sourced
 * result to its workflow step's feedback handler. Subscribe registers the instance. OnNextAsync
 * then validates each message and keeps the sources typed "Workflow". It parses each source
 * identifier as a workflow UUID and looks up the step by source name, along with that step's
 * status for the message's device. Steps already in a final state are skipped unless they
 * completed with a deferred-install code. For each remaining step it builds a feedback entity,
 * picks a handler by action type and action, deserializes the step's JSON parameters into the
 * handler's Parameter property and calls HandleFeedbackAsync with publishEvent true. Exceptions
 * are logged per source or per message and are not rethrown.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using global::LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Action;
    using global::LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
    using global::LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides;
    using global::LanvaRen.UEM.Messaging;
    using global::LanvaRen.UEM.WorkflowEngine;
    using global::LanvaRen.UEM.WorkflowEngine.Enums;
    using global::LanvaRen.UEM.WorkflowEngine.Extensions;
    using global::LanvaRen.UEM.WorkflowEngine.Interfaces;
    using global::EvviNo.Hub.Win32Agent.Workflow.Entities;
    using WorkflowStep = global::LanvaRen.UEM.WorkflowEngine.WorkflowStep;

    using Microsoft.Extensions.Logging;

    using Newtonsoft.Json;

    /// <summary>
    /// Observer for getting workflow feedback from DSM
    /// </summary>
    /// <seealso cref="IAsyncObserver{ResourceActionResultMessage}" />
    public class WorkflowFeedbackFromDsmAsyncObserver : IAsyncObserver<ResourceActionResultMessage>, IWorkflowFeedbackFromDsmAsyncObserver
    {
        private readonly ISubscriber<ResourceActionResultMessage> subscriber;
        private readonly ILogger<WorkflowFeedbackFromDsmAsyncObserver> logger;
        /// <summary>
        /// The factory picks a handler from the action entity's resource type and action string. A
        /// null result is logged and only that source is skipped.
        /// </summary>
        private readonly Func<ResourceType, string, IFeedbackResultHandler> feedbackResultHandlerFactory;
        private readonly IWorkflowRepository workflowRepository;
        private readonly IWorkflowStatusRepository workflowStatusRepository;
        private readonly IScheduler scheduler;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowFeedbackFromDsmAsyncObserver"/> class.
        /// </summary>
        /// <param name="subscriber">The subscriber.</param>
        /// <param name="feedbackResultHandlerFactory">The feedback result handler factory.</param>
        /// <param name="workflowRepository">The workflow repository.</param>
        /// <param name="logger">Logger for logging this class</param>
        /// <param name="workflowStatusRepository">The workflow status repository.</param>
        /// <param name="scheduler">The scheduler.</param>
        public WorkflowFeedbackFromDsmAsyncObserver(
            ISubscriber<ResourceActionResultMessage> subscriber,
            Func<ResourceType, string, IFeedbackResultHandler> feedbackResultHandlerFactory,
            IWorkflowRepository workflowRepository,
            ILogger<WorkflowFeedbackFromDsmAsyncObserver> logger,
            IWorkflowStatusRepository workflowStatusRepository,
            IScheduler scheduler)
        {
            this.subscriber = subscriber;
            this.logger = logger;
            this.feedbackResultHandlerFactory = feedbackResultHandlerFactory;
            this.workflowRepository = workflowRepository;
            this.workflowStatusRepository = workflowStatusRepository;
            this.scheduler = scheduler;
        }

        /// <summary>
        /// Gets the observable pipeline identifier tag.
        /// </summary>
        /// <value>
        /// The observable pipeline identifier tag.
        /// </value>
        public string ObservablePipelineIdTag { get; }

        /// <summary>
        /// Function that is invoked when pipeline completes.
        /// </summary>
        /// <param name="token">The token.</param>
        public Task OnCompletedAsync(CancellationToken token = default)
        {
            this.logger.LogDebug("Observer for workflow feedback from dsm task completed.");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Function that is invoked when an error occurs in pipeline.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="token">The token.</param>
        /// <returns>
        /// Nothing (void)
        /// </returns>
        public Task OnErrorAsync(Exception error, CancellationToken token = default)
        {
            // Pipeline errors are only logged; nothing is retried and no state changes.
            this.logger.LogError(error, "Exception occured while processing message for workflow feedback message.");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Function that is invoked for each message.
        /// </summary>
        /// <param name="resourceActionResultMessage">The resource action result message.</param>
        /// <param name="token">The token.</param>
        /// <returns>
        /// Nothing (void)
        /// </returns>
        public async Task OnNextAsync(ResourceActionResultMessage resourceActionResultMessage, CancellationToken token = default)
        {
            // This is declared outside the try so the outer catch can log the most recent entity
            // built. It stays null if failure came before any entity was built.
            WorkflowFeedbackEntity workflowFeedbackEntity = null;

            try
            {
                this.logger.LogInformation("Received Resource Action Result Message {@ResourceActionResult}", resourceActionResultMessage);
                // A null message, action entity or source list ends processing with a warning
                // only.
                if (!this.IsMessageValid(resourceActionResultMessage))
                {
                    return;
                }

                // Sources lacking SourceInfo or Type, or with another type, are dropped. The match
                // ignores case, so "workflow" and "WORKFLOW" both pass.
                var workflowSources = resourceActionResultMessage.ActionEntity.Sources
                                                                 .Where(x => x.SourceInfo != null && x.Type != null && x.Type.Equals("Workflow", StringComparison.OrdinalIgnoreCase));

                foreach (var sourceInfo in workflowSources.Select(workflowSource => workflowSource.SourceInfo))
                {
                    // Empty or non-GUID identifiers are logged and skipped, which keeps the
                    // Guid.Parse below from throwing.
                    if (string.IsNullOrEmpty(sourceInfo.Identifier) || !Guid.TryParse(sourceInfo.Identifier, out _))
                    {
                        this.logger.LogError(
                            "Skipping processing feedback for {StepName} as the workflow UUID {WorkflowUuid} is not valid",
                            sourceInfo.Name,
                            sourceInfo.Identifier);

                        continue;
                    }

                    var workflowUuid = Guid.Parse(sourceInfo.Identifier);
                    // Null means the workflow, its steps, the named step or its device status was
                    // missing, or the step is already final. Each case is logged inside, so the
                    // source is just skipped here.
                    var workflowStep = await this.GetWorkflowStepAsync(resourceActionResultMessage, workflowUuid, sourceInfo).ConfigureAwait(false);

                    if (workflowStep is null)
                    {
                        continue;
                    }

                    // The message's DeviceUuid becomes ContextIdentifier and Reason's error
                    // message becomes Description, null when there is no Reason. IsUninstallAction
                    // is true only when Action equals "REMOVE" exactly, so the comparison is
                    // case-sensitive.
                    workflowFeedbackEntity = new WorkflowFeedbackEntity
                    {
                        ResourceUuid = resourceActionResultMessage.ResourceUuid,
                        ActionStatus = resourceActionResultMessage.ActionStatus,
                        ContextIdentifier = resourceActionResultMessage.DeviceUuid,
                        CorrelationId = resourceActionResultMessage.CorrelationId,
                        Description = resourceActionResultMessage.Reason?.ErrorMessage,
                        WorkflowUuid = workflowUuid,
                        Metadata = resourceActionResultMessage.ActionEntity.Properties,
                        StepName = sourceInfo.Name,
                        TimeOutSeconds = resourceActionResultMessage.ActionEntity.Policy.TimeOutInSeconds,
                        AdditionalInfo = resourceActionResultMessage.Reason?.MetaData,
                        IsUninstallAction = resourceActionResultMessage.ActionEntity?.Action == "REMOVE"
                    };

                    // This inner catch isolates each source. A handler failure, including a
                    // missing Parameter property, is logged and the loop continues with the next
                    // source.
                    try
                    {
                        await this.HandleFeedbackAsync(workflowFeedbackEntity, resourceActionResultMessage, workflowUuid, workflowStep).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogError(ex, "Exception occurred while handling workflow feedback. ResourceActionResultMessage: {@ResourceActionResultMessage}, WorkflowFeedbackEntity: {@WorkflowFeedbackEntity}", resourceActionResultMessage, workflowFeedbackEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                // This outer catch covers failures outside handler calls, such as repository
                // lookups. They abandon the remaining sources of this message.
                this.logger.LogError(ex, "Exception occurred while processing message for workflow feedback. ResourceActionResultMessage: {@ResourceActionResultMessage}, WorkflowFeedbackEntity: {@WorkflowFeedbackEntity}", resourceActionResultMessage, workflowFeedbackEntity);
            }
        }

        /// <summary>
        /// Subscribes this instance.
        /// </summary>
        public void Subscribe()
        {
            // Until this is called, OnNextAsync receives no messages.
            this.subscriber.Subscribe(this);
        }

        /// <summary>
        /// A step counts as deferred only if it is Completed and its status code equals
        /// DEFERRED_INSTALL's value. Missing execution info or status info yields a null code,
        /// which compares unequal.
        /// </summary>
        private static bool IsStepInstallDeferred(DeviceWorkflowStep workflowStep)
        {
            if (workflowStep is not null && workflowStep.Status == WorkflowStepStatus.Completed)
            {
                int? code = workflowStep.StepExecutionInfo?.StatusInfo?.Code;
                return code == WorkflowStepStatusCode.DEFERRED_INSTALL.GetValue();
            }

            return false;
        }

        /// <summary>
        /// These five statuses are treated as final. Any status outside them leaves the step open
        /// to feedback.
        /// </summary>
        private static bool IsStepCompleted(WorkflowStepStatus status)
        {
            return status == WorkflowStepStatus.Completed
                    || status == WorkflowStepStatus.DeviceRejected
                    || status == WorkflowStepStatus.Failed
                    || status == WorkflowStepStatus.Expired
                    || status == WorkflowStepStatus.Skipped;
        }

        /// <summary>
        /// The step is matched by an ordinal, case-sensitive comparison of StepName with the source
        /// Name. If several steps share the name, the first one wins.
        /// </summary>
        private async Task<WorkflowStep> GetWorkflowStepAsync(ResourceActionResultMessage value, Guid workflowUuid, SourceInfo sourceInfo)
        {
            var workflow = await this.workflowRepository.GetWorkflowAsync(workflowUuid).ConfigureAwait(false);

            if (workflow is null)
            {
                this.logger.LogWarning("Workflow not found for UUID {WorkflowUuid}", workflowUuid);
                return null;
            }

            if (workflow.Steps is null)
            {
                this.logger.LogWarning("Workflow steps not found for workflow UUID: {WorkflowUuid}", workflowUuid);
                return null;
            }

            var workflowStep = workflow.Steps.FirstOrDefault(x => x.StepName == sourceInfo.Name);

            if (workflowStep is null)
            {
                this.logger.LogWarning("Workflow step not found for step name {StepName} in workflow {WorkflowUuid}", sourceInfo.Name, workflowUuid);
                return null;
            }

            // Status is stored per device, so it is looked up by step UUID together with the
            // message's DeviceUuid.
            var status = await this.workflowStatusRepository.GetWorkflowStepStatusAsync(workflowStep.StepUuid, value.DeviceUuid).ConfigureAwait(false);

            if (status is null)
            {
                this.logger.LogWarning("Workflow step status is null for step {StepUuid} in Workflow {WorkflowUuid}", workflowStep.StepUuid, workflowUuid);
                return null;
            }

            // For example, a Failed step is skipped. A Completed step with the DEFERRED_INSTALL
            // code is still handled, so later feedback can update it. A Completed step with any
            // other code is skipped.
            if (IsStepCompleted(status.Status) && !IsStepInstallDeferred(status))
            {
                this.logger.LogWarning(
                    "Skipping processing feedback for {StepName} of {WorkflowUuid} as the workflow step is already {WorkflowStepStatus}",
                    sourceInfo.Name,
                    sourceInfo.Identifier,
                    status.Status);

                return null;
            }

            return workflowStep;
        }

        private async Task HandleFeedbackAsync(WorkflowFeedbackEntity workflowFeedbackEntity, ResourceActionResultMessage value, Guid workflowUuid, WorkflowStep workflowStep)
        {
            // Both the resource type and the action string select the handler, so an install and a
            // removal of the same type can reach different handlers.
            var feedbackResultHandler = this.feedbackResultHandlerFactory(value.ActionEntity.Type, value.ActionEntity.Action);
            if (feedbackResultHandler is null)
            {
                this.logger.LogError("Feedback result handler is null for action type {ActionType}. Workflow Uuid: {WorkflowUuid}, Step Name: {StepName}", value.ActionEntity.Type, workflowUuid, workflowStep.StepName);
                return;
            }

            // Reflection on the handler's runtime type looks for a public instance property named
            // "Parameter". That property's declared type decides what the step's JSON is
            // deserialized into, for UnInstallProfile an InstallProfileParameters.
            var parameterProperty = feedbackResultHandler.GetType().GetProperty("Parameter");

            if (parameterProperty is null)
            {
                // This throws to the per-source catch in OnNextAsync, which logs it and moves to
                // the next source.
                throw new ArgumentException("'Parameter' property is missing in the step executor");
            }

            var parameters = JsonConvert.DeserializeObject(workflowStep.Parameters, parameterProperty.PropertyType);
            // The step's stored parameters are placed on the handler instance before handling, so
            // the handler works with this step's settings.
            parameterProperty.SetValue(feedbackResultHandler, parameters);

            // publishEvent is true here, unlike the local ExecuteAsync path in UnInstallProfile,
            // which passes false.
            await feedbackResultHandler.HandleFeedbackAsync(workflowFeedbackEntity, publishEvent: true).ConfigureAwait(false);
        }

        /// <summary>
        /// The checks run outer to inner, so each later property access is safe only after the
        /// earlier nulls are ruled out.
        /// </summary>
        private bool IsMessageValid(ResourceActionResultMessage resourceActionResultMessage)
        {
            if (resourceActionResultMessage is null)
            {
                this.logger.LogWarning("Received null Resource Action Result Message");
                return false;
            }

            if (resourceActionResultMessage.ActionEntity is null)
            {
                this.logger.LogWarning("Received null ActionEntity in Resource action result message");
                return false;
            }

            if (resourceActionResultMessage.ActionEntity.Sources is null)
            {
                this.logger.LogWarning("No sources found in ActionEntity for message: {@ResourceActionResult}", resourceActionResultMessage);
                return false;
            }

            return true;
        }
    }
}
