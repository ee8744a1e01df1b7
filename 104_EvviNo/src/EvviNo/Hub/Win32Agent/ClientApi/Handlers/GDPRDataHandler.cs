/*
 * Builds the privacy and analytics state shown to the active user. It resolves the active user's
 * SID and reads global settings and per-user settings from the agent settings store. The global
 * settings say whether the privacy and analytics pages are shown and give the privacy link. The
 * per-user settings say whether privacy was accepted and analytics allowed. Reads run in sequence,
 * and any failure is logged and reported as an Error status.
 */
using VELVEREN.Win32.Utilities.Extensions;
using Core.Business;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.ClientApi.Handlers
{
    public class GDPRDataHandler : RequestHandler<GDPRData>, IWin32Agent
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IUserMapProvider userMapProvider;
        private readonly ILogger<GDPRDataHandler> logger;
        public GDPRDataHandler(IAgentSettingBusiness agentSettingBusiness, IUserMapProvider userMapProvider, ILogger<GDPRDataHandler> logger)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.userMapProvider = userMapProvider;
            this.logger = logger;
        }
        public override async Task<(MessageStatus, GDPRData)> HandlerAsync(string messageId)
        {
            logger.LogInformation("Received GDPR Data Request, Id: {messageId}", messageId);
            GDPRData response = new GDPRData();
            try
            {
                var userSid = await userMapProvider.GetActiveUserSidAsync().ConfigureAwait(false);
                logger.LogDebug("Current user sid: {userSid}", userSid);
                // Per-user keys are built by combining the base key with the SID, so each user has
                // separate acceptance flags while the page and link settings at 147 to 149 are
                // shared.
                var isPivacyDataAcceptedData = "IsPrivacyAccepted".GetConcatenateCompositeKey(userSid);
                var isCollectAnalyticsAllowedData = "IsCollectAnalyticsAllowed".GetConcatenateCompositeKey(userSid);

                response.ShowPrivacyPage = await agentSettingBusiness.GetSettingAsync("ShowPrivacyScreen", false).ConfigureAwait(false);
                response.ShowAnalyticsPage = await agentSettingBusiness.GetSettingAsync("CollectAnalytics", false).ConfigureAwait(false);
                // When no PrivacyLink setting is found, the null-conditional leaves PrivacyLink
                // null instead of throwing.
                response.PrivacyLink = (await agentSettingBusiness.GetSettingsAsync("PrivacyLink").ConfigureAwait(false))?.Value;
                response.IsPrivacyAccepted = await agentSettingBusiness.GetSettingAsync(isPivacyDataAcceptedData, false).ConfigureAwait(false);
                response.IsCollectAnalyticsAllowed = await agentSettingBusiness.GetSettingAsync(isCollectAnalyticsAllowedData, false).ConfigureAwait(false);

                logger.LogInformation("Populated GDPR Data Response, Id: {messageId}", messageId);
                return (MessageStatus.Ok, response);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Populate GDPR data, Id: {messageId}", messageId);
                // Fields assigned before the failing read keep their values in the returned
                // response; the rest stay at their defaults.
                return (MessageStatus.Error, response);
            }
        }
    }
}
