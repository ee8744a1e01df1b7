/*
 * Obtains the logged-in user's SAM account name by sending an IPC request with an empty argument
 * and extracting the name from the text reply. After the cancellation check and the optional group
 * id prompt, the reply is matched against a regular expression. A match gives a success result
 * and, when a prompt was shown, writes the group id into the context. A failed IPC call, a reply
 * with no match and any exception all end with the same generic failure message; an exception is
 * only logged.
 */
using System;
using System.Text.RegularExpressions;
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
    ///     Implementation of fetch user samAccountName.
    /// </summary>
    public class FetchSamAccountName : IFetchUserAttribute
    {
        private readonly IFetchUserAttributeHelper fetchUserAttributeHelper;
        private readonly IGetGroupIdentifier getGroupIdentifier;
        private readonly ILogger<FetchSamAccountName> logger;
        private readonly Regex regex = new Regex("\\\\(.*?)\\r\\n", RegexOptions.Compiled, TimeSpan.FromSeconds(10));

        public FetchSamAccountName(
            ILogger<FetchSamAccountName> logger,
            IGetGroupIdentifier groupIdentifier,
            IFetchUserAttributeHelper fetchUserAttributeHelper)
        {
            this.logger = logger;
            this.getGroupIdentifier = groupIdentifier;
            this.fetchUserAttributeHelper = fetchUserAttributeHelper;
        }

        /// <inheritdoc />
        public async Task<UserAttributeResult> FetchAsync(ReassignmentContext context, CancellationToken token)
        {
            var samAccountNameResult = new UserAttributeResult { EventData = new ReassignmentPublishEventData() };
            string eventMessageToPublish;
            try
            {
                if (token.IsCancellationRequested)
                {
                    this.logger.LogInformation("Returning from fetching the SamAccountName. Cancellation has been requested.");
                    samAccountNameResult.EventData.EventMessageToPublish = "Cancellation has been requested while fetching SamAccountName.";
                    return samAccountNameResult;
                }

                Result<string> groupIdResult = Result.Ok(string.Empty);
                if (context.GroupIdPrompt)
                {
                    groupIdResult = await this.getGroupIdentifier.FetchAsync().ConfigureAwait(false);
                }

                if (groupIdResult.IsFailure)
                {
                    samAccountNameResult.EventData.EventMessageToPublish = "GroupId prompt is enabled. User closed the groupId prompt.";
                    return samAccountNameResult;
                }

                this.logger.LogDebug("Fetching SamAccountName of logged in user");

                // An empty argument is sent here, while the UPN fetcher sends "/upn" through the
                // same helper.
                var samAccountNameIpcResponse = await this.fetchUserAttributeHelper.GetUserAttributeIpcResponseAsync(string.Empty).ConfigureAwait(false);
                if (!samAccountNameIpcResponse.IsFailed)
                {
                    // Convert.ToString turns a null response into an empty string, which does not
                    // match, so a null reply takes the failure path instead of throwing.
                    var response = Convert.ToString(samAccountNameIpcResponse.Response);
                    var match = this.regex.Match(response);
                    // The earlier return already leaves groupIdResult successful here, and a
                    // pattern with one capturing group always has two groups, so the outcome
                    // depends on match.Success.
                    if (match.Success && match.Groups.Count > 1 && groupIdResult.IsSuccess)
                    {
                        var samAccountName = match.Groups[1].Value;
                        samAccountNameResult.UserAttributeData = new UserAttributeData
                        {
                            Attribute = UserAttribute.SamAccountName,
                            SamAccountName = samAccountName
                        };
                        samAccountNameResult.IsSuccess = true;
                        // For source as deviceService, the reassignment request is raised with no prompts except O365 (where upn will be used)
                        context.GroupId = context.GroupIdPrompt ? groupIdResult.Value : context.GroupId;
                        this.logger.LogDebug("Successfully retrieved User SamAccountName");
                        return samAccountNameResult;
                    }
                }

                // Reached when the IPC call failed or the reply had no match; both fall through to
                // the failure message set after the catch.
                this.logger.LogError("Failed to start process to get User SamAccountName");
            }
            catch (Exception e)
            {
                // Only the exception message is logged; the method still returns normally with the
                // generic failure text.
                this.logger.LogError("An error occurred: {message}", e.Message);
            }

            eventMessageToPublish = "Failed to fetch user SamAccountName.";
            samAccountNameResult.EventData.EventMessageToPublish = eventMessageToPublish;
            return samAccountNameResult;
        }
    }
}
