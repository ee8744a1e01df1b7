/*
 * Moves per-user onboarding and privacy flags into place after an agent upgrade, keying each flag
 * by the active user's SID. The onboarding method copies a machine-wide "already viewed" flag,
 * held by the named-pipe communication service, into that user's own entry, but only when custom
 * onboarding is enabled on both server and device. The privacy method copies machine-wide privacy
 * and analytics consent settings into per-user settings, then deletes the machine-wide ones. Both
 * methods read the active user SID from the user map, and both return early without changes when
 * their preconditions are not met.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace VELVEREN.Win32.Utilities.SetFlagsOnTsStartup
{
    /// <summary>
    /// Handles the set soft launch and GDPR flag for upgrade user
    /// </summary>
    public class SetFlagsOnTsStartup : ISetFlagsOnTsStartup
    {
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IHandleCommunication handleCommunication;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<SetFlagsOnTsStartup> logger;
        private readonly IHelper helper;

        /// <summary>
        /// For Dependency injection.
        /// </summary>
        /// <param name="userMapBusiness">Interface to retrieve first user uid</param>
        /// <param name="handleCommunication">Interface to access NamedPipe server </param>
        /// <param name="agentSettingsProvider">Interface to retrieve new gdpr flag</param>
        /// <param name="agentSettingBusiness">Interface to retrieve FF status from server</param>
        /// <param name="helper">Methods to check IsValidUserSession</param>
        /// <param name="logger">logging mechanism</param>
        public SetFlagsOnTsStartup(IUserMapBusiness userMapBusiness, IHandleCommunication handleCommunication, IAgentSettingsProvider agentSettingsProvider
            , IAgentSettingBusiness agentSettingBusiness, IHelper helper, ILogger<SetFlagsOnTsStartup> logger)
        {
            this.userMapBusiness = userMapBusiness;
            this.handleCommunication = handleCommunication;
            this.agentSettingsProvider = agentSettingsProvider;
            this.agentSettingBusiness = agentSettingBusiness;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// For setting PEO info for current user while upgrade
        /// </summary>
        public async Task SetPeoViewedFlagForCurrentUserAfterUpgradeAsync()
        {
            // The && short-circuits, so the local setting is read only when the server flag is on,
            // and both must be true for custom onboarding to count.
            var customOnboarding = await this.agentSettingBusiness.IsServerFeatureEnabledAsync("WindowsCustomOnboardingFeatureFlag").ConfigureAwait(false)
                 && await this.agentSettingBusiness.GetSettingAsync("IsCustomOnboardingExperienceEnabled", false).ConfigureAwait(false);

            logger.LogDebug("customOnboarding: {Custom_Onboarding}", customOnboarding);

            if (!customOnboarding)
            {
                return;
            }

            // Machine-wide flag read over the pipe. If it is false or absent, no user has viewed
            // onboarding, so there is nothing to carry over.
            if (!await handleCommunication.GetDataAsync<bool>("HubConfigurations", "PeoAlreadyViewed").ConfigureAwait(false))
            {
                logger.LogDebug("PeoAlreadyViewed is false or not set. Ignoring SetPeoViewedFlagForCurrentUserAfterUpgradeAsync");
                return;
            }

            var userSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
            logger.LogDebug("user sid: {UserSid}", userSid);

            // The per-user key is built from the base name and the SID, so each user gets a
            // separate viewed flag.
            var dataName = "PeoAlreadyViewed".GetConcatenateCompositeKey(userSid);
            // Writes only when the per-user flag is not already true, so running this again after
            // the move changes nothing.
            if (!await handleCommunication.GetDataAsync<bool>("HubConfigurations", dataName).ConfigureAwait(false))
            {
                await handleCommunication.SetDataAsync("HubConfigurations", dataName, true).ConfigureAwait(false);
                logger.LogDebug("Done setting {dataName} for last active user.", dataName);
            }
        }

        /// <summary>
        /// For setting GDPR info for current user while upgrade
        /// </summary>
        public async Task SetGDPRFlagForCurrentUserAfterUpgradeAsync()
        {
            // Without a valid session there is no active user whose SID could key the flags.
            if (!await helper.IsValidUserSessionAsync().ConfigureAwait(false))
            {
                logger.LogDebug("No valid user session. Ignoring SetGDPRFlag for currentUser");
                return;
            }

            var activeUserSid = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
            logger.LogDebug("user sid: {UserSid}", activeUserSid);

            var privacyAccepted = "IsPrivacyAccepted".GetConcatenateCompositeKey(activeUserSid);
            var collectAnalyticsAllowedData = "IsCollectAnalyticsAllowed".GetConcatenateCompositeKey(activeUserSid);

            var isPrivacyAcceptedAlreadyPresent = await agentSettingsProvider.DoesAgentSetttingExistsAsync(privacyAccepted).ConfigureAwait(false);
            var isCollectAnalyticsAlreadyPresent = await agentSettingsProvider.DoesAgentSetttingExistsAsync(collectAnalyticsAllowedData).ConfigureAwait(false);

            // The move is skipped only when both per-user keys exist; if just one exists, both
            // branches below still run.
            if (isPrivacyAcceptedAlreadyPresent && isCollectAnalyticsAlreadyPresent)
            {
                logger.LogDebug("Flags exists already.Setting GDPR flag for upgrade user is not needed");
                return;
            }

            // A missing or null page setting counts as disabled, which also skips copying that
            // flag.
            var privacyPageEnabled = await agentSettingsProvider.TryGetBoolSettingAsync("ShowPrivacyScreen").ConfigureAwait(false) ?? false;
            var analyticsPageEnabled = await agentSettingsProvider.TryGetBoolSettingAsync("CollectAnalytics").ConfigureAwait(false) ?? false;

            var agentSettingList = new List<AgentSettingModel>();
            var oldFlagList = new List<string>();

            if (privacyPageEnabled)
            {
                // The old machine-wide value is copied only when its page is enabled and the value
                // exists, and a null read is written as false. The per-user value is written
                // through bool.ToString, so it is stored as "True" or "False".
                if (await agentSettingsProvider.DoesAgentSetttingExistsAsync("IsPrivacyAccepted").ConfigureAwait(false))
                {
                    var value = await agentSettingsProvider.TryGetBoolSettingAsync("IsPrivacyAccepted").ConfigureAwait(false) ?? false;
                    agentSettingList.Add(new AgentSettingModel() { Key = privacyAccepted, Value = value.ToString() });
                    // Each copied flag is queued for deletion under its old machine-wide name.
                    oldFlagList.Add("IsPrivacyAccepted");
                }
            }

            if (analyticsPageEnabled)
            {
                if (await agentSettingsProvider.DoesAgentSetttingExistsAsync("IsCollectAnalyticsAllowed").ConfigureAwait(false))
                {
                    var value = await agentSettingsProvider.TryGetBoolSettingAsync("IsCollectAnalyticsAllowed").ConfigureAwait(false) ?? false;
                    agentSettingList.Add(new AgentSettingModel() { Key = collectAnalyticsAllowedData, Value = value.ToString() });
                    oldFlagList.Add("IsCollectAnalyticsAllowed");
                }
            }

            if (agentSettingList.Count > 0)
            {
                // The old flags are deleted after this save only when isSaved reports
                // success; both results are only logged.
                var isSaved = await agentSettingBusiness.SaveAgentSettingAsync(agentSettingList).ConfigureAwait(true);
                logger.LogDebug("Saved activeuser GDPR result status: {isSaved}", isSaved);

                if (isSaved)
                {
                    var isDeleteOldFlagSuccessful = await agentSettingBusiness.DeleteAgentSettingsAsync(oldFlagList).ConfigureAwait(true);
                    logger.LogDebug("Removed old GDPR result status: {isDeleteOldFlagSuccessful}", isDeleteOldFlagSuccessful);
                }
            }
            else
            {
                logger.LogDebug("No GDPR data update for hub upgrade");
            }
        }
    }
}
