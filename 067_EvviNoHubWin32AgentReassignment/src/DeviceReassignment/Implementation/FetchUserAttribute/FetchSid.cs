/*
 * Supplies the user SID already held in the reassignment context as the user attribute, without
 * any lookup of its own. It returns early on cancellation and, when the context asks for it,
 * awaits the group id prompt and fails if that prompt fails. On success it copies the prompted
 * group id into the context.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.FetchUserAttribute
{
    /// <inheritdoc />
    public class FetchSid : IFetchUserAttribute
    {
        private readonly IGetGroupIdentifier getGroupIdentifier;
        private readonly ILogger<FetchSid> logger;

        public FetchSid(IGetGroupIdentifier getGroupIdentifier, ILogger<FetchSid> logger)
        {
            this.getGroupIdentifier = getGroupIdentifier;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<UserAttributeResult> FetchAsync(ReassignmentContext context, CancellationToken token)
        {
            var userSidResult = new UserAttributeResult { EventData = new ReassignmentPublishEventData() };

            if (token.IsCancellationRequested)
            {
                this.logger.LogInformation("Returning from fetching the SID. Cancellation has been requested.");
                userSidResult.EventData.EventMessageToPublish = "Cancellation has been requested while fetching the SID.";
                return userSidResult;
            }

            Result<string> groupIdResult = Result.Ok(string.Empty);
            if (context.GroupIdPrompt)
            {
                groupIdResult = await this.getGroupIdentifier.FetchAsync().ConfigureAwait(false);
            }

            if (groupIdResult.IsFailure)
            {
                this.logger.LogError("Failed to fetch SID");
                userSidResult.EventData.EventMessageToPublish = "GroupId prompt is enabled. User closed the groupId prompt.";
                return userSidResult;
            }

            // The SID is copied from context.UserSid as it stands; no emptiness check is made, so
            // an empty or null SID still gives a success result.
            userSidResult.UserAttributeData = new UserAttributeData { Attribute = UserAttribute.Sid, Sid = context.UserSid };
            userSidResult.IsSuccess = true;
            // For source as deviceService, the reassignment request is raised with no prompts except O365 (where upn will be used)
            context.GroupId = context.GroupIdPrompt ? groupIdResult.Value : context.GroupId;
            return userSidResult;
        }
    }
}
