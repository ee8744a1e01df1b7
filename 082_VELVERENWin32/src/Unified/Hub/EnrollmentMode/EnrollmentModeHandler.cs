/*
 * Fetches the Vidm and GreenBox configuration details from the server and stores them as agent
 * settings. RefreshVidmConfigurationAsync asks GetVidmConfigFromServerAsync for the details; that
 * method returns null on every failure instead of throwing. The refresh then saves the URLs and
 * flags in one batch. It saves or deletes the optional feature flag, depending on whether the
 * server sent it. The public method catches and logs its own exceptions, so a refresh does not
 * throw to its caller.
 */
namespace VELVEREN.Win32.Unified.Hub.EnrollmentMode
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity.Hub;
    using VELVEREN.Win32.Unified.Rest;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.MDMRegistration;
    using Core.Business;
    using Core.Model;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.Common.Error;
    using EvviNo.Hub.Win32Agent.Common.Rest;
    using EvviNo.Hub.Win32Agent.Common.Util;

    public class EnrollmentModeHandler : IHandleEnrollmentMode
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IUemSecureRestClient restClient;
        private readonly IDmEnrollmentHandler omadmEnrollmentHandler;
        private readonly IHelper helper;
        private readonly ILogger<EnrollmentModeHandler> logger;

        public EnrollmentModeHandler(
            IAgentSettingBusiness agentSettingBusiness,
            IUemSecureRestClient restClient,
            IDmEnrollmentHandler omadmEnrollmentHandler,
            IHelper helper,
            ILogger<EnrollmentModeHandler> logger)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(omadmEnrollmentHandler, nameof(omadmEnrollmentHandler));
            Enforce.NotNull(helper, nameof(helper));

            this.agentSettingBusiness = agentSettingBusiness;
            this.restClient = restClient;
            this.omadmEnrollmentHandler = omadmEnrollmentHandler;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// A null result means the server could not be asked or answered with an error; the method
        /// then returns without touching any stored setting.
        /// </summary>
        public async Task RefreshVidmConfigurationAsync()
        {
            try
            {
                var vidmConfigDetailsResponse = await this.GetVidmConfigFromServerAsync().ConfigureAwait(false);
                if (vidmConfigDetailsResponse == null)
                {
                    this.logger.LogError("Unable to refersh user Vidm config. Null response of 'vidmConfig' from server ");
                    return;
                }

                var keyValuePairs = new List<AgentSettingModel>
                {
                    new AgentSettingModel
                    {
                        Key = "vIDMServerUrl", Value = vidmConfigDetailsResponse.VIdmServerUrl
                    },
                    new AgentSettingModel
                    {
                        Key = "GBServerUrl",
                        Value = vidmConfigDetailsResponse.GreenBoxServerUrl
                    },
                    new AgentSettingModel
                    {
                        Key = "IsVidmConfigured",
                        Value = vidmConfigDetailsResponse.IsVidmConfigured.ToString()
                    },
                    new AgentSettingModel
                    {
                        Key = "IsGreenBoxCatalogEnabled",
                        Value = vidmConfigDetailsResponse.IsGreenBoxCatalogEnabled.ToString()
                    }
                };

                // When the server omits the flag, any previously stored value is deleted so that
                // no stale value remains; the delete result is only logged.
                if (vidmConfigDetailsResponse.UseHubServicesFeaturesInHub.HasValue)
                {
                    keyValuePairs.Add(new AgentSettingModel
                    {
                        Key = "UseHubServicesFeaturesInHub",
                        Value = vidmConfigDetailsResponse.UseHubServicesFeaturesInHub.ToString()
                    });
                }
                else
                {
                    var status = await this.agentSettingBusiness.DeleteAgentSettingAsync("UseHubServicesFeaturesInHub").ConfigureAwait(false);
                    this.logger.LogDebug("UseHubServicesFeaturesInHub is not available.Deleting existing AgentSetting {AgentSettingKey} status : {status}", "UseHubServicesFeaturesInHub", status);
                }

                // The four base settings, plus the flag when present, are saved in one call; the
                // result is only logged, so a failed save is not reported to the caller.
                var status1 = await this.agentSettingBusiness.SaveAgentSettingAsync(keyValuePairs).ConfigureAwait(false);
                this.logger.LogInformation("Vidm configuration save result: {success}", status1);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error occured while refreshing VidmConfiguration");
            }
        }

        /// <summary>
        /// Returns the parsed details only for a success status; a blank server name, an HTTP error
        /// or any exception each give null.
        /// </summary>
        private async Task<VidmConfigDetailsResponse> GetVidmConfigFromServerAsync()
        {
            try
            {
                var udidAgentSetting = await this.agentSettingBusiness.GetSettingsAsync("Udid").ConfigureAwait(false);
                // The stored Udid setting is preferred; a null, empty or blank value falls back to
                // the registry.
                var udid = udidAgentSetting?.Value != null && !string.IsNullOrWhiteSpace(udidAgentSetting.Value)
                    ? udidAgentSetting.Value
                    : this.omadmEnrollmentHandler.GetUdidFromRegistry();

                var deviceType = 12;
                // If this check throws, the catch below logs the exception and returns null.
                Enforce.NotNullOrEmpty(udid, nameof(udid));
                var serverName = this.helper.GetServerName();
                this.logger.LogInformation("Fetched server name: {ServerName}", string.IsNullOrWhiteSpace(serverName) ? "null/empty" : serverName);

                // A blank server name returns before any request is sent, so a refresh attempted
                // before the server is known leaves the stored settings unchanged.
                if (string.IsNullOrWhiteSpace(serverName))
                {
                    this.logger.LogInformation("Skipping VIDM config refresh: server name not yet available (likely enrollment not completed).");
                    return null;
                }

                var urlString = "https://" + serverName + $"/deviceservices/VIdmConfigDetailsEndpoint?id={udid}&devicetype={deviceType}";
                this.logger.LogInformation("Asking for VIDM config at: {url}", urlString);
                var httpResponseMessage = await this.restClient.GetAsync(urlString).ConfigureAwait(false);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    return await httpResponseMessage.ReadAsJsonAsync<VidmConfigDetailsResponse>().ConfigureAwait(false);
                }

                // The error is logged only as a warning; the caller sees just null.
                var serverError = (await httpResponseMessage.GetFriendlyError().SetLocation(MethodBase.GetCurrentMethod().Name!).ConfigureAwait(false))!;
                this.logger.LogWarning("Problem retrieving Vidm config. Error: {serverError}", serverError.ToString());
                return null;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to get VIDM configuration from server");
                return null;
            }
        }
    }
}
