/*
 * Turns override creation and deletion messages into OverrideRequest domain objects for derived
 * observers, and gives them shared completion and error logging. Both conversion overloads reject
 * a null or empty override list by logging and throwing MissingOverrideException. They then pass
 * the list and the message envelope to one private builder. The builder maps each contract
 * override to an entity OverrideModel and builds one DeviceStateEntity from the same envelope. The
 * completion and error callbacks only log with the tag given at construction.
 */
using Microsoft.Extensions.Logging;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.Messaging;
using Contracts = LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using Source = LanvaRen.UEM.DesiredStateManagement.Entity.Source;
using Policy = LanvaRen.UEM.DesiredStateManagement.Entity.ResourcePolicy;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging
{
    /// <summary>
    /// Base class to be inherited by all the observer classes in application layer
    /// </summary>
    public abstract class BaseAsyncObserver
    {
        readonly ILogger<BaseAsyncObserver> logger;
        /// <summary>
        /// Prefix written into every log entry, so output from different derived observers can be
        /// told apart.
        /// </summary>
        readonly string tag;
        protected BaseAsyncObserver(ILogger<BaseAsyncObserver> logger, string tag)
        {
            this.logger = logger;
            // The property has no setter, so it stays empty for every instance of this base class.
            ObservablePipelineIdTag = string.Empty;
            this.tag = tag;
        }

        /// <summary>
        /// This is called when the observer completes
        /// </summary>
        /// <returns></returns>
        public Task OnCompletedAsync(CancellationToken token = default)
        {
            logger.LogDebug("{tag} : The operation completed", tag);

            // No asynchronous work is done, so an already completed task is returned and the token
            // is not consulted.
            return Task.CompletedTask;
        }
        public string ObservablePipelineIdTag { get; }
        /// <summary>
        /// This is called when the observer completes with error
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public Task OnErrorAsync(System.Exception error, CancellationToken token = default)
        {
            logger.LogError(error, "{tag} : Exception occured while processing message for workflow step status", tag);

            return Task.CompletedTask;
        }
        protected OverrideRequest GetOverrideRequestFromMessage(Contracts.Overrides.OverrideCreationMessage value)
        {
            // A null list and an empty list are treated alike: both are logged and thrown, so no
            // request is ever built without overrides.
            if (value.Overrides == null || value.Overrides.Count <= 0)
            {
                logger.LogError("No create verrides were sent as part of the message.");
                throw new MissingOverrideException(value.DeviceUuid, value.UserUuid, "No create overrides were sent as part of the message");
            }
            (List<OverrideModel> overrides, DeviceStateEntity deviceState) = BuildOverridesAndDeviceState(value.Overrides, value);
            OverrideRequest overrideRequest = new OverrideRequest()
            {
                SkipEntitlementsCheck = value.SkipEntitlementsCheck,
                Overrides = overrides,
                DeviceState = deviceState
            };
            return overrideRequest;
        }


        /// <summary>
        /// Helper method to convert message to domain object
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected OverrideRequest GetOverrideRequestFromMessage(Contracts.Overrides.OverrideDeletionMessage value)
        {
            if (value.Overrides == null || value.Overrides.Count <= 0)
            {
                logger.LogError("No delete overrides were sent as part of the message.");
                throw new MissingOverrideException(value.DeviceUuid, value.UserUuid, "No delete overrides were sent as part of the message");
            }
            (List<OverrideModel> overrides, DeviceStateEntity deviceState) = BuildOverridesAndDeviceState(value.Overrides, value);
            // Unlike the creation overload, SkipEntitlementsCheck is not set here and keeps its
            // default value.
            OverrideRequest overrideRequest = new OverrideRequest() { Overrides = overrides, DeviceState = deviceState };
            return overrideRequest;
        }
        /// <summary>
        /// Device and user identifiers come from the message envelope and are stamped on every
        /// override, while TenantUuid is copied from each item itself.
        /// </summary>
        private (List<OverrideModel>, DeviceStateEntity) BuildOverridesAndDeviceState(IReadOnlyCollection<Messaging.Contracts.Overrides.OverrideModel> overrideModels, Contracts.BaseMessage value)
        {
            List<OverrideModel> overrides = new List<OverrideModel>();
            foreach (var model in overrideModels)
            {
                OverrideModel overrideModel = new OverrideModel
                {
                    DeviceUuid = value.DeviceUuid,
                    UserUuid = value.UserUuid,
                    ResourceUuid = model.ResourceUuid,
                    ActionType = model.ActionType,
                    MetaData = model.MetaData,
                };
                // The contract enum value is converted by its member name, so the entity enum must
                // have a member with the same name; otherwise Enum.Parse throws ArgumentException
                // and the whole message fails.
                overrideModel.OverrideType = (OverrideType)Enum.Parse(typeof(OverrideType), model.OverrideType.ToString());
                // When an item carries no policy, a policy is still created, with both flags false
                // and the retry and timeout values zero.
                overrideModel.Policy = new Policy()
                {
                    IsEVM = model.Policy?.IsEVM ?? false,
                    IsRequired = model.Policy?.IsRequired ?? false,
                    RetryBackoffRate = model.Policy?.RetryBackoffRate ?? 0,
                    RetryCount = model.Policy?.RetryCount ?? 0,
                    TimeOutInSeconds = model.Policy?.TimeOutInSeconds ?? 0
                };
                overrideModel.ResourceType = (Entity.ResourceType)Enum.Parse(typeof(Entity.ResourceType), model.ResourceType.ToString());
                // A Source object is always created; when the item has no source, its Identifier,
                // Name and Type are null.
                overrideModel.Source = new Source()
                {
                    SourceInfo = new Entity.SourceInfo()
                    {
                        Identifier = model.Source?.SourceInfo?.Identifier,
                        Name = model.Source?.SourceInfo?.Name
                    },
                    Type = model.Source?.Type
                };
#pragma warning disable netcore_support_review
                // Unlike the type conversions above, an unmatched status name does not throw and
                // falls back to the enum's default value.
                overrideModel.Status = Enum.TryParse(model.Status.ToString(), out Entity.OverrideStatus status) ? status : default(Entity.OverrideStatus);
#pragma warning restore netcore_support_review
                overrideModel.Target = model.Target;
                overrideModel.Version = model.Version;
                overrideModel.TenantUuid = model.TenantUuid;
                overrides.Add(overrideModel);
            }
            // One device state is built per message, not per override, and its channel is set to
            // Guid.Empty.
            var deviceState = new DeviceStateEntity()
            {
                Uuid = value.DeviceUuid,
                TenantUuid = value.TenantUuid,
                EnrollmentUserUuid = value.UserUuid,
                ChannelUuid = Guid.Empty,

            };
            return (overrides, deviceState);
        }
    }
}
