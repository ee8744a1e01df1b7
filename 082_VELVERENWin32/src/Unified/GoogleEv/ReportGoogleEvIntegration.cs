/*
 * Handles the server side of Google Endpoint Verification. It reads the reporting and
 * configuration URLs from agent settings, asks whether Google conditional access is configured,
 * and posts device resource ids. A successful report writes the ids to a registry value as a
 * comma-separated list, which GoogleEvIntegration reads to skip unchanged reports. A BadRequest
 * saying the conditional access configuration is missing stores "False" in the
 * GoogleConditionalAccessEnabled setting that GoogleEvIntegration consults, which disables later
 * syncs. The report and configuration checks log their failures and return false rather than
 * throw.
 */
using VELVEREN.Win32.Agent.Entity.GoogleEv;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.RegistryManager;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace VELVEREN.Win32.Unified.GoogleEv
{
    public class ReportGoogleEvIntegration : IReportGoogleEvIntegration
    {
        private readonly IUemSecureRestClient restClient;
        private readonly ILogger<ReportGoogleEvIntegration> logger;
        private readonly IRegistryManager registryManager;
        private readonly IAgentSettingBusiness agentSettingBusiness;


        public ReportGoogleEvIntegration(
            ILogger<ReportGoogleEvIntegration> logger,
            IRegistryManager registryManager,
            IAgentSettingBusiness agentSettingBusiness,
            IUemSecureRestClient restClient)
        {
            this.logger = logger;
            this.registryManager = registryManager;
            this.agentSettingBusiness = agentSettingBusiness;
            this.restClient = restClient;
        }

        /// <summary>
        /// Returns true only when the post succeeds with an empty body and the registry cache is
        /// then written. A successful post whose cache write fails still returns false.
        /// </summary>
        public async Task<bool> ReportGoogleResourceIdsAsync(List<string> deviceResourceIds)
        {
            try
            {
                var uri = await GetGoogleEvIntegrationUrlAsync().ConfigureAwait(false);
                if (string.IsNullOrEmpty(uri))
                {
                    return false;
                }

                // The ids are posted under a Google partner type, in the order and with any
                // duplicates the caller supplied.
                var reportingEntity = new GoogleEvReportingEntity
                {
                    PartnerType = "Google",
                    GoogleInformation = new GoogleEvReportingInformationEntity
                    {
                        PartnerDeviceIds = deviceResourceIds
                    }
                };

                var httpResponse = await restClient.PostAsJsonAsync(
                        uri,
                        reportingEntity,
                        authenticationLevel: AuthenticationLevel.AcceptAuth)
                        .ConfigureAwait(false);

                // Success needs both a 2xx status and a body that ReadAsJsonAsync<string> yields
                // as null or empty. A 2xx response with any other body falls through to the
                // warning and returns false.
                if (httpResponse.IsSuccessStatusCode
                    && string.IsNullOrEmpty(await httpResponse.ReadAsJsonAsync<string>()))
                {
                    return UpdateCacheWithResourceIds(deviceResourceIds);
                }

                // This BadRequest message sets the stored enablement flag to "False", so
                // IsGoogleEvEnabledAsync stops further syncs until that setting is changed or
                // cleared. The match is case-insensitive and only needs the phrase to appear
                // somewhere in the body.
                if (httpResponse.StatusCode == HttpStatusCode.BadRequest)
                {
                    var errorBody = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                    logger.LogWarning("Google EV reporting endpoint returned BadRequest with body: {ErrorBody}", errorBody);

                    if (!string.IsNullOrWhiteSpace(errorBody) &&
                        errorBody.IndexOf("Conditional Access configuration not found", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        await agentSettingBusiness.SaveAgentSettingAsync(
                            new AgentSettingModel
                            {
                                Key = "GoogleConditionalAccessEnabled",
                                Value = "False"
                            }).ConfigureAwait(false);
                    }
                }

                logger.LogWarning("Google EV reporting endpoint returned with error {response}", httpResponse.ReasonPhrase);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to report to the Google EV Integration endpoint.");
            }

            return false;
        }


        /// <summary>
        /// Returns the reporting URL only when it parses as an absolute URI, and otherwise an empty
        /// string. GoogleEvIntegration also uses an empty result as its sign that the integration
        /// is not configured.
        /// </summary>
        public async Task<string> GetGoogleEvIntegrationUrlAsync()
        {
            var agentSettingModel = await agentSettingBusiness
                .GetSettingsAsync("ComplianceConditionalAccessReportingUrl")
                .ConfigureAwait(false);

            if (agentSettingModel != null
                && !string.IsNullOrEmpty(agentSettingModel.Value)
                && Uri.TryCreate(agentSettingModel.Value, UriKind.Absolute, out _))
            {
                return agentSettingModel.Value;
            }

            logger.LogWarning("Agent Settings does not contain URI for Google EV integration.");
            return string.Empty;
        }


        /// <summary>
        /// Unlike the reporting URL, this value only needs to be non-empty; it is not parsed as a
        /// URI here.
        /// </summary>
        public async Task<string> GetGoogleEvAccessControlConfigurationUrlAsync()
        {
            var agentSettingModel = await agentSettingBusiness
                .GetSettingsAsync("ComplianceConditionalAccessConfigurationUrl")
                .ConfigureAwait(false);

            if (agentSettingModel != null && !string.IsNullOrEmpty(agentSettingModel.Value))
            {
                return agentSettingModel.Value;
            }

            logger.LogWarning("Agent Settings does not contain URI for Google EV Conditional Access Configuration.");
            return string.Empty;
        }

        /// <summary>
        /// Checks Access control configuration is enabled for GFS 
        /// </summary>
        public async Task<bool> IsGoogleConditionalAccessEnabledAsync()
        {
            // Every failure path returns false, and GoogleEvIntegration saves that result as the
            // enablement setting. The failure paths are a missing URL, a non-2xx status, an empty
            // or unparseable body, an empty list, or an exception.
            try
            {
                var uri = await GetGoogleEvAccessControlConfigurationUrlAsync().ConfigureAwait(false);
                if (string.IsNullOrEmpty(uri))
                {
                    return false;
                }

                var headers = new Dictionary<string, string>
                {
                    { "Accept", "application/json" }
                };
                var httpResponse = await restClient
                    .GetAsync(uri, null, headers, authenticationLevel: AuthenticationLevel.AcceptAuth)
                    .ConfigureAwait(false);

                if (!httpResponse.IsSuccessStatusCode)
                {
                    logger.LogWarning(
                        "Google EV Configuration endpoint returned with error {StatusCode}: {Reason}",
                        httpResponse.StatusCode,
                        httpResponse.ReasonPhrase);
                    return false;
                }

                var responseContent = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                logger.LogInformation("Response,{ResponseContent}.", responseContent);

                if (string.IsNullOrWhiteSpace(responseContent))
                {
                    logger.LogInformation("Google EV Configuration endpoint returned empty response.");
                    return false;
                }

                List<PartnerConfiguration> partnerConfigurations;
                try
                {
                    // A body that is not a JSON array of configurations is logged and treated as
                    // not enabled.
                    partnerConfigurations = JsonConvert.DeserializeObject<List<PartnerConfiguration>>(responseContent);
                }
                catch (Exception deserializationError)
                {
                    logger.LogError(deserializationError, "Failed to deserialize Google EV response.");
                    return false;
                }

                if (partnerConfigurations?.Count == 0)
                {
                    logger.LogInformation("Google EV response did not contain any configuration entries.");
                    return false;
                }

                // True requires at least one entry whose Partner_Type equals PartnerType.Google;
                // entries for other partners are ignored.
                var isGoogleConfigurationPresent = partnerConfigurations.Any(
                    configuration => configuration.Partner_Type == PartnerType.Google);

                if (!isGoogleConfigurationPresent)
                {
                    logger.LogInformation("No Google partner_type entry found in response.");
                }

                return isGoogleConfigurationPresent;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to communicate with the Google EV configuration endpoint.");
            }

            return false;
        }


        /// <summary>
        /// Stores the ids as one comma-joined string; for example, [a, b] becomes "a,b", which
        /// GetResourceIdsFromRegistryCache splits back into the same list. The subkey is created
        /// when missing, and an existing non-empty value is deleted before the new one is set.
        /// Returns false, after logging, if any registry step throws.
        /// </summary>
        private bool UpdateCacheWithResourceIds(IEnumerable<string> deviceResourceIds)
        {
            try
            {
                var googleCacheSubKey = registryManager.OpenSubKey("SOFTWARE\\LANVAREN\\GoogleEv", writable: true)
                    ?? registryManager.CreateSubKey("SOFTWARE\\LANVAREN\\GoogleEv", writable: true);

                var existingValue = (string)registryManager.GetValue(googleCacheSubKey, "ResourceIds");
                if (!string.IsNullOrEmpty(existingValue))
                {
                    registryManager.DeleteValue(googleCacheSubKey, "ResourceIds", false);
                }

                var resourceIds = string.Join(",", deviceResourceIds);
                registryManager.SetValue(googleCacheSubKey, "ResourceIds", resourceIds);

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to update cache with Google Resource Ids.");
            }

            return false;
        }
    }
}
