/*
 * Pre-reassignment check that stops reassignment when the user SID is missing and, on single-user
 * devices, when the staging user is signed in. With the multi-user feature off, reassignment
 * continues only in SingleUnknownUserStaging mode. If the signed-in SID also matches the stored
 * staging SID, AllowCheckoutToLoggedInUser must read as set. AddUserAndHmac writes that key as
 * False after a successful assignment. With multi-user on, only the SID check applies.
 */
using VELVEREN.Win32.Agent.Entity;
using Core.Business;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.PreChecks
{
    #region Class: StagingUserChecks

    internal class StagingUserChecks : IPreReassignmentCheck
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<StagingUserChecks> logger;

        public StagingUserChecks(IAgentSettingBusiness agentSettingBusiness, ILogger<StagingUserChecks> logger)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(logger, nameof(logger));
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        public async Task<ReassignmentResult> RunAsync(ReassignmentContext context, CancellationToken token)
        {
            // EventData exists from the start, but only the empty-SID and exception paths fill its
            // message; the staging-mode and staging-user returns fail with no message.
            ReassignmentResult precheckResult = new ReassignmentResult() { EventData = new ReassignmentPublishEventData() };
            try
            {
                token.ThrowIfCancellationRequested();

                logger.LogDebug($"Executing {{{nameof(StagingUserChecks)}}}", nameof(StagingUserChecks));

                if (string.IsNullOrWhiteSpace(context.UserSid))
                {
                    logger.LogWarning($"Returning from {{{nameof(StagingUserChecks)}}}. Current user sid value is empty", nameof(StagingUserChecks));
                    precheckResult.EventData.EventMessageToPublish = $"Reassignment precheck failed to evaluate {nameof(StagingUserChecks)}.";
                    return precheckResult;
                }

                // Multi-user devices skip every staging check and succeed once a SID is present.
                if (!context.MultiUserFeatureEnabled)
                {
                    var stagingModeSettings = await agentSettingBusiness.GetSettingsAsync("StagingMode").ConfigureAwait(false);
                    // A missing setting or any other mode ends the check as failed. The comparison
                    // is an exact, case-sensitive match against the enum member's name.
                    if (stagingModeSettings == null || stagingModeSettings.Value != EnrollmentStagingMode.SingleUnknownUserStaging.ToString())
                    {
                        logger.LogWarning($"Returning from {{{nameof(StagingUserChecks)}}}. Enrollment staging mode is not SingleUnknownUserStaging. Current value is {{stagingModeSettingValue}}", nameof(StagingUserChecks), stagingModeSettings?.Value);
                        return precheckResult;
                    }

                    var stagingUserSidSettings = await agentSettingBusiness.GetSettingsAsync("stagingUserSid").ConfigureAwait(false);
                    // The staging SID is copied into the context before the comparison, whatever
                    // its outcome; it is null when the setting is missing.
                    var stagingUserSid = context.StagingUserSid = stagingUserSidSettings?.Value;
                    // Null when the setting or its value is missing; otherwise whatever IsSet
                    // reports for the stored text.
                    var allowCheckoutToLoggedInUser = (await agentSettingBusiness.GetSettingsAsync("AllowCheckoutToLoggedInUser").ConfigureAwait(false))?.Value?.IsSet();

                    // SIDs compare ordinally, ignoring case; a null staging SID never matches, so
                    // reassignment proceeds.
                    if (stagingUserSid?.Equals(context.UserSid, StringComparison.OrdinalIgnoreCase) == true)
                    {
                        // A null or false flag blocks the staging user; only a flag that is true
                        // lets the staging user through.
                        if (!allowCheckoutToLoggedInUser.HasValue || !allowCheckoutToLoggedInUser.Value)
                        {
                            logger.LogWarning($"Returning from {{{nameof(StagingUserChecks)}}}. Logged in User is the staging user. Device Reassignment skipped.", nameof(StagingUserChecks));
                            return precheckResult;
                        }
                    }
                }

                precheckResult.IsSuccess = true;
                return precheckResult;
            }
            catch (Exception e)
            {
                logger.LogError(e, $"Failed to evaluate {{{nameof(StagingUserChecks)}}}.", nameof(StagingUserChecks));
                precheckResult.EventData.EventMessageToPublish = $"Reassignment precheck failed to evaluate {nameof(StagingUserChecks)}.";
            }

            return precheckResult;
        }
    }

    #endregion
}
