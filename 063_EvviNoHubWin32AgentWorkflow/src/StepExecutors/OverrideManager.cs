/*
 * Builds and publishes override creation and deletion messages for a workflow step.
 * CreateOverrideAsync and DeleteOverrideAsync each read the device settings, parse the device and
 * user IDs and wrap the single-entry list from CreateModel in a message. Each message gets a fresh
 * ID, the step's correlation ID and the current UTC time, and is published and then logged. Both
 * paths dereference the request's Context, so request and context must be non-null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Policy;
using LanvaRen.UEM.Messaging;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    public class OverrideManager : IOverrideManager
    {
        /// <summary>
        /// One publisher per message type, injected separately.
        /// </summary>
        private readonly IPublisher<OverrideCreationMessage> _overrideCreationPublisher;
        private readonly IPublisher<OverrideDeletionMessage> _overrideDeletionPublisher;
        private readonly IDeviceSettingsProvider _deviceSettingsProvider;
        private readonly ILogger<OverrideManager> _logger;

        public OverrideManager(IPublisher<OverrideCreationMessage> createPublisher, IPublisher<OverrideDeletionMessage> deletePublisher, IDeviceSettingsProvider deviceSettingsProvider, ILogger<OverrideManager> logger)
        {
            _overrideCreationPublisher = createPublisher;
            _overrideDeletionPublisher = deletePublisher;
            _deviceSettingsProvider = deviceSettingsProvider;
            _logger = logger;
        }

        /// <summary>
        /// Returns a one-item list whose source names the workflow by its UUID and step name with
        /// type Workflow; timeout, required and EVM flags come from the request. Status is set to
        /// Active even when the list goes into a deletion message.
        /// </summary>
        public List<OverrideModel> CreateModel(OverrideCreationRequest overrideCreationRequest, string actionType, OverrideType overrideType)
        {
            var overrides = new List<OverrideModel>
            {
                new OverrideModel
                {
                    ActionType = actionType,
                    Source = new Source
                    {
                        SourceInfo = new SourceInfo
                        {
                            Identifier = overrideCreationRequest.Context.WorkflowUuid.ToString(),
                            Name = overrideCreationRequest.Context.StepName
                        },
                        Type = "Workflow"
                    },
                    Policy = new ResourcePolicy
                    {
                        TimeOutInSeconds = overrideCreationRequest.Context.TimeoutInSeconds,
                        IsRequired = overrideCreationRequest.IsRequired,
                        IsEVM = overrideCreationRequest.IsEVM
                    },
                    OverrideType = overrideType,
                    Version = overrideCreationRequest.Version,
                    Target = overrideCreationRequest.Target,
                    ResourceUuid = overrideCreationRequest.ResourceUuid,
                    ResourceType = overrideCreationRequest.ResourceType,
                    Status = OverrideStatus.Active,
                    MetaData = overrideCreationRequest.Metadata
                }
            };

            return overrides;
        }

        public async Task CreateOverrideAsync(OverrideCreationRequest overrideCreationRequest, string actionType, OverrideType overrideType)
        {
            var deviceSettings = await _deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
            
            // Guid.Parse throws if DeviceId or UserUuid is null or not in GUID format, and since
            // this precedes building and publishing, nothing is sent in that case.
            var deviceUuid = Guid.Parse(deviceSettings.DeviceId);
            var userUuid = Guid.Parse(deviceSettings.UserUuid);
            var overrides = CreateModel(overrideCreationRequest, actionType, overrideType);

            // The tenant is the empty GUID and SkipEntitlementsCheck is set, a flag the deletion
            // message leaves unset.
            var overrideRequest = new OverrideCreationMessage
            {   
                Id = Guid.NewGuid(),
                CorrelationId = overrideCreationRequest.Context.CorrelationId,
                TenantUuid = Guid.Empty,
                Timestamp = DateTime.UtcNow,
                UserUuid = userUuid,
                DeviceUuid = deviceUuid,
                SkipEntitlementsCheck = true,
                Overrides = overrides
            };

            // Logging happens only after Publish returns, so an exception from publishing skips
            // the log entry.
            _overrideCreationPublisher.Publish(overrideRequest);
            _logger.LogInformation("Override Request sent to DSM module : {@OverrideRequest}", overrideRequest);
        }

        /// <summary>
        /// Takes the same request type as creation, so the overrides it sends carry the same
        /// resource, version, target and source fields that creation would build.
        /// </summary>
        public async Task DeleteOverrideAsync(OverrideCreationRequest overrideCreationRequest, string actionType, OverrideType overrideType)
        {
            var deviceSettings = await _deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);

            var deviceUuid = Guid.Parse(deviceSettings.DeviceId);
            var userUuid = Guid.Parse(deviceSettings.UserUuid);
            var overrides = CreateModel(overrideCreationRequest, actionType, overrideType);

            // Same envelope as creation except the entitlements flag; a new message ID is
            // generated per call, so repeated deletions go out as distinct messages.
            var overrideRequest = new OverrideDeletionMessage
            {
                Id = Guid.NewGuid(),
                CorrelationId = overrideCreationRequest.Context.CorrelationId,
                TenantUuid = Guid.Empty,
                Timestamp = DateTime.UtcNow,
                UserUuid = userUuid,
                DeviceUuid = deviceUuid,
                Overrides = overrides
            };

            _overrideDeletionPublisher.Publish(overrideRequest);
            _logger.LogInformation("Delete Override Request sent to DSM module : {@OverrideRequest}", overrideRequest);
        }
    }
}
