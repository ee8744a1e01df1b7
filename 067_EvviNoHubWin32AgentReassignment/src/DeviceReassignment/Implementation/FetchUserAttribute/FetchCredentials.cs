/*
 * Collects a user name and password for device reassignment through one credentials overlay.
 * FetchAsync reads two hint settings, and only when both exist does it build the request with hint
 * fields; otherwise it builds the plain request. The same response also carries the group
 * identifier, so no separate group-id prompt is shown. The answers go into a UserAttributeResult,
 * and the group id goes into the shared ReassignmentContext.
 */
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.Builder;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using EvviNo.Hub.Win32Agent.Reassignment.UserInterfaceCommunication;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.FetchUserAttribute
{
    public class FetchCredentials : UserInteractiveAttribute, IFetchUserAttribute
    {
        private readonly ILogger<FetchCredentials> logger;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IEnrollmentRequestBuilder enrollmentRequestBuilder;
        private readonly IHandleReassignmentUi reassignmentUiHandler;

        public FetchCredentials(IAgentSettingBusiness agentSettingBusiness,
            IEnrollmentRequestBuilder enrollmentRequestBuilder,
            IHandleReassignmentUi reassignmentUiHandler,
            ILogger<FetchCredentials> logger)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.enrollmentRequestBuilder = enrollmentRequestBuilder;
            this.reassignmentUiHandler = reassignmentUiHandler;
            this.logger = logger;
        }

        public async Task<UserAttributeResult> FetchAsync(ReassignmentContext context, CancellationToken token)
        {
            var attributeResult = new UserAttributeResult
            {
                EventData = new ReassignmentPublishEventData()
            };

            // Cancellation is checked once before any prompt; the settings reads and the UI call
            // below do not receive the token.
            if (token.IsCancellationRequested)
            {
                logger.LogInformation("Returning from fetching credentials. Cancellation has been requested.");
                attributeResult.EventData.EventMessageToPublish = "Cancellation has been requested while fetching credentials.";
                return attributeResult;
            }

            // This is set before the prompt, so it stays true even when the user gives no
            // credentials.
            context.IsReassignmentUserInteractive = true;

            logger.LogDebug("Getting user inputs for credentials mode");
            string loginHintessage = (await agentSettingBusiness.GetSettingsAsync("AuthenticationHintMessage").ConfigureAwait(false))?.Value;
            string isDisplayHintVisible = (await agentSettingBusiness.GetSettingsAsync("IsDisplayAuthenticationScreenMessage").ConfigureAwait(false))?.Value;
            // The hint fields are added only when both settings are non-null. If either setting is
            // missing, the request omits both, and the overlay gets neither the message nor the
            // visibility flag.
            EnrollmentRequest requestCredentials = loginHintessage != null && isDisplayHintVisible != null 
                ? GetRequestWithLoginHint(loginHintessage, isDisplayHintVisible, context.GroupIdPrompt) 
                : GetRequestWithoutLoginHint(context.GroupIdPrompt);
            var response = await reassignmentUiHandler.GetUserInputsForReassignmentAsync(requestCredentials).ConfigureAwait(false);

            // A null response means no credentials were entered; EventData is replaced with a new
            // object that carries the failure message, and IsSuccess stays unset.
            if (response is null)
            {
                logger.LogError("Failed to get user inputs.");
                attributeResult.EventData = new ReassignmentPublishEventData
                {
                    EventMessageToPublish = "User didn't provide UserName/Password"
                };
                return attributeResult;
            }

            // The user name and password are read by their enrollment field keys from the single
            // overlay response.
            var data = new UserAttributeData
            {
                Attribute = UserAttribute.Credentials,
                UserName = response.GetDataFromResponse(EnrollmentField.UserName),
                UserPassword = response.GetDataFromResponse(EnrollmentField.Password)
            };

            attributeResult.UserAttributeData = data;
            attributeResult.IsSuccess = true;

            // if groupid screen is skipped, device will assign to a default organization group
            context.GroupId = context.GroupIdPrompt ? response.GetDataFromResponse(EnrollmentField.GroupIdentifier) : context.GroupId;

            logger.LogDebug("Successfully retrieved user inputs for credentials mode");
            return attributeResult;
        }

        /// <summary>
        /// Builds the credentials overlay request with the hint text and its visibility value
        /// passed through unchanged as strings. Convert.ToString turns the group-id flag into
        /// "True" or "False", which tells the overlay whether to ask for a group id.
        /// </summary>
        private EnrollmentRequest GetRequestWithLoginHint(string loginhintessage, string isDisplayHintVisible, bool groupIdRequired)
        {
            return enrollmentRequestBuilder
                   .WithStep(EnrollmentStep.CredentialsOverlay)
                   .WithFieldKvp(EnrollmentField.AsBool, Convert.ToString(groupIdRequired))
                   .WithFieldKvp(EnrollmentField.LoginHintMessage, loginhintessage)
                   .WithFieldKvp(EnrollmentField.IsLoginHintVisible, isDisplayHintVisible)
                   .WithCachedErrorMessage(ErrorMessage, () => !string.IsNullOrEmpty(ErrorMessage))
                   .Build();
        }

        /// <summary>
        /// Same request as above but without the two hint fields; it is used when either hint
        /// setting is absent.
        /// </summary>
        private EnrollmentRequest GetRequestWithoutLoginHint(bool groupIdRequired)
        {
            return enrollmentRequestBuilder
                   .WithStep(EnrollmentStep.CredentialsOverlay)
                   .WithFieldKvp(EnrollmentField.AsBool, Convert.ToString(groupIdRequired))
                   .WithCachedErrorMessage(ErrorMessage, () => !string.IsNullOrEmpty(ErrorMessage))
                   .Build();
        }
    }
}
