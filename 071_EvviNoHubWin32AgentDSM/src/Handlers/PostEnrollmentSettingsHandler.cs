/*
 * Answers a client request for post-enrollment settings: custom welcome texts, focused-enrollment
 * options and whether onboarding workflows exist. HandlerAsync fills one response object in a
 * fixed order. The welcome texts are added only when both the server flag and the setting are on.
 * Focused settings are then loaded, and the workflow check uses the Get Started value they
 * produce. Sub-steps fall back to defaults on their own errors; any other error returns Error
 * status with the partly filled response.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Business;
using Core.Provider;
using LanvaRen.UEM.DesiredStateManagement.Entity;

using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.Entitlement;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.DSM.Entities;
using EvviNo.Hub.HubApi;

namespace EvviNo.Hub.Win32Agent.DSM.Handlers
{
    /// <summary>
    /// Answers PostEnrollmentSettings requests; the message id is used only for logging.
    /// </summary>
    public class PostEnrollmentSettingsHandler : RequestHandler<PostEnrollmentSettings>, IWin32Agent
    {
        private readonly ILogger<PostEnrollmentSettingsHandler> logger;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IManageEntitlementCache entitlementCacheManager;
        private readonly IEntitlementSynchronizer entitlementSynchronizer;
        public PostEnrollmentSettingsHandler(IAgentSettingsProvider agentSettingsProvider, 
            IManageEntitlementCache entitlementCacheManager,
            IEntitlementSynchronizer entitlementSynchronizer,
            ILogger<PostEnrollmentSettingsHandler> logger)
        {
            this.agentSettingsProvider = agentSettingsProvider;
            this.entitlementCacheManager = entitlementCacheManager;
            this.entitlementSynchronizer = entitlementSynchronizer;
            this.logger = logger;
        }

        public override async Task<(MessageStatus, PostEnrollmentSettings)> HandlerAsync(
            string messageId)
        {

            logger.LogInformation("Received Post Enrollment Settings Data Request, {messageId}", messageId);

            // Get Started starts enabled, so it stays on when no setting overrides it and on error
            // paths.
            PostEnrollmentSettings response = new PostEnrollmentSettings { WinRtFocusedEnrollmentGetStartedEnabled = true };

            try
            {
                // Both the server feature flag and the setting must be true; otherwise the welcome
                // fields keep their defaults.
                if (await agentSettingsProvider.IsServerFeatureEnabledAsync("WindowsCustomOnboardingFeatureFlag").ConfigureAwait(false))
                {
                    logger.LogInformation("WindowsCustomOnboardingFeatureFlag is true");

                    bool customOnboardingEnabled =
                        await agentSettingsProvider.GetSettingAsync("IsCustomOnboardingExperienceEnabled", false).ConfigureAwait(false);

                    logger.LogInformation("{Custom_Onboarding}",
                        customOnboardingEnabled);

                    if (customOnboardingEnabled)
                    {
                        var settings = await agentSettingsProvider.GetSettingsAsync(new[] {
                            "CustomOnboardingUserName",
                            "CustomOnboardingWelcomeText",
                            "CustomOnboardingMessage"})
                            .ConfigureAwait(false);

                        // Each text is copied only if its key is in the returned dictionary, so
                        // missing keys keep the default values.
                        if (settings.TryGetValue("CustomOnboardingUserName", out string value))
                        {
                            response.WelcomeHeader = value;
                        }
                        if (settings.TryGetValue("CustomOnboardingWelcomeText", out value))
                        {
                            response.WelcomeSubheader = value;
                        }
                        if (settings.TryGetValue("CustomOnboardingMessage", out value))
                        {
                            response.WelcomeBodyText = value;
                        }
                    }
                }

                // Must run before the next line, because HasOnboardingWorkflowsAsync takes the Get
                // Started value this step may change.
                await ApplyFocusedEnrollmentSettingsAsync(response).ConfigureAwait(false);
                response.NoOnboardingWorkflow = !await HasOnboardingWorkflowsAsync(response.WinRtFocusedEnrollmentGetStartedEnabled).ConfigureAwait(false);

                // Fail-safe: when there are no onboarding workflows, always enable the
                // Get Started screen so the user is not blocked.
                if (!response.WinRtFocusedEnrollmentGetStartedEnabled && response.NoOnboardingWorkflow)
                {
                    logger.LogInformation(
                        "No onboarding workflows assigned; enabling Get Started so the user is not blocked.");
                    response.WinRtFocusedEnrollmentGetStartedEnabled = true;
                }

                return (MessageStatus.Success, response);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Error handling PostEnrollmentSettings Data request. Id: {MessageId}", messageId);
                // The response still carries every value set before the failure.
                return (MessageStatus.Error, response);
            }
        }

        /// <summary>
        /// Overrides a response field only when its setting is present and valid; an unparsable
        /// boolean leaves Get Started unchanged.
        /// </summary>
        private async Task ApplyFocusedEnrollmentSettingsAsync(PostEnrollmentSettings response)
        {
            try
            {
                var settings = await agentSettingsProvider.GetSettingsAsync(new[]
                {
                    "WinRTFocusedEnrollmentGetStartedEnabled",
                    "WinRTFocusedModeEnrollmentPin",
                    "WinRTFocusedEnrollmentExitKeyStroke"
                }).ConfigureAwait(false);

                if (settings.TryGetValue("WinRTFocusedEnrollmentGetStartedEnabled", out var getStartedValue)
                    && bool.TryParse(getStartedValue, out var getStartedEnabled))
                {
                    response.WinRtFocusedEnrollmentGetStartedEnabled = getStartedEnabled;
                }

                if (settings.TryGetValue("WinRTFocusedModeEnrollmentPin", out var pinValue))
                {
                    var pin = pinValue?.Trim();
                    // A PIN that is blank or "0" counts as not configured. Example: " 1234 " sets
                    // "1234", while " 0 " leaves the PIN unset.
                    if (!string.IsNullOrWhiteSpace(pin) && !string.Equals(pin, "0", StringComparison.Ordinal))
                    {
                        response.WinRtFocusedModeEnrollmentPin = pin;
                    }
                }

                if (settings.TryGetValue("WinRTFocusedEnrollmentExitKeyStroke", out var exitKeyValue)
                    && !string.IsNullOrWhiteSpace(exitKeyValue))
                {
                    response.WinRtFocusedEnrollmentExitKeyStroke = exitKeyValue.Trim();
                }

                // Logs only whether the PIN and keystroke are set, never their values.
                logger.LogInformation(
                    "Focused enrollment settings: GetStartedEnabled={GetStartedEnabled}, PinConfigured={PinConfigured}, ExitKeystrokeConfigured={ExitKeystrokeConfigured}",
                    response.WinRtFocusedEnrollmentGetStartedEnabled,
                    !string.IsNullOrWhiteSpace(response.WinRtFocusedModeEnrollmentPin),
                    !string.IsNullOrWhiteSpace(response.WinRtFocusedEnrollmentExitKeyStroke));
            }
            catch (Exception ex)
            {
                // Any failure resets all three fields to normal mode, overwriting values already
                // applied in this method.
                response.WinRtFocusedEnrollmentGetStartedEnabled = true;
                response.WinRtFocusedModeEnrollmentPin = string.Empty;
                response.WinRtFocusedEnrollmentExitKeyStroke = string.Empty;
                logger.LogError(ex, "Failed to load focused enrollment settings; using safe defaults (normal mode).");
            }
        }

        // Determines whether the device has any published onboarding workflows. The
        // entitlement cache is consulted first; when it is empty and Get Started is
        // disabled, the entitlements are synchronized on demand.
        #pragma warning disable CA1031// Do not catch general exception types
        private async Task<bool> HasOnboardingWorkflowsAsync(bool getStartedEnabled)
        {
            try
            {
                // Null means the cache is missing or has no resource list; otherwise true or false
                // comes from the cached resources.
                var cachedPresence = TryGetActiveOnboardingWorkflow();
                if (cachedPresence.HasValue)
                {
                    return cachedPresence.Value;
                }

                if (getStartedEnabled)
                {
                    // Nothing cached yet and Get Started is enabled: report no onboarding workflow.
                    logger.LogInformation(
                        "Entitlement cache is not populated yet and Get Started is enabled; reporting no onboarding workflow.");
                    return false;
                }

                // Focused startup path: trigger a fresh entitlements sync, then read the cache again.
                await entitlementSynchronizer.SyncEntitlementAsync(new SyncOptions { SyncSource = SyncSource.WinRt }).ConfigureAwait(false);

                // If the cache is still unusable after the sync, workflows are assumed present, so
                // NoOnboardingWorkflow stays false and a disabled Get Started is not re-enabled.
                return TryGetActiveOnboardingWorkflow().GetValueOrDefault(true);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to determine onboarding workflow presence.");
                // Report workflows present when Get Started is disabled, none otherwise.
                return !getStartedEnabled;
            }
        }
        #pragma warning restore CA1031// Do not catch general exception types

        /// <summary>
        /// A resource counts only if it is of type WORKFLOWS, is Published, and has deployment_mode
        /// equal to ONBOARDING in any letter case. Example: "onboarding" matches.
        /// </summary>
        private bool? TryGetActiveOnboardingWorkflow()
        {
            if (!entitlementCacheManager.TryGetCachedEntitlements(out var resourcesResponse) || resourcesResponse?.Resources == null)
            {
                return null;
            }

            // A usable cache with no match returns false, which sets NoOnboardingWorkflow and
            // re-enables a disabled Get Started in HandlerAsync.
            return resourcesResponse.Resources.Any(resource => resource.Type == ResourceType.WORKFLOWS
                && resource.AssignmentStatus == AssignmentStatus.Published
                && resource.Properties != null
                && resource.Properties.TryGetValue("deployment_mode", out var mode)
                && string.Equals(mode, "ONBOARDING", StringComparison.OrdinalIgnoreCase));
        }
    }
}
