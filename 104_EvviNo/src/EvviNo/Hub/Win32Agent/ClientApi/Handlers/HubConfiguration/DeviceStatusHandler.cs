/*
 * Builds the DeviceStatus reply for a client. Enrollment and staging state come from the
 * registration handler, the UDID from the unified handler, and the vIDM, Greenbox catalog, tenant
 * URL, custom onboarding and hub-services values from agent settings. TryGetBoolSettingAsync
 * returns null for an absent setting, and a missing vIDM or Greenbox flag triggers one
 * configuration refresh before both are read again. Any exception gives Failure along with
 * whichever fields were set before it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Hub.EnrollmentMode;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.RegistrationStatus;
using Core.Business;
using Core.Provider;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Win32Agent.ClientApi.Extensions;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.ClientApi.Handlers.HubConfiguration
{
    public class DeviceStatusHandler : RequestHandler<DeviceStatus>, IWin32Agent
    {
        private readonly IHandleRegistrationStatus registrationStatusHandler;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IProvideHubServiceTenantInfo hubServiceTenantInfo;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IHandleEnrollmentMode handleEnrollmentMode;
        private readonly ILogger<DeviceStatusHandler> logger;

        public DeviceStatusHandler(
            IHandleRegistrationStatus registrationStatusHandler,
            IAgentSettingsProvider agentSettingsProvider,
            IProvideHubServiceTenantInfo hubServiceTenantInfo,
            IUnifiedHandler unifiedHandler,
            IHandleEnrollmentMode handleEnrollmentMode,
            ILogger<DeviceStatusHandler> logger)
        {
            this.registrationStatusHandler = registrationStatusHandler;
            this.agentSettingsProvider = agentSettingsProvider;
            this.hubServiceTenantInfo = hubServiceTenantInfo;
            this.unifiedHandler = unifiedHandler;
            this.handleEnrollmentMode = handleEnrollmentMode;
            this.logger = logger;
        }

        public override async Task<(MessageStatus, DeviceStatus)> HandlerAsync(string messageId)
        {
            logger.LogInformation("Received Device Status Data Request, Id: {messageId}", messageId);
            // The response is created outside the try so the catch can still return the partly
            // filled object.
            var response = new DeviceStatus();
            try
            {
                response.IsDeviceEnrolled = await registrationStatusHandler.IsAgentInitializedAsync().ConfigureAwait(false);
                response.IsStagingUser = await registrationStatusHandler.IsStagingUserAsync().ConfigureAwait(false);
                response.Udid = await unifiedHandler.FetchDeviceUdidAsync();

                var isVidmConfigured = await agentSettingsProvider.TryGetBoolSettingAsync("IsVidmConfigured").ConfigureAwait(false);
                var isGreenboxCatalogEnabled = await agentSettingsProvider.TryGetBoolSettingAsync("IsGreenBoxCatalogEnabled").ConfigureAwait(false);

                // If either flag is missing, there is one refresh and both flags are re-read.
                // There is no second refresh, so a value still absent afterwards falls to the
                // default below.
                if (!isVidmConfigured.HasValue || !isGreenboxCatalogEnabled.HasValue)
                {
                    await handleEnrollmentMode.RefreshVidmConfigurationAsync().ConfigureAwait(false);
                    isVidmConfigured = await agentSettingsProvider.TryGetBoolSettingAsync("IsVidmConfigured").ConfigureAwait(false);
                    isGreenboxCatalogEnabled = await agentSettingsProvider.TryGetBoolSettingAsync("IsGreenBoxCatalogEnabled").ConfigureAwait(false);
                }

                // A flag that is still null becomes false.
                response.IsVidmConfigured = isVidmConfigured.GetValueOrDefault();
                response.IsGreenboxCatalogEnabled = isGreenboxCatalogEnabled.GetValueOrDefault();

                var tenantUrl = await hubServiceTenantInfo.GetTenantUrlFromDBAsync().ConfigureAwait(false);

                // A null or empty tenant URL leaves TenantUrl at its default instead of being
                // assigned.
                if (!tenantUrl.IsNullOrEmpty())
                {
                    response.TenantUrl = tenantUrl;
                }

                // CustomOnboarding is true only when both the server feature flag and the local
                // IsCustomOnboardingExperienceEnabled setting are true. For example, flag on with
                // the setting absent gives the fallback false, and flag off skips the setting read
                // entirely.
                var customOnboarding = await agentSettingsProvider.IsServerFeatureEnabledAsync("WindowsCustomOnboardingFeatureFlag").ConfigureAwait(false);
                if (customOnboarding)
                {
                    customOnboarding = await agentSettingsProvider.GetSettingAsync("IsCustomOnboardingExperienceEnabled", false).ConfigureAwait(false);
                }
                response.CustomOnboarding = customOnboarding;

                var useHubFeatures = await agentSettingsProvider.TryGetBoolSettingAsync("UseHubServicesFeaturesInHub").ConfigureAwait(false);
                // When the setting is absent, UseHubServicesFeature defaults to true while
                // HubServices reports NotReceived, which lets the client tell a default from a
                // stored value. A stored false gives false and ContextDisabled.
                response.UseHubServicesFeature = useHubFeatures.GetValueOrDefault(true);
                response.HubServices = useHubFeatures.ToToggleValue();

                logger.LogInformation("Populated Device Status Data Response, Id: {messageId}", messageId);
                return (MessageStatus.Success, response);
            }
            catch (Exception ex)
            {
                // A failure partway through returns the fields set so far. For example,
                // IsDeviceEnrolled may be filled while the later fields are not.
                logger.LogError(ex, "Failed to Populate Device Status Data, Id: {messageId}", messageId);
                return (MessageStatus.Failure, response);
            }
        }
    }
}
