using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Reassignment;
using VELVEREN.Win32.Utilities.UserInfo;
using Newtonsoft.Json.Linq;

namespace EvviNo.Hub.Win32Agent.Reassignment.UserReassignment
{
    public interface IReassignmentHelper
    {
        bool IsAttemptFromToastNotification { get; set; }

        Task<bool> IsEnrollmentUserIdentifiedAsync();

        /// <summary>
        /// Sets the IsEnrollmentUserIdentifiedAsync Setting.
        /// This setting should only be set to true when the USER_IDENTIFIED message is receieved from GINA
        /// </summary>
        /// <param name="isEnrollmentUserIdentified">Is the enrollment user identified.</param>
        Task SetIsEnrollmentUserIdentifiedAsync(bool isEnrollmentUserIdentified);

        /// <summary>
        /// Indicated the reassignment is an only silent attempt or not. This is set from the UI while invoking
        /// retry to start the silent attempt. 
        /// </summary>
        bool IsOnlySilentAttempt { get; set; }

        /// <summary>
        /// Gets the staging User Sid from UemEnrolledRegKey path.
        /// </summary>
        /// <returns> Staging User Sid. If returns null then invalid reading of  Staging User Sid from UemEnrolledRegKey.
        /// </returns>
        Task<string> GetStagingUserSidAsync();

        /// <summary>
        /// Add job to ActionQueue for evaluating reassignment execution.
        /// </summary>
        /// <returns>Task.</returns>
        Task AddDeviceReassignmentToActionQueueAsync();

        /// <summary>
        /// Evaluates a reassignment from the settings.
        /// If silent attempt is made, refers the registry to check who requested a reassignment.
        /// </summary>
        /// <returns><see cref="EvaluateReassignmentStatus"/>.</returns>
        /// <exception cref="ArgumentException">Failed on enrollment.</exception>
        Task<EvaluateReassignmentStatus> EvaluateExecutionOfReassignmentAsync();

        Task<JObject> GetEnrollmentUserDetailsAsync();

        Task<bool?> IsObjectGuidPresentAsync();

        /// <summary>
        /// Checks if staging user is part of server or not.
        /// This process checks the UnregisteredStagingUser User and IsStagingUserEnabled regkey in DefaultSettings.
        /// </summary>
        /// <returns>boolean. returns staging user status as true or false</returns>
        Task<bool> IsStagingUserOnTheServerAsync();

        /// <summary>
        /// Parses the response given to us by the device security provider runtime process (DSPWin32). And gathers the SID, OBJECT GUID
        /// and the User Principle Name (UPN) which are used by the agent to reassign the device to the user.
        /// </summary>
        /// <param name="authenticationResultResponse">The response given to us by the device security provider runtime process
        /// (DSPWin32).</param>
        /// <returns>The response represented as flags indicating the available of SID, OBJECT GUID AND UPN.</returns>
        ReassignmentResponseEntity ParseResponse(string authenticationResultResponse);

        /// <summary>
        /// Replaces the HMAC token ID in the registry, is used within the Gina Forwarder to send the HMAC token ID to the SCEP
        /// service.
        /// </summary>
        /// <param name="responseString">The response returned from the device security provider runtime process (DSPWin32).</param>
        Task ReplaceHmacTokenAsync(string responseString);

        void ReplaceSidForDmClient(string userSid);

        /// <summary>
        /// Set SID back to the Staging user. if failed to rollback set the extension mapping to false so that call is made with
        /// Sid from SCEP.
        /// </summary>
        /// <returns>Task.</returns>
        Task RollbackSidToStagingUserSidAsync();

        Task SetObjectGuidIsPresentAsync(bool? isObjectGuidPresent);

        Task<DateTime?> TryGetInitialReassignmentAttemptDateTimeStampAsync();

        /// <summary>
        /// Updates the enrolled user's Upn details into the registry key
        /// Implementation checks for value present in the DictUser.
        /// </summary>
        /// <returns>True (successfully update the enrolled user's Upn) or False (failed to update).</returns>
        [Obsolete("Use AW.Win32.Utilities.UserInfo.IFetchUserInfo.UpdateUserMappingAsync instead")]
        Task<string> UpdateEnrolledUserDetailsAsync(bool forceUpnReplace = false);

        void UpdateReassignmentKey();

        /// <summary>
        /// Updates Reassignment Pending status registry.
        /// </summary>
        void UpdateRegistryForSilentAttempts(SharedDeviceErrorCodes responseStatus);

        /// <summary>
        /// Updates User mapping information - stores it for next checkout with Sid fetched from scep
        /// </summary>
        /// <returns>True (successfully update UserMapping).</returns>
        [Obsolete("Use AW.Win32.Utilities.UserInfo.IFetchUserInfo.UpdateUserMappingAsync instead")]
        Task<string> UpdateUserMappingAsync(string currentUserSid);
        Task CompletePendingUserInfoRequestAsync();
    }
}
