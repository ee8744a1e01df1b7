/*
 * Collects access-token style credentials for device reassignment by showing one or two user
 * prompts through the reassignment UI handler. FetchAsync reads the server URL setting and builds
 * the reassignment-overlay request first. When the context asks for a group id, it then runs
 * GetGroupIdAsync, which shows the group-id overlay. Only after that does it show the reassignment
 * overlay. The two answers are written back into the shared ReassignmentContext and into a
 * UserAttributeResult that the caller inspects.
 */
using Core.Business;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Reassignment.Builder;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;
using EvviNo.Hub.Win32Agent.Reassignment.UserInterfaceCommunication;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.FetchUserAttribute
{
    public class FetchAccessAuthInfo : UserInteractiveAttribute, IFetchUserAttribute
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IEnrollmentRequestBuilder enrollmentRequestBuilder;
        private readonly IHandleReassignmentUi reassignmentUiHandler;
        private readonly ILogger<FetchAccessAuthInfo> logger;

        public FetchAccessAuthInfo(IAgentSettingBusiness agentSettingBusiness,
            IEnrollmentRequestBuilder enrollmentRequestBuilder,
            IHandleReassignmentUi reassignmentUiHandler, 
            ILogger<FetchAccessAuthInfo> logger)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.enrollmentRequestBuilder = enrollmentRequestBuilder;
            this.reassignmentUiHandler = reassignmentUiHandler;
            this.logger = logger;
        }

        public async Task<UserAttributeResult> FetchAsync(ReassignmentContext context, CancellationToken token)
        {
            // EventData is created up front so every early return can set a message on it without
            // a null check.
            var attributeResult = new UserAttributeResult
            {
                EventData = new ReassignmentPublishEventData()
            };

            // Cancellation is checked only here at entry; the later awaits are not given the
            // token, so a cancel after this point does not stop the prompts.
            if (token.IsCancellationRequested)
            {
                logger.LogInformation("Returning from fetching access auth info. Cancellation has been requested.");
                attributeResult.EventData.EventMessageToPublish = "Cancellation has been requested while fetching access auth info.";
                return attributeResult;
            }

            // The flag is set before any prompt is shown, so it stays true even when the user
            // later closes a prompt and the method fails.
            context.IsReassignmentUserInteractive = true;

            logger.LogDebug("Getting user inputs for access auth info");

            // A missing setting gives null through the null-conditional, and that null is passed
            // into the request as the server URL field.
            var environmentUrl = (await agentSettingBusiness.GetSettingsAsync("vIDMServerUrl").ConfigureAwait(false))?.Value;

            // This request is built before the group-id prompt runs, so it captures ErrorMessage
            // as it stood at that moment.
            var requestVidm = enrollmentRequestBuilder
                              .WithStep(EnrollmentStep.ReassignmentOverlay)
                              .WithFieldKvp(EnrollmentField.VidmServerUrl, environmentUrl)
                              .WithFieldKvp(EnrollmentField.DeviceUdid, context.DeviceUdid)
                              .WithCachedErrorMessage(ErrorMessage, () => !string.IsNullOrEmpty(ErrorMessage))
                              .Build();

            // call groupId ui if group id prompt is required
            var groupIdResult = Result.Ok(string.Empty);
            // Starting from Ok(string.Empty) means the failure check below passes when no group-id
            // prompt is needed, and the context keeps its existing GroupId.
            if (context.GroupIdPrompt)
            {
                groupIdResult = await GetGroupIdAsync().ConfigureAwait(false);
            }

            // A failed group-id prompt stops the flow before the main overlay is shown, and
            // IsSuccess is left unset.
            if (groupIdResult.IsFailure)
            {
                attributeResult.EventData.EventMessageToPublish = "GroupId prompt is enabled. User closed the groupId prompt.";
                return attributeResult;
            }

            var uiResponse = await reassignmentUiHandler.GetUserInputsForReassignmentAsync(requestVidm).ConfigureAwait(false);

            // A null response is treated as the user giving no input, and EventData is replaced
            // with a fresh object that carries the failure message.
            if (uiResponse is null)
            {
                logger.LogError("Failed to get user inputs.");
                attributeResult.EventData = new ReassignmentPublishEventData
                {
                    EventMessageToPublish = "Failed to get AccessToken and  ExternalId."
                };
                return attributeResult;
            }

            // The response is read by enrollment field keys: the access token comes from the
            // EnrollmentCode entry and the external id from the
            // DeviceDeactivationProtectionPassword entry.
            var data = new UserAttributeData
            {
                Attribute = UserAttribute.AccessAuth,
                AccessToken = uiResponse.GetDataFromResponse(EnrollmentField.EnrollmentCode),
                ExternalId = uiResponse.GetDataFromResponse(EnrollmentField.DeviceDeactivationProtectionPassword)
            };

            attributeResult.UserAttributeData = data;
            attributeResult.IsSuccess = true;

            // if groupid screen is skipped, device will be assigned to the default groupid.
            context.GroupId = context.GroupIdPrompt ? groupIdResult.Value : context.GroupId;

            logger.LogDebug("Successfully retrieved user inputs for access auth info");
            return attributeResult;
        }

        /// <summary>
        /// Shows the group-id overlay with the AsBool field set to "True". It returns Fail when the
        /// UI gives no response and otherwise returns Ok with the entered group identifier.
        /// </summary>
        private async Task<Result<string>> GetGroupIdAsync()
        {
            var requestGroupId = enrollmentRequestBuilder
                                .WithStep(EnrollmentStep.GroupIdOverlay)
                                .WithFieldKvp(EnrollmentField.AsBool, bool.TrueString)
                                .WithCachedErrorMessage(ErrorMessage, () => !string.IsNullOrEmpty(ErrorMessage))
                                .Build();

            var groupIdResponse = await reassignmentUiHandler
                                   .GetUserInputsForReassignmentAsync(requestGroupId)
                                   .ConfigureAwait(false);

            // A null response means the prompt was closed; the empty failure value is never read,
            // because the caller only checks IsFailure.
            if (groupIdResponse is null)
            {
                logger.LogError("Failed to fetch Group Identifier.");
                return Result.Fail<string>(string.Empty);
            }

            return Result.Ok(groupIdResponse.GetDataFromResponse(EnrollmentField.GroupIdentifier));
        }
    }
}
