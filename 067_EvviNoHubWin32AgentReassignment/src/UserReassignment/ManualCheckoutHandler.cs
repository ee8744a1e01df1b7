/*
 * Drives a manual checkout of the device to a user. It picks a vIDM or a UEM sign-in flow from the
 * "IsVidmConfigured" agent setting, builds EnrollmentRequest screens with the shared builder,
 * sends them to the UI handler for user input, and passes the entered values to the authentication
 * business. A failed authentication puts its description into the request's cached data and
 * reopens the same screen, so the flow repeats until sign-in succeeds or an input or
 * authentication result comes back null. The group-ID flag and the last successful response live
 * in instance fields, and PerformCheckoutAsync sets the flag before any helper reads it.
 */
namespace EvviNo.Hub.Win32Agent.Reassignment.UserReassignment
{
    using System;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity.AgentAuthentication;
    using VELVEREN.Win32.Agent.Entity.Reassignment;
    using VELVEREN.Win32.Unified.AgentAuthentication;
    using Core.Business;
    using HubApi.Enrollment;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using EvviNo.Hub.Win32Agent.Reassignment.Builder;
    using EvviNo.Hub.Win32Agent.Reassignment.UserInterfaceCommunication;

    /// <summary>
    /// This class contains methods that handle user interaction for ‘Manual Checkout’ once the Admin has configured this setting to “ON”.
    /// </summary>
    public class ManualCheckoutHandler : IManualCheckoutHandler
    {
        private readonly IAgentAuthentication agentAuthenticationBusiness;
        private readonly IHandleReassignmentUi reassignmentUiHandler;
        private readonly ILogger<ManualCheckoutHandler> logger;
        /// <summary>
        /// Holds the last successful authentication response and stays null until a sign-in
        /// succeeds on this instance. Every abort path returns it, so a failed attempt yields the
        /// earlier success, if there was one.
        /// </summary>
        private string reassignmentResponse;
        /// <summary>
        /// Copied from PerformCheckoutAsync on each call. It is sent on the UEM screen, and it
        /// decides whether the vIDM flow shows a separate group-ID screen first.
        /// </summary>
        private bool groupIdRequired;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IEnrollmentRequestBuilder enrollmentRequestBuilder;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManualCheckoutHandler"/> class.
        /// </summary>
        /// <param name="agentAuthenticationBusiness">Handle authentication related actions</param>
        /// <param name="reassignmentUiHandler">Handles all user interactions.</param>
        /// <param name="agentSettingBusiness">Provides agent settings</param>
        /// <param name="enrollmentRequestBuilder">Builder to create EnrollmentRequest</param>
        /// <param name="logger">Logger</param>
        public ManualCheckoutHandler(IAgentAuthentication agentAuthenticationBusiness, IHandleReassignmentUi reassignmentUiHandler, IAgentSettingBusiness agentSettingBusiness, IEnrollmentRequestBuilder enrollmentRequestBuilder, ILogger<ManualCheckoutHandler> logger)
        {
            Enforce.NotNull(agentAuthenticationBusiness, nameof(agentAuthenticationBusiness));
            Enforce.NotNull(reassignmentUiHandler, nameof(reassignmentUiHandler));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(enrollmentRequestBuilder, nameof(enrollmentRequestBuilder));
            this.agentAuthenticationBusiness = agentAuthenticationBusiness;
            this.reassignmentUiHandler = reassignmentUiHandler;
            this.agentSettingBusiness = agentSettingBusiness;
            this.enrollmentRequestBuilder = enrollmentRequestBuilder;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task<string> PerformCheckoutAsync(bool isGroupIdRequired, DateTime? initialReassignmentAttemptDateTime, string deviceUdId)
        {
            this.groupIdRequired = isGroupIdRequired;
            // Only an explicit true picks vIDM; a null or false setting falls back to the UEM
            // username and password flow.
            return await this.agentSettingBusiness.TryGetBoolSettingAsync("IsVidmConfigured").ConfigureAwait(false) == true
                ? await this.CreateVidmReassignmentResponseAsync(deviceUdId).ConfigureAwait(false)
                : await this.CreateUEMReassignmentResponseAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the UEM screen, adding the login hint only when both hint settings exist, and
        /// runs it through the prompt, authenticate and retry loop.
        /// </summary>
        private async Task<string> CreateUEMReassignmentResponseAsync()
        {
            var loginhintessage = (await this.agentSettingBusiness.GetSettingsAsync("AuthenticationHintMessage").ConfigureAwait(false))?.Value;
            var isDisplayHintVisible = (await this.agentSettingBusiness.GetSettingsAsync("IsDisplayAuthenticationScreenMessage").ConfigureAwait(false))?.Value;
            var request = loginhintessage != null && isDisplayHintVisible != null
                ? this.GetRequestWithLoginHint(loginhintessage, isDisplayHintVisible)
                : this.GetRequestWithoutLoginHint();
            return await this.GetReassignmentResponseAsync(request).ConfigureAwait(false);
        }

        private EnrollmentRequest GetRequestWithoutLoginHint()
        {
            // Convert.ToString(bool) sends the group-ID flag as "True" or "False".
            return this.enrollmentRequestBuilder
                    .WithStep(EnrollmentStep.UserInputGroupIdUserInputs)
                    .WithFieldKvp(EnrollmentField.UserInputBetterTap, Convert.ToString(this.groupIdRequired))
                    .Build();
        }

        private EnrollmentRequest GetRequestForGroupIdInVidmFlow()
        {
            // Only called when groupIdRequired is set, so the flag is always sent as "True" here.
            return this.enrollmentRequestBuilder
            .WithStep(EnrollmentStep.UserInputGroupId)
            .WithFieldKvp(EnrollmentField.UserInputBetterTap, bool.TrueString)
            .Build();
        }

        private EnrollmentRequest GetRequestWithLoginHint(string loginhintessage, string isDisplayHintVisible)
        {
            // Same screen as GetRequestWithoutLoginHint, plus the hint message in the SetupKeyGuid
            // field and the display flag in the ErrorCode field.
            return this.enrollmentRequestBuilder
                    .WithStep(EnrollmentStep.UserInputGroupIdUserInputs)
                    .WithFieldKvp(EnrollmentField.UserInputBetterTap, Convert.ToString(this.groupIdRequired))
                    .WithFieldKvp(EnrollmentField.SetupKeyGuid, loginhintessage)
                    .WithFieldKvp(EnrollmentField.ErrorCode, isDisplayHintVisible)
                    .Build();
        }

        private async Task<string> CreateVidmReassignmentResponseAsync(string deviceUdId)
        {
            // A missing vIDMServerUrl setting leaves serverUrl null, and it is still passed to the
            // builder as the SystemInfo value.
            var serverUrl = (await this.agentSettingBusiness.GetSettingsAsync("vIDMServerUrl").ConfigureAwait(false))?.Value;
            var request = this.enrollmentRequestBuilder
                .WithStep(EnrollmentStep.UserVerification)
                .WithFieldKvp(EnrollmentField.SystemInfo, serverUrl)
                .WithFieldKvp(EnrollmentField.DeviceSerial, deviceUdId)
                .Build();
            return await this.GetVidmReassignmentResponseAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Prompts with the UEM screen, authenticates the answers and hands the result to
        /// VerifyAuthenticationResultAsync, which may call back here to retry.
        /// </summary>
        private async Task<string> GetReassignmentResponseAsync(EnrollmentRequest request)
        {
            var response = await this.reassignmentUiHandler.GetUserInputsForReassignmentAsync(request).ConfigureAwait(false);
            // A null reply means the UI returned no input, so the flow stops without
            // authenticating.
            if (response == null)
            {
                this.logger.LogError("Failed to get user inputs.");
                return this.reassignmentResponse;
            }

            var authenticationResult = await this.GetUEMAuthenticationResultsAsync(response).ConfigureAwait(false);
            return await this.VerifyAuthenticationResultAsync(request, authenticationResult).ConfigureAwait(false);
        }

        private async Task<string> GetVidmReassignmentResponseAsync(EnrollmentRequest request)
        {
            EnrollmentResponse groupIdResponse = null;
            // When a group ID is needed, its screen is shown and answered before the vIDM
            // verification screen. A retry runs this method again, so the user re-enters the group
            // ID on each round.
            if (this.groupIdRequired)
            {
                var groupIdRequest = this.GetRequestForGroupIdInVidmFlow();
                groupIdResponse = await this.reassignmentUiHandler.GetUserInputsForReassignmentAsync(groupIdRequest).ConfigureAwait(false);
            }

            var response = await this.reassignmentUiHandler.GetUserInputsForReassignmentAsync(request).ConfigureAwait(false);
            // A missing verification answer aborts. A missing group-ID answer aborts only when the
            // flag is on, because otherwise groupIdResponse is always null.
            if (response == null || (this.groupIdRequired && groupIdResponse == null))
            {
                this.logger.LogError("Failed to get user inputs.");
                return this.reassignmentResponse;
            }

            var authenticationResult = await this.GetVidmAuthenticationResultsAsync(response, groupIdResponse).ConfigureAwait(false);
            return await this.VerifyAuthenticationResultAsync(request, authenticationResult).ConfigureAwait(false);
        }

        /// <summary>
        /// Turns an authentication result either into the returned response or into another prompt
        /// of the same screen.
        /// </summary>
        private async Task<string> VerifyAuthenticationResultAsync(EnrollmentRequest request, ValneRiaAuthenticationResult authenticationResult)
        {
            // A null result ends the flow without retrying, unlike a result that reports failure.
            if (authenticationResult == null)
            {
                this.logger.LogError("Checkout failed, failed to obtain API response.");
                return this.reassignmentResponse;
            }

            if (authenticationResult.Success)
            {
                this.reassignmentResponse = authenticationResult.Response;
            }
            else
            {
                // The failure description goes back to the screen in CachedData, replacing any
                // earlier error, and the same request object is reused for the retry.
                request.CachedData = new EnrollmentData { ErrorMessage = authenticationResult.Description };
                // The setting is read again rather than reused, so the retry follows whichever
                // flow it now names. The recursion continues until success or until an input or
                // result is null.
                return await this.agentSettingBusiness.TryGetBoolSettingAsync("IsVidmConfigured").ConfigureAwait(false) == true
                    ? await this.GetVidmReassignmentResponseAsync(request).ConfigureAwait(false)
                    : await this.GetReassignmentResponseAsync(request).ConfigureAwait(false);
            }

            return this.reassignmentResponse;
        }

        private async Task<ValneRiaAuthenticationResult> GetVidmAuthenticationResultsAsync(EnrollmentResponse response, EnrollmentResponse groupIdResponse)
        {
            // vIDM answers carry the token in DestinationResource and the external ID in UDID.
            // With no group-ID answer, GroupCode becomes an empty string.
            var userDetails = new CheckoutUserInputs
            {
                AccessToken = response.GetDataFromResponse(EnrollmentField.DestinationResource),
                ExternalId = response.GetDataFromResponse(EnrollmentField.UDID),
                GroupCode = groupIdResponse?.GetDataFromResponse(EnrollmentField.GroupId) ?? string.Empty,
            };
            // The first two empty strings take the slots that the UEM call fills with username and
            // password. The token and external ID go in the last two slots, which the UEM call
            // leaves empty.
            return await this.agentAuthenticationBusiness.AuthenticateUserAsync(AuthenticationRequestType.CheckoutRequest, CheckOutAuthenticationMode.Vidm, string.Empty, string.Empty, string.Empty, string.Empty, userDetails.GroupCode, userDetails.AccessToken, userDetails.ExternalId).ConfigureAwait(false);
        }

        private async Task<ValneRiaAuthenticationResult> GetUEMAuthenticationResultsAsync(EnrollmentResponse response)
        {
            // UEM answers map GroupId to the group code, CompanyName to the username and
            // RegKeyPath to the password.
            var userGivenDetails = new CheckoutUserInputs
            {
                GroupCode = response.GetDataFromResponse(EnrollmentField.GroupId),
                UserName = response.GetDataFromResponse(EnrollmentField.CompanyName),
                Password = response.GetDataFromResponse(EnrollmentField.RegKeyPath),
            };
            // A null, empty or whitespace-only group code is sent as an empty string; for example,
            // "  " becomes "".
            return await this.agentAuthenticationBusiness.AuthenticateUserAsync(AuthenticationRequestType.CheckoutRequest, CheckOutAuthenticationMode.Uem, userGivenDetails.UserName, userGivenDetails.Password, string.Empty, string.Empty, string.IsNullOrWhiteSpace(userGivenDetails.GroupCode) ? string.Empty : userGivenDetails.GroupCode, string.Empty, string.Empty).ConfigureAwait(false);
        }
    }
}
