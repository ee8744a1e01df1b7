/*
 * Runs a shared-device checkout for one user and returns the server's text response.
 * PerformCheckoutAsync stores the user's guid and sid in fields that the server call reads later,
 * so it must run before either private path. Settings decide the route. The first is a single
 * server call with an empty group id. The second prompts the UI once for a group id and then calls
 * the server. The third loops: it prompts, calls the server, and prompts again with the last error
 * until the result is terminal.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.AgentAuthentication;
using VELVEREN.Win32.Agent.Entity.Reassignment;
using VELVEREN.Win32.Unified.AgentAuthentication;
using Core.Business;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.Builder;
using EvviNo.Hub.Win32Agent.Reassignment.UserInterfaceCommunication;

namespace EvviNo.Hub.Win32Agent.Reassignment.UserReassignment
{
    public class SilentCheckoutHandler : ISilentCheckoutHandler, ICheckoutHandler
    {
        private readonly IReassignmentHelper reassignmentHelper;
        private readonly VELVEREN.Win32.Unified.AgentAuthentication.IAgentAuthentication agentAuthenticationBusiness;
        private readonly IHandleReassignmentUi reassignmentUiHandler;
        /// <summary>
        /// Overwritten on every PerformCheckoutAsync call, together with userSid, and read by
        /// GetCheckoutResponseFromServerAsync on every server call.
        /// </summary>
        private string userGuid;
        private string userSid;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IEnrollmentRequestBuilder enrollmentRequestBuilder;

        public SilentCheckoutHandler(
                IReassignmentHelper reassignmentHelper,
                VELVEREN.Win32.Unified.AgentAuthentication.IAgentAuthentication agentAuthenticationBusiness,
                IHandleReassignmentUi reassignmentUiHandler, IAgentSettingBusiness agentSettingBusiness,
                IEnrollmentRequestBuilder enrollmentRequestBuilder)
        {
            // Each dependency is checked before any is stored, so a null argument fails
            // construction.
            Enforce.NotNull(reassignmentHelper, nameof(reassignmentHelper));
            Enforce.NotNull(agentAuthenticationBusiness, nameof(agentAuthenticationBusiness));
            Enforce.NotNull(reassignmentUiHandler, nameof(reassignmentUiHandler));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(enrollmentRequestBuilder, nameof(enrollmentRequestBuilder));

            this.reassignmentHelper = reassignmentHelper;
            this.agentAuthenticationBusiness = agentAuthenticationBusiness;
            this.reassignmentUiHandler = reassignmentUiHandler;
            this.agentSettingBusiness = agentSettingBusiness;
            this.enrollmentRequestBuilder = enrollmentRequestBuilder;
        }

        public async Task<string> PerformCheckoutAsync(string currentUserGuid, string currentUserSid)
        {
            userGuid = currentUserGuid;
            userSid = currentUserSid;
            
            // A missing setting comes back as null, and GetValueOrDefault treats it as false, so
            // the direct server call is taken.
            bool? promptGroup = await this.agentSettingBusiness
                                          .TryGetBoolSettingAsync("promptGroupCodeForSharedDevice")
                                          .ConfigureAwait(false);
            
            // If organization is not configured to take user input for userGroup then ignore silent attempts
            if (!promptGroup.GetValueOrDefault())
            {
                // An empty group id is sent. The null-conditional returns null instead of throwing
                // if the authentication call yields no result.
                var response = await GetCheckoutResponseFromServerAsync(string.Empty).ConfigureAwait(false);
                return response?.Response;
            }
            
            // Get the required values corresponding to the organization and validate whether the vIDM url is present or not
            var isVidmConfigured = await this.agentSettingBusiness
                                             .TryGetBoolSettingAsync("IsVidmConfigured");
            // The URL is read separately from the flag. Both are required for the single-prompt
            // route.
            var vIdmServerUrl = (await agentSettingBusiness.GetSettingsAsync("vIDMServerUrl")
                                             .ConfigureAwait(false))?.Value;
            
            // Example: if IsVidmConfigured is true but vIDMServerUrl is empty, or the flag is
            // null, this branch is skipped and the retry loop runs.
            if (isVidmConfigured == true && !string.IsNullOrEmpty(vIdmServerUrl))
            {
                // Launch Ui and get the userGroupId for authentication
                string userGroupId = await GetGroupIdFromUIAsync().ConfigureAwait(false);
                
                // Send request to server and get the response
                var response = await GetCheckoutResponseFromServerAsync(userGroupId).ConfigureAwait(false);
                return response?.Response;
            }

            // Perform silent attempts
            return await GetSilentReassignmentResponseAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The first call passes an empty message. Each recursive call passes the previous
        /// response's Description so the UI can show it with the next prompt.
        /// </summary>
        private async Task<string> GetSilentReassignmentResponseAsync(string errorMessage = "")
        {
            // Launch Ui and get the userGroupId for authentication
            var userGroupId = await GetGroupIdFromUIAsync(errorMessage).ConfigureAwait(false);

            // Send request to server and get the response
            ValneRiaAuthenticationResult response = await GetCheckoutResponseFromServerAsync(userGroupId).ConfigureAwait(false);
            // A successful authentication result is returned raw without being parsed.
            if (response.Success)
            {
                return response.Response;
            }

            // This statement will parse the text response into a ReassignmentResponseEntity
            var result = this.reassignmentHelper.ParseResponse(response.Response);

            // Only these two parsed statuses end the loop on a failed authentication result. The
            // raw text is returned, not the parsed entity.
            if (result.Status == SharedDeviceErrorCodes.Success || result.Status == SharedDeviceErrorCodes.Conflicted)
            {
                return response.Response;
            }
            
            // Essentially, all errors in which UI needs to be shown
            // Then application extends the silent attempt counter and performs autoretries

            this.reassignmentHelper.UpdateRegistryForSilentAttempts(result.Status);
            // Any other status is recorded through UpdateRegistryForSilentAttempts, then the
            // method recurses. Each pass awaits fresh UI input, so the loop continues until one of
            // the exits above is reached.
            return await GetSilentReassignmentResponseAsync(response.Description).ConfigureAwait(false);
        }

        private async Task<string> GetGroupIdFromUIAsync(string errorMessage = "")
        {
            // A new request is built on each call from the same builder instance. It carries the
            // fixed step, RequestCancelled set to "True", and the cached error message.
            EnrollmentRequest request = this.enrollmentRequestBuilder
                                            .WithStep(EnrollmentStep.PerformSilentCheckInCheckoutOperation)
                                            .WithFieldKvp(EnrollmentField.RequestCancelled, bool.TrueString)
                                            .WithCachedErrorMessage(errorMessage)
                                            .Build();
           
            var response = await this.reassignmentUiHandler.GetUserInputsForReassignmentAsync(request)
                                                             .ConfigureAwait(false);

            // The group id is read from the field keyed EnrollmentField.None in the UI response.
            // This value is passed unchanged to the server call.
            var userGroupId = response.GetDataFromResponse(EnrollmentField.None);
            return userGroupId;
        }

        private Task<ValneRiaAuthenticationResult> GetCheckoutResponseFromServerAsync(string groupId)
        {
            // The request type is always SharedDevice_Checkout and the mode is always Manual. The
            // four empty-string arguments are fixed, and only the stored guid, sid and the given
            // group id vary between calls.
            return this.agentAuthenticationBusiness.AuthenticateUserAsync(
                AuthenticationRequestType.SharedDevice_Checkout,
                CheckOutAuthenticationMode.Manual,
                string.Empty,
                string.Empty,
                this.userGuid,
                this.userSid,
                groupId,
                string.Empty,
                string.Empty
                );
        }
    }
}
