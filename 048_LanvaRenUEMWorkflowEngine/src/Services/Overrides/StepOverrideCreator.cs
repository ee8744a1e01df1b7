/*
 * Turns a workflow step into an override request for the desired state module and reports the
 * override behavior given by the resource details. CreateOverrideFromStepAsync derives a resource
 * tag from the step and fetches the resource details. It writes the context identifier into their
 * metadata, and on retries a force_sync flag as well. It then builds and publishes one
 * OverrideCreationMessage, whose policy and metadata come from those same details. The retry check
 * and the support check catch their own errors and answer false, while errors from the detail
 * lookup or from publishing reach the caller.
 */
namespace LanvaRen.UEM.WorkflowEngine.Services.Overrides
{
    using System;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Linq;
    using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
    using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides;
    using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Policy;
    using LanvaRen.UEM.Messaging;
    using LanvaRen.UEM.WorkflowEngine.Entity;
    using LanvaRen.UEM.WorkflowEngine.Entity.Device;
    using LanvaRen.UEM.WorkflowEngine.Factories;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using LanvaRen.UEM.WorkflowEngine.Interfaces.Host;
    using LanvaRen.UEM.WorkflowEngine.Interfaces.Overrides;
    using EnsureThat;
    using global::Microsoft.Extensions.Logging;
    using OverrideBehavior = LanvaRen.UEM.WorkflowEngine.Enums.OverrideBehavior;

    /// <summary>
    /// Step Override Creator
    /// </summary>
    internal class StepOverrideCreator : IStepOverrideCreator
    {
        /// <summary>
        /// On retry attempts this key is set to bool.TrueString ("True"), so the override carries a
        /// forced sync request.
        /// </summary>
        private const string ForceSyncMetadataKey = "force_sync";
        private readonly IServiceFactory serviceFactory;
        private readonly IResourceDetailsProvider resourceDetailsProvider;
        private readonly ILogger<StepOverrideCreator> logger;
        private readonly IWorkflowStatusRepository workflowStatusRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="StepOverrideCreator" /> class.
        /// </summary>
        /// <param name="serviceFactory">Model factory.</param>
        /// <param name="resourceDetailsProvider">The resource details provider.</param>
        /// <param name="logger">Logger.</param>
        /// <param name="workflowStatusRepository">Workflow status repository.</param>
        public StepOverrideCreator(
            IServiceFactory serviceFactory,
            IResourceDetailsProvider resourceDetailsProvider,
            ILogger<StepOverrideCreator> logger,
            IWorkflowStatusRepository workflowStatusRepository)
        {
            // Every dependency is required, so a null argument fails at construction rather than
            // at first use.
            EnsureArg.IsNotNull(resourceDetailsProvider);
            EnsureArg.IsNotNull(serviceFactory);
            EnsureArg.IsNotNull(logger);
            EnsureArg.IsNotNull(workflowStatusRepository);
            this.serviceFactory = serviceFactory;
            this.resourceDetailsProvider = resourceDetailsProvider;
            this.logger = logger;
            this.workflowStatusRepository = workflowStatusRepository;
        }

        /// <summary>
        /// Create override async.
        /// </summary>
        /// <param name="workflowStep">Workflow step.</param>
        /// <param name="context">Step execution context.</param>
        /// <returns>The override behavior of the resource.</returns>
        public async Task<OverrideBehavior> CreateOverrideFromStepAsync(WorkflowStep workflowStep, StepExecutionContext context)
        {
            // The tag is the text after the last colon, so "x:y:app" gives "app" and a resource
            // with no colon is used whole. The same tag drives the details lookup, the action type
            // and the override type.
            string resourceTag = workflowStep.Resource.Split(':').LastOrDefault();
            var requestModel = await this.resourceDetailsProvider.GetResourceDetailsAsync(resourceTag, workflowStep.Parameters).ConfigureAwait(false);
            // Null details or a default ResourceUuid throw here, before anything is published.
            EnsureArg.IsNotNull(requestModel);
            EnsureArg.IsNotDefault(requestModel.ResourceUuid);
            // A context_identifier already supplied by the provider takes priority over the one
            // from the execution context.
            if (!requestModel.Metadata.ContainsKey("context_identifier"))
            {
                requestModel.Metadata.Add("context_identifier", context.ContextIdentifier.ToString());
            }

            // The metadata must be complete before CreateOverride runs, because the message takes
            // this same Metadata dictionary object rather than a copy.
            if (await this.IsRetryAttemptAsync(context).ConfigureAwait(false))
            {
                if (!requestModel.Metadata.ContainsKey(ForceSyncMetadataKey))
                {
                    requestModel.Metadata.Add(ForceSyncMetadataKey, bool.TrueString);
                }
                else
                {
                    // Overwrites any value from the provider, so a retry always sends "True".
                    requestModel.Metadata[ForceSyncMetadataKey] = bool.TrueString;
                }

                this.logger.LogInformation(
                    "Set {ForceSyncKey} metadata for retry execution of workflow:{WorkflowUuid} step:{StepUuid}",
                    ForceSyncMetadataKey,
                    context.WorkflowUuid,
                    context.StepUuid);
            }
            else
            {
                this.logger.LogDebug(
                    "Skipping {ForceSyncKey} metadata for non-retry execution of workflow:{WorkflowUuid} step:{StepUuid}",
                    ForceSyncMetadataKey,
                    context.WorkflowUuid,
                    context.StepUuid);
            }

            // Errors from building or publishing the message propagate, so the behavior is
            // returned only after the publish call has returned.
            this.CreateOverride(context, requestModel, resourceTag);
            return requestModel.OverrideBehavior;
        }

