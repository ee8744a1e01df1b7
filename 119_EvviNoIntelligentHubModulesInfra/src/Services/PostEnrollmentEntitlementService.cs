/*
 * Fetches post-enrollment data from the hub client platform, logs its DSM flag and app and profile
 * counts, and sends one installation-status event per application entity through the messenger.
 * GetAndReconcileAllEntitlements is the public entry: it awaits the platform reply, passes its
 * entity list to ReconcileApps, then returns the DSM flag and both counts as a tuple. A null reply
 * or any exception gives (false, 0, 0), so that tuple also stands for failure.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services
{
    /// <summary>
    /// This class perform all operations related to PostEnrollmentEntitlementService like getAndReconcileAllEntitlements
    /// </summary>
    public class PostEnrollmentEntitlementService : IPostEnrollmentEntitlementService
    {
        private ILogger<PostEnrollmentEntitlementService> logger
        {
            get;
        }

        private IMessenger Messenger { get; }

        private IHubClientPlatformCommunicationOperations HubClientPlatformCommunicationOperations { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PostEnrollmentEntitlementService" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="messenger">The messenger</param>
        /// <param name="hubClientPlatformCommunicationOperations">hubClientPlatformCommunicationOperations</param>
        public PostEnrollmentEntitlementService(ILogger<PostEnrollmentEntitlementService> logger, IMessenger messenger, IHubClientPlatformCommunicationOperations hubClientPlatformCommunicationOperations)
        {
            // Each dependency goes through Validator before any of them is stored.
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(hubClientPlatformCommunicationOperations, nameof(hubClientPlatformCommunicationOperations));

            this.logger = logger;
            Messenger = messenger;
            HubClientPlatformCommunicationOperations = hubClientPlatformCommunicationOperations;
        }

        /// <inheritdoc/>
        public async Task<(bool dsmEnabled, int appCount, int profileCount)> GetAndReconcileAllEntitlements()
        {
            try
            {
                // The type argument alone selects which platform message is sent.
                // ConfigureAwait(false) lets the rest of the method, including the messenger sends
                // in ReconcileApps, run off the captured context.
                var postEnrollmentData = await HubClientPlatformCommunicationOperations.SendMessageAsync<Hub.HubApi.PostEnrollmentData>().ConfigureAwait(false);
                if (postEnrollmentData == null)
                {
                    return (false, 0, 0);
                }

                // Structured templates keep the values as named fields, and the DSM flag is logged
                // as a word rather than as a boolean.
                logger.LogInformation("Dsm is {dsmEnabled}", postEnrollmentData.DsmEnabled ? "enabled" : "not enabled");
                logger.LogInformation("App Count: {count}", postEnrollmentData.AppsCount);
                logger.LogInformation("Profiles Count: {count}", postEnrollmentData.ProfilesCount);
                // Reconciliation runs before the return, so subscribers get their status events
                // before the caller gets the counts. A null EntityData makes Where throw
                // ArgumentNullException, which the catch turns into (false, 0, 0).
                ReconcileApps(postEnrollmentData.EntityData);

                return (postEnrollmentData.DsmEnabled, postEnrollmentData.AppsCount, postEnrollmentData.ProfilesCount);
            }
            catch (Exception exception)
            {
                // The exception is logged with the method name as the message and is not rethrown,
                // so control falls through to the failure tuple.
                logger.LogError(exception, nameof(GetAndReconcileAllEntitlements));
            }

            return (false, 0, 0);
        }

        /// <summary>
        /// Keeps only entities whose ResourceType is Application and skips all other types. Where
        /// is lazy, so the filter runs inside the foreach. For each match the status comes from the
        /// GetApplicationInstallationStatus extension, is logged and is sent as an
        /// ApplicationStatusCommunicationEvent. An empty list sends nothing.
        /// </summary>
        private void ReconcileApps(IList<Hub.HubApi.EntityData> entityDataList)
        {
            var entitlements = entityDataList.Where(e => e.ResourceType == Hub.HubApi.EntityResourceType.Application);
            foreach (var entitlement in entitlements)
            {
                var applicationInstallationStatus = entitlement.GetApplicationInstallationStatus();
                logger.LogInformation("{applicationInstallationStatus}", applicationInstallationStatus.ToString());
                Messenger.Send<ApplicationStatusCommunicationEvent>(new ApplicationStatusCommunicationEvent(applicationInstallationStatus));
            }
        }
    }
}
