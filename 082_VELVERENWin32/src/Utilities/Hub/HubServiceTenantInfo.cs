/*
 * Reads tenant configuration from agent settings: the tenant server URL, picked by the
 * IsVidmConfigured flag, and two boolean flags. Each method logs and swallows exceptions and
 * returns a default value instead.
 */
using VELVEREN.Win32.Utilities.Extensions;
using Core.Business;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.Hub
{
    public class HubServiceTenantInfo : IProvideHubServiceTenantInfo
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<HubServiceTenantInfo> logger;

        public HubServiceTenantInfo(IAgentSettingBusiness agentSettingBusiness,
                                    ILogger<HubServiceTenantInfo> logger)
        {
            Enforce.NotNull(agentSettingBusiness, "agentSettingBusiness");
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        public async Task<string> GetTenantUrlFromDBAsync()
        {
            try
            {
                // If IsVidmConfigured is true, vIDMServerUrl is returned, otherwise GBServerUrl. A
                // setting that isn't there returns null, not the empty string returned on
                // exceptions.
                return await agentSettingBusiness.GetSettingAsync("IsVidmConfigured", false).ConfigureAwait(false)
                    ? (await agentSettingBusiness.GetSettingsAsync("vIDMServerUrl").ConfigureAwait(false))?.Value
                    : (await agentSettingBusiness.GetSettingsAsync("GBServerUrl").ConfigureAwait(false))?.Value;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get tenant url");
            }

            return string.Empty;
        }

        public async Task<bool> IsGreenboxCatalogEnabledAsync()
        {
            try
            {
                // An unset setting (null) and a read failure both give false.
                return await agentSettingBusiness.TryGetBoolSettingAsync("IsGreenBoxCatalogEnabled").ConfigureAwait(false) ?? false;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get IsGreenBoxCatalogEnabled value from settings.");
            }

            return false;
        }

        public async Task<bool> IsVidmConfiguredAsync()
        {
            try
            {
                // Here IsVidmConfigured is read through TryGetBoolSettingAsync, and null or a
                // failure gives false.
                return await agentSettingBusiness.TryGetBoolSettingAsync("IsVidmConfigured").ConfigureAwait(false) ?? false;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to get IsVidmConfigured value from settings.");
            }

            return false;
        }
    }
}
