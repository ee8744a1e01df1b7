/*
 * Decides whether the privacy and analytics consent pages still need to be shown to the active
 * user. If so, it builds a GdprSettings EnrollmentRequest and hands it to the GDPR UI handler.
 * Per-user answers are read from agent settings under keys that join a setting name with the
 * user's SID, while the feature switches and staging flags are global. Every exception is logged
 * and swallowed, so a caller such as the app-ready handler continues normally.
 */
using VELVEREN.Win32.Utilities.Extensions;
using Core.Business;
using Core.Provider;
using EvviNo.Hub.HubApi.Enrollment;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities.GenericHelper;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Events.GDPR
{
    /// <summary>
    /// Implementation of IGdprDataHandler interface.
    /// </summary>
    public class GDPRDataHandler : IGDPRDataHandler
    {
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IGDPRUiHandler gdprUiHandler;
        private readonly IUserMapProvider userMapProvider;
        private readonly ILogger<GDPRDataHandler> logger;
        private readonly IHelper helper;

        public GDPRDataHandler(
            IAgentSettingsProvider agentSettingsProvider,
            IGDPRUiHandler gdprUiHandler,
            IUserMapProvider userMapProvider,
            IHelper helper,
            ILogger<GDPRDataHandler> logger)
        {
            this.agentSettingsProvider = agentSettingsProvider;
            this.gdprUiHandler = gdprUiHandler;
            this.userMapProvider = userMapProvider;
            this.helper = helper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task ShowGDPRPageAndUpdateinDBAsync()
        {
            try
            {
                bool privacyPending;
                bool analyticsAllowed;
                // Without a valid user session there is no one to show pages to, so nothing is
                // read or shown.
                if (!await this.helper.IsValidUserSessionAsync().ConfigureAwait(false))
                {
                    this.logger.LogDebug("Skipping GDPR flow because user session is not valid.");
                    return;
                }

                var userSid = await this.userMapProvider.GetActiveUserSidAsync().ConfigureAwait(false);
                this.logger.LogDebug("Current user sid: {userSid}", userSid);
                // Joining the key with the SID keeps each Windows user's answers separate on a
                // shared device.
                var isPivacyDataAcceptedData = "IsPrivacyAccepted".GetConcatenateCompositeKey(userSid);
                var isCollectAnalyticsAllowedData = "IsCollectAnalyticsAllowed".GetConcatenateCompositeKey(userSid);
                // A missing switch counts as off, so the page is never shown unless the setting
                // exists and is true.
                var privacyPageEnabled = await this.agentSettingsProvider.TryGetBoolSettingAsync("ShowPrivacyScreen").ConfigureAwait(false) ?? false;
                if (privacyPageEnabled)
                {
                    // A stored true gives false (not pending), a stored false gives true, and a
                    // missing value gives true, because the negation of null stays null and ??
                    // turns it into true.
                    privacyPending = !(await this.agentSettingsProvider.TryGetBoolSettingAsync(isPivacyDataAcceptedData).ConfigureAwait(false)) ?? true;
                }
                else
                {
                    privacyPending = false;
                }

                var analyticsPageEnabled = await this.agentSettingsProvider.TryGetBoolSettingAsync("CollectAnalytics").ConfigureAwait(false) ?? false;
                if (analyticsPageEnabled)
                {
                    // analyticsAllowed becomes true exactly when no per-user analytics answer is
                    // stored; a stored answer of either value stops the page.
                    analyticsAllowed = !await this.agentSettingsProvider.DoesAgentSetttingExistsAsync(isCollectAnalyticsAllowedData).ConfigureAwait(false);
                }
                else
                {
                    analyticsAllowed = false;
                }

                if (privacyPending || analyticsAllowed)
                {
                    var userInfoPending = await this.agentSettingsProvider.TryGetBoolSettingAsync("isUserInfoRequestPending").ConfigureAwait(false) ?? false;
                    var stagingEnabled = await this.agentSettingsProvider.TryGetBoolSettingAsync("isStagingEnabled").ConfigureAwait(false) ?? false;
                    var id = await this.agentSettingsProvider.TryGetBoolSettingAsync("isEnrollmentUserIdentified").ConfigureAwait(false) ?? false;
                    // Pages are held back while a user-info request is pending, or while staging
                    // is on and the enrollment user is not yet identified. Missing flags count as
                    // false.
                    if (userInfoPending || (stagingEnabled && !id))
                    {
                        this.logger.LogDebug("Pending GDPR Pages Skipped for staging user.");
                    }
                    else
                    {
                        this.logger.LogInformation("Attempting to show Pending GDPR Pages to user.");
                        await this.CreateModelAndHandleGDPRResponseAsync(privacyPending, analyticsAllowed).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to Get GDPR Settings from database");
            }
        }

        /// <summary>
        /// Puts one true field in the request for each page that is pending, plus the privacy link
        /// when one is configured.
        /// </summary>
        private async Task CreateModelAndHandleGDPRResponseAsync(bool privacyPageEnabled, bool analyticsPageEnabled)
        {
            try
            {
                var enrollmentData = new Google.Protobuf.Collections.RepeatedField<EnrollmentDataField>();
                // If the privacy page is shown, send the appropriate setting to the engine
                if (privacyPageEnabled)
                {
                    enrollmentData.Add(new EnrollmentDataField
                    {
                        Field = EnrollmentField.PrivacyPageEnabled,
                        FieldValue = true.ToString()
                    });
                }

                // If the data analytics page is shown, send the appropriate setting to the engine
                if (analyticsPageEnabled)
                {
                    enrollmentData.Add(new EnrollmentDataField
                    {
                        Field = EnrollmentField.AnalyticsPrivacyPageEnabled,
                        FieldValue = true.ToString()
                    });
                }

                // The privacy link is added whenever the setting exists, even when only the
                // analytics page is pending.
                var settings = await this.agentSettingsProvider.GetSettingsAsync("PrivacyLink").ConfigureAwait(false);

                // PrivacyPolicy page expects the value of the above key when it is loaded.
                if (settings != null)
                {
                    enrollmentData.Add(new EnrollmentDataField
                    {
                        Field = EnrollmentField.LocationPrivacyPageURL,
                        FieldValue = settings.Value
                    });
                }

                // The collection initializer adds the whole list of fields to the request's
                // DataField list.
                var enrollmentRequest = new EnrollmentRequest
                {
                    Step = EnrollmentStep.GdprSettings,
                    DataField = { enrollmentData }
                };
                // Handling the user's answers is left to the UI handler; any failure there is
                // logged here as a failure to save.
                await this.gdprUiHandler.HandleGdprUserResponseAsync(enrollmentRequest).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to Save GDPR Settings");
            }
        }
    }
}
