/*
 * Asks the active user for privacy and analytics consent through the Hub UI and stores the answers
 * under keys tied to that user's SID. HandleGdprUserResponseAsync takes a session-wide named
 * semaphore and reads agent settings to decide whether either consent is still outstanding. Only
 * then does it call LaunchAndSaveGDPRResponceAsync, which launches the UI, sends the enrollment
 * request and saves whichever answers come back. The semaphore is released in a finally block, so
 * exceptions from the UI exchange still free it for the next caller.
 */
namespace EvviNo.Hub.Win32Agent.ClientCommunication
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using VELVEREN.Win32.Utilities.UserInterface;

    using Core.Business;
    using Core.Model;
    using Core.Provider;

    using Microsoft.Extensions.Logging;

    using EvviNo.Hub.Common;
    using Sdk.ClientPlatform.CommonUtilities;
    using Win32Agent.ClientCommunication.Entity;
    using Win32Agent.Common.Util;

    public class GDPRUiHandler : IGDPRUiHandler
    {
        #region Private Fields
        /// <summary>
        /// A named semaphore with a single slot. PostEnrollmentUiHandler opens one with the same
        /// name, so this consent flow and its checkout request wait on each other, even across
        /// processes in the same session.
        /// </summary>
        private readonly System.Threading.Semaphore postEnrollmentUiLock;

        private readonly IAgentSettingBusiness agentSettingBusiness;

        private readonly IProcessCancellationProvider processCancellationProvider;

        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;
        private readonly IInitializeUserInterface initializeUserInterface;

        private readonly IUserMapProvider userMapProvider;

        private readonly ILogger<PostEnrollmentUiHandler> logger;
        #endregion

        #region Constructor
        public GDPRUiHandler(IAgentSettingBusiness agentSettingBusiness, IProcessCancellationProvider processCancellationProvider, IHandlePostEnrollmentUi handlePostEnrollmentUi, IInitializeUserInterface initializeUserInterface, IUserMapProvider userMapProvider, ILogger<PostEnrollmentUiHandler> logger)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            this.agentSettingBusiness = agentSettingBusiness;
            // The Local prefix places the semaphore in the session namespace. If a semaphore with
            // this name already exists, that one is opened with its current count, and the initial
            // count given here has no effect.
            this.postEnrollmentUiLock = new System.Threading.Semaphore(initialCount: 1, maximumCount: 1, "Local\\PostEnrollmentIntelligentHubEnrollmentMutex");
            this.processCancellationProvider = processCancellationProvider;
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
            this.initializeUserInterface = initializeUserInterface;
            this.userMapProvider = userMapProvider;
            this.logger = logger;
        }
        #endregion

        #region Public Methods

        public async Task HandleGdprUserResponseAsync(HubApi.Enrollment.EnrollmentRequest enrollmentRequest)
        {
            // Stays false unless the wait succeeds, so the finally block never releases a slot it
            // did not take; an extra Release would exceed the maximum count of one.
            var releaseNeeded = false;
            try
            {
                releaseNeeded = await this.postEnrollmentUiLock
                        .WaitOneAsync(this.processCancellationProvider.Cancellation).ConfigureAwait(true);

                if (!releaseNeeded)
                {
                    this.logger.LogError("Failed to fetch GDPR User response. Wait failed.");
                    return;
                }

                var currentUserSid = await this.userMapProvider.GetActiveUserSidAsync().ConfigureAwait(false);

                this.logger.LogDebug("Current user sid: {userSid}", currentUserSid);

                // Each key combines a setting name with the SID, so every user's answers are
                // stored and checked separately.
                var isPivacyDataAcceptedData = VELVEREN.Win32.Utilities.Extensions.GenericExtension.GetConcatenateCompositeKey("IsPrivacyAccepted", currentUserSid);
                var isCollectAnalyticsAllowedData = VELVEREN.Win32.Utilities.Extensions.GenericExtension.GetConcatenateCompositeKey("IsCollectAnalyticsAllowed", currentUserSid);

                // A consent is pending only when its global switch reads true and the user's own
                // value does not; a missing or false per-user value counts as not given. For
                // example, ShowPrivacyScreen true with no stored IsPrivacyAccepted for this SID
                // gives privacyPending true. If ShowPrivacyScreen is false or missing, the
                // short-circuit skips the per-user lookup.
                var privacyPending = await this.agentSettingBusiness.TryGetBoolSettingAsync("ShowPrivacyScreen").ConfigureAwait(true) == true
                    && await this.agentSettingBusiness.TryGetBoolSettingAsync(isPivacyDataAcceptedData).ConfigureAwait(true) != true;

                var collectAnalytics = await this.agentSettingBusiness.TryGetBoolSettingAsync("CollectAnalytics").ConfigureAwait(true) == true
                    && await this.agentSettingBusiness.TryGetBoolSettingAsync(isCollectAnalyticsAllowedData).ConfigureAwait(true) != true;

                // One UI round trip collects both answers, so it runs when either of them is
                // outstanding.
                if (privacyPending || collectAnalytics)
                {
                    await this.LaunchAndSaveGDPRResponceAsync(enrollmentRequest, isPivacyDataAcceptedData, isCollectAnalyticsAllowedData);
                }
            }
            finally
            {
                if (releaseNeeded)
                {
                    this.postEnrollmentUiLock.Release();
                }
            }
        }

        /// <summary>
        /// Exceptions from launching the UI or sending the request are not caught here; they reach
        /// the caller, whose finally block still releases the semaphore.
        /// </summary>
        private async Task LaunchAndSaveGDPRResponceAsync(HubApi.Enrollment.EnrollmentRequest enrollmentRequest, string isPivacyDataAcceptedData, string isCollectAnalyticsAllowedData)
        {
            await this.initializeUserInterface.LaunchHubUiAsync(new LaunchParameters()).ConfigureAwait(true);

            var responseEnrollment = await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", enrollmentRequest).ConfigureAwait(true);

            // Each answer is read as a string. Blank answers are skipped below, so a setting the
            // UI did not return is left out of this save.
            var isPivacyDataAccepted = responseEnrollment.GetDataFromResponse(HubApi.Enrollment.EnrollmentField.IsPrivacyAccepted);
            var isCollectAnalyticsAllowed = responseEnrollment.GetDataFromResponse(HubApi.Enrollment.EnrollmentField.IsCollectAnalyticsAllowed);
            var agentSettingModelList = new List<AgentSettingModel>();
            if (!String.IsNullOrWhiteSpace(isCollectAnalyticsAllowed))
            {
                // A value that parses as a Boolean is stored as received, so "True" is saved as
                // "True". Any other non-blank text, such as "yes", is saved as an empty string.
                agentSettingModelList.Add(new AgentSettingModel() { Key = isCollectAnalyticsAllowedData, Value = Boolean.TryParse(isCollectAnalyticsAllowed, out var isCollectAnalyticsAllowedBool) == true ? isCollectAnalyticsAllowed : string.Empty });
            }
            if (!String.IsNullOrWhiteSpace(isPivacyDataAccepted))
            {
                agentSettingModelList.Add(new AgentSettingModel() { Key = isPivacyDataAcceptedData, Value = Boolean.TryParse(isPivacyDataAccepted, out var isPrivacyDataAcceptedBool) == true ? isPivacyDataAccepted : string.Empty });
            }
            // Nothing is written when the UI returned neither answer.
            if (agentSettingModelList.Count > 0)
            {
                await this.agentSettingBusiness.SaveAgentSettingAsync(agentSettingModelList).ConfigureAwait(true);
            }
        }
        #endregion
    }
}
