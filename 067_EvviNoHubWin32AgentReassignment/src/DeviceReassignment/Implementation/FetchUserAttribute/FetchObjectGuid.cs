/*
 * Supplies the logged-in user's object GUID as the user attribute for reassignment. It returns
 * early on cancellation, and when the context asks for a group id prompt it awaits the group
 * identifier and stops if that fails. The GUID comes from the helper: an empty value or the
 * literal "AdNotAvailableExcpetion" becomes a failure message. Any other value marks success and,
 * when a prompt was shown, copies the entered group id into the shared context.
 */
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.FetchUserAttribute
{
    /// <summary>
    ///     Implementation of fetch user object guid.
    /// </summary>
    public class FetchObjectGuid : IFetchUserAttribute
    {
        private readonly IHelper helper;
        private readonly ILogger<FetchObjectGuid> logger;
        private readonly IGetGroupIdentifier groupIdentifier;

        public FetchObjectGuid(
            IHelper helper,
            IGetGroupIdentifier groupIdentifier,
            ILogger<FetchObjectGuid> logger)
        {
            this.helper = helper;
            this.groupIdentifier = groupIdentifier;
            this.logger = logger;
        }

        /// <inheritdoc />
        public async Task<UserAttributeResult> FetchAsync(ReassignmentContext context, CancellationToken token)
        {
            // EventData is created up front so each early return can set its message without a
            // null check; IsSuccess is set only in the success branch.
            var objectGuidResult = new UserAttributeResult { EventData = new ReassignmentPublishEventData() };
            if (token.IsCancellationRequested)
            {
                this.logger.LogInformation("Returning from fetching objectGuid. Cancellation has been requested.");
                objectGuidResult.EventData.EventMessageToPublish = "Cancellation has been requested while fetching ObjectGuid.";
                return objectGuidResult;
            }

            // Starting from an Ok result with an empty value lets the failure check below pass
            // when no prompt is configured.
            Result<string> groupIdentifierResult = Result.Ok(string.Empty);
            if (context.GroupIdPrompt)
            {
                groupIdentifierResult = await this.groupIdentifier.FetchAsync().ConfigureAwait(false);
            }

            if (groupIdentifierResult.IsFailure)
            {
                objectGuidResult.EventData.EventMessageToPublish = "GroupId prompt is enabled. User closed the groupId prompt.";
                return objectGuidResult;
            }

            var objectGuidData = new UserAttributeData();
            this.logger.LogDebug("Fetching ObjectGuid of logged in user");
            objectGuidData.ObjectGuid = await this.helper.GetLoggedInUserGuidAsync().ConfigureAwait(false);

            string? message;
            if (string.IsNullOrWhiteSpace(objectGuidData.ObjectGuid))
            {
                this.logger.LogDebug("User session is not present.");
                message = "User session is not present.";
            }
            else if (objectGuidData.ObjectGuid.Equals("AdNotAvailableExcpetion"))
            {
                this.logger.LogDebug("Active directory not reachable or device is not domain joined.");
                message = "Active directory not reachable or device is not domain joined";
            }
            else
            {
                this.logger.LogDebug("Successfully retrieved ObjectGuid");
                objectGuidData.Attribute = UserAttribute.ObjectGuid;
                objectGuidResult.UserAttributeData = objectGuidData;
                objectGuidResult.IsSuccess = true;
                // For source as deviceService, the reassignment request is raised with no prompts except O365 (where upn will be used)
                context.GroupId = context.GroupIdPrompt ? groupIdentifierResult.Value : context.GroupId;
                return objectGuidResult;
            }

            this.logger.LogError("Failed to get User ObjectGuid.");
            // The failure path replaces the event data created at the start with a new object that
            // carries only the failure message.
            objectGuidResult.EventData = new ReassignmentPublishEventData
            {
                EventMessageToPublish = message
            };
            return objectGuidResult;
        }
    }
}
