/*
 * Obtains the logged-in user's UPN by sending "/upn" through the attribute IPC helper and trimming
 * the text reply. Cancellation is checked outside the try block; the optional group id prompt and
 * the IPC call run inside it. Any reply not marked failed counts as success: the trimmed text
 * becomes the UPN and any prompted group id is written to the context. A failed reply or an
 * exception produces "Failed to fetch UPN.".
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.FetchUserAttribute
{
    /// <summary>
    ///     Implementation of fetch user upn.
    /// </summary>
    public class FetchUpn : IFetchUserAttribute
    {
        private readonly IFetchUserAttributeHelper fetchUserAttributeHelper;
        private readonly ILogger<FetchUpn> logger;
        private readonly IGetGroupIdentifier getGroupIdentifier;

        public FetchUpn(ILogger<FetchUpn> logger, IFetchUserAttributeHelper fetchUserAttributeHelper, IGetGroupIdentifier getGroupIdentifier)
        {
            this.logger = logger;
            this.fetchUserAttributeHelper = fetchUserAttributeHelper;
            this.getGroupIdentifier = getGroupIdentifier;
        }

        /// <inheritdoc />
        public async Task<UserAttributeResult> FetchAsync(ReassignmentContext context, CancellationToken token)
        {
            var upnResult = new UserAttributeResult { EventData = new ReassignmentPublishEventData() };
            string eventMessageToPublish;

            // This check sits outside the try, so cancellation returns its own message rather than
            // the generic failure text.
            if (token.IsCancellationRequested)
            {
                this.logger.LogInformation("Returning from fetching the Upn. Cancellation has been requested.");
                upnResult.EventData.EventMessageToPublish = "Cancellation has been requested while fetching the Upn.";
                return upnResult;
            }

            try
            {
                Result<string> groupIdResult = Result.Ok(string.Empty);
                if (context.GroupIdPrompt)
                {
                    groupIdResult = await this.getGroupIdentifier.FetchAsync().ConfigureAwait(false);
                }

                if (groupIdResult.IsFailure)
                {
                    upnResult.EventData.EventMessageToPublish = "GroupId prompt is enabled. User closed the groupId prompt.";
                    return upnResult;
                }

                this.logger.LogDebug("Fetching Upn of logged in user");

                // "/upn" is the single argument placed in the IPC request; the SAM account fetcher
                // sends an empty string instead.
                var userUpnResultIpcResponse = await this.fetchUserAttributeHelper.GetUserAttributeIpcResponseAsync("/upn").ConfigureAwait(false);
                if (!userUpnResultIpcResponse.IsFailed)
                {
                    // No pattern is applied here, unlike the SAM account fetcher: an empty reply
                    // still yields IsSuccess with an empty UPN. Trim strips surrounding
                    // whitespace, such as a trailing CRLF.
                    var response = Convert.ToString(userUpnResultIpcResponse.Response);
                    upnResult.UserAttributeData = new UserAttributeData
                    {
                        Attribute = UserAttribute.Upn,
                        Upn = response.Trim()
                    };
                    upnResult.IsSuccess = true;
                    // For source as deviceService, the reassignment request is raised with no prompts except O365 (where upn will be used)
                    context.GroupId = context.GroupIdPrompt ? groupIdResult.Value : context.GroupId;
                    this.logger.LogDebug("Successfully retrieved User Upn");
                    return upnResult;
                }

                // Reached only when the IPC response reports failure; the method then falls
                // through to the shared failure message.
                this.logger.LogError("Failed to start process to get User UPN");
            }
            catch (Exception e)
            {
                // An exception from the prompt or the IPC call is logged by message only, and the
                // method returns the generic failure result.
                this.logger.LogError("An error occurred: {message}", e.Message);
            }

            eventMessageToPublish = "Failed to fetch UPN.";
            upnResult.EventData.EventMessageToPublish = eventMessageToPublish;
            return upnResult;
        }
    }
}