        public async Task<bool> IsWorkflowOverrideSupportedForStepAsync(string resource, Guid workflowUuid)
        {
            // Uses the same tag rule as CreateOverrideFromStepAsync.
            var resourceTag = resource.Split(':').LastOrDefault();
            try
            {
                return await this.resourceDetailsProvider.IsWorkflowOverrideSupportedAsync(resourceTag).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Any provider failure is logged and treated as unsupported, so callers get false
                // instead of an exception.
                this.logger.LogError(e, "Error getting workflow:{WorkflowUuid} override support details for resource Tag: {ResourceTag}", workflowUuid, resourceTag);
            }

            return false;
        }

        private void CreateOverride(StepExecutionContext context, ResourceDetails requestModel, string resourceTag)
        {
            // Holds a single override. Id and Timestamp are fresh on each call, so a retry
            // publishes a new message rather than resending the earlier one.
            var overrideCreationMessage = new OverrideCreationMessage
            {
                Id = Guid.NewGuid(),
                CorrelationId = context.CorrelationId,
                TenantUuid = requestModel.TenantUuid,
                Timestamp = DateTime.UtcNow,
                UserUuid = requestModel.UserUuid,
                DeviceUuid = requestModel.DeviceUuid,
                SkipEntitlementsCheck = true,
                Overrides = new List<OverrideModel>
                {
                    new OverrideModel
                    {
                        // The action type and override type come from the provider by tag rather
                        // than from the resource details. The source names the workflow id and
                        // step name, with type "Workflow", and the status starts as PENDING.
                        ActionType = this.resourceDetailsProvider.GetActionType(resourceTag),
                        Source = new Source
                        {
                            SourceInfo = new SourceInfo
                            {
                                Identifier = context.WorkflowUuid.ToString(),
                                Name = context.StepName,
                            },
                            Type = "Workflow",
                        },
                        Policy = this.GetResourcePolicy(context, requestModel),
                        OverrideType = this.resourceDetailsProvider.GetOverrideType(resourceTag),
                        Version = requestModel.Version,
                        Target = requestModel.Target,
                        ResourceUuid = requestModel.ResourceUuid,
                        ResourceType = requestModel.ResourceType,
                        Status = OverrideStatus.PENDING,
                        MetaData = requestModel.Metadata,
                        TenantUuid = requestModel.TenantUuid,
                    },
                },
            };

            // The publisher is resolved on each call. If the factory returns null, the
            // already-built message is not sent and an ArgumentException is thrown.
            var publisher = this.serviceFactory.GetInstance<IPublisher<OverrideCreationMessage>>();
            if (publisher == null)
            {
                throw new ArgumentException("Type IPublisher<OverrideCreationMessage> is not registered. The given type and dependencies must be registered for override support.");
            }

            publisher.Publish(overrideCreationMessage);
            // The {@...} form logs the message as a structured object, so its whole content,
            // metadata included, goes into the log.
            this.logger.LogInformation("Override Request sent to DSM module:{@OverrideRequest} workflow:{WorkflowUuid}", overrideCreationMessage, context.WorkflowUuid);
        }

        /// <summary>
        /// The timeout comes from the step context and the two flags come from metadata; a flag
        /// with no usable value keeps its default.
        /// </summary>
        private ResourcePolicy GetResourcePolicy(StepExecutionContext context, ResourceDetails requestModel)
        {
            var resourcePolicy = new ResourcePolicy
            {
                TimeOutInSeconds = context.TimeoutInSeconds,
            };

            // bool.TryParse ignores case and surrounding whitespace, so "true" or " TRUE " both
            // set IsEVM, while a missing key or a value such as "yes" leaves it unchanged.
            if (requestModel.Metadata.TryGetValue("is_evm", out var isEvmValue) && bool.TryParse(isEvmValue, out var isEvm))
            {
                resourcePolicy.IsEVM = isEvm;
            }

            // Parses is_required by the same rule as is_evm.
            if (requestModel.Metadata.TryGetValue("is_required", out var isReqValue) && bool.TryParse(isReqValue, out var isReq))
            {
                resourcePolicy.IsRequired = isReq;
            }

            return resourcePolicy;
        }

        /// <summary>
        /// A step counts as a retry when its stored status already has an AttemptedRetryPlan; a
        /// missing status record means a first attempt.
        /// </summary>
        private async Task<bool> IsRetryAttemptAsync(StepExecutionContext context)
        {
            try
            {
                var status = await this.workflowStatusRepository.GetWorkflowStepStatusAsync(context.StepUuid, context.ContextIdentifier).ConfigureAwait(false);
                return status?.AttemptedRetryPlan != null;
            }
            catch (Exception e)
            {
                // A failed lookup is logged and returns false, so the override is still sent, just
                // without force_sync.
                this.logger.LogError(e, "Error checking retry status for workflow:{WorkflowUuid} step:{StepUuid}. Continuing without {ForceSyncKey} metadata.", context.WorkflowUuid, context.StepUuid, ForceSyncMetadataKey);
                return false;
            }
        }
    }
}
