/*
 * Refreshes the stored agent settings after reassignment, but only when they may be stale. That is
 * when the organization group changed, when the device was already reassigned, or when the current
 * user has not yet viewed the PEO screen. Any failure, including cancellation, is logged and
 * reported as false.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.PostActions
{
    internal class FetchAgentSettings : IPostReassignmentAction
    {
        private readonly IAgentSettingsHandler agentSettingsHandler;
        private readonly ILogger<FetchAgentSettings> logger;
        private readonly IHandleCommunication handleCommunication;

        /// <summary>
        /// Each dependency is checked with Enforce.NotNull before it is stored.
        /// </summary>
        public FetchAgentSettings(IAgentSettingsHandler agentSettingsHandler, ILogger<FetchAgentSettings> logger, IHandleCommunication handleCommunication)
        {
            Enforce.NotNull(agentSettingsHandler, nameof(agentSettingsHandler));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(handleCommunication, nameof(handleCommunication));

            this.agentSettingsHandler = agentSettingsHandler;
            this.logger = logger;
            this.handleCommunication = handleCommunication;
        }

        public async Task<bool> RunAsync(ReassignmentContext context, DeviceCheckoutResponse checkoutResponse, bool alreadyReassigned, CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();

                // Because || short-circuits, the PEO-viewed lookup runs only when the group is
                // unchanged and the device was not already reassigned. The fetch is then skipped
                // only when that lookup returns true.
                if (checkoutResponse.IsDeviceOrganizationGroupChanged || alreadyReassigned || !await IsPeoScreenViewedAsync(context).ConfigureAwait(false))
                {
                    await agentSettingsHandler.FetchAndSaveAllAgentSettingsSettingsEndPointAsync().ConfigureAwait(false);
                }
                return true;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed while saving agent settings");
                return false;
            }
        }

        /// <summary>
        /// Reads a bool from the HubConfigurations store under a key built from "PeoAlreadyViewed"
        /// and the user SID, so the viewed flag is kept per user.
        /// </summary>
        private async Task<bool> IsPeoScreenViewedAsync(ReassignmentContext context)
        {
            var peoAlreadyViewedCompKey = "PeoAlreadyViewed".GetConcatenateCompositeKey(context.UserSid);
            return await handleCommunication.GetDataAsync<bool>("HubConfigurations", peoAlreadyViewedCompKey).ConfigureAwait(false);
        }
    }
}
