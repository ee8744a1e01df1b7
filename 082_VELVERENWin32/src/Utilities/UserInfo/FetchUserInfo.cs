/*
 * Keeps the local mapping between the logged-in user's SID and the server-side user UUID up to
 * date. UpdateUserMappingAsync obtains a SID and returns early if a stored active mapping already
 * matches it. Otherwise it fetches user data from the server's user endpoint by device UDID, saves
 * the new mapping and staging settings, and records in agent settings whether the request is still
 * pending. CompletePendingUserInfoRequestAsync reads that pending flag and reruns the update, so a
 * failed or incomplete attempt is retried later. FetchAsync can also be called on its own and
 * returns null on any failure.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MDMRegistration;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.UserInfo
{
    /// <summary>
    /// This contains methods related to getting user information.
    /// </summary>
    public class FetchUserInfo : IFetchUserInfo
    {
        private readonly IUemSecureRestClient restClient;
        private readonly IHelper helper;
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly ILogger<FetchUserInfo> logger;

        public FetchUserInfo(IUemSecureRestClient restClient, IHelper helper, IUnifiedHandler unifiedHandler,
            IUserMapBusiness userMapBusiness, IAgentSettingBusiness agentSettingBusiness,
            IDmEnrollmentHandler dmEnrollmentHandler, ILogger<FetchUserInfo> logger)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(unifiedHandler, nameof(unifiedHandler));
            Enforce.NotNull(userMapBusiness, nameof(userMapBusiness));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(dmEnrollmentHandler, nameof(dmEnrollmentHandler));
            Enforce.NotNull(logger, nameof(logger));

            this.restClient = restClient;
            this.helper = helper;
            this.unifiedHandler = unifiedHandler;
            this.userMapBusiness = userMapBusiness;
            this.agentSettingBusiness = agentSettingBusiness;
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.logger = logger;
        }

        /// <summary>
        /// Fetches user info from UEM server considering all possible modes.
        /// Should not be used in APIs as it can cause some additional overhead in fetching required information. 
        /// </summary>
        public async Task<UserData> FetchAsync(CancellationToken token = default(CancellationToken))
        {
            try
            {
                // The cancellation check sits inside the try, so a cancelled token is logged and
                // turns into a null result instead of an exception.
                token.ThrowIfCancellationRequested();

                // Intentionally called outside property to make it dynamic in case TSE is sending it.
                var uemHostName = helper.GetServerName();
                var deviceUdid = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);

                // An empty host name or UDID makes the inner FetchAsync log and return null
                // without sending a request.
                return await FetchAsync(uemHostName, deviceUdid, token).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to get user information");
            }
            return null;
        }

        /// <inheritdoc />
        public async Task CompletePendingUserInfoRequestAsync(CancellationToken token = default(CancellationToken))
        {
            try
            {
                token.ThrowIfCancellationRequested();
                // Only a stored true value triggers a retry; a missing or false setting does
                // nothing. The retry runs with user-session validation on.
                if (await agentSettingBusiness.TryGetBoolSettingAsync("isUserInfoRequestPending").ConfigureAwait(false)
                    is true)
                {
                    logger.LogDebug("Attempting to complete pending user info request.");
                    if (await UpdateUserMappingAsync(true, token).ConfigureAwait(false))
                    {
                        logger.LogDebug("completed pending user info request.");
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to complete pending user info request.");
            }
        }

        /// <inheritdoc />
        public async Task<bool> UpdateEnrollmentUserAsync(CancellationToken token = default(CancellationToken))
        {
            // Skips the user-session validity check, so the mapping can be built from a SID whose
            // session is not valid.
            return await UpdateUserMappingAsync(false, token).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<bool> UpdateUserMappingAsync(CancellationToken token = default(CancellationToken))
        {
            return await UpdateUserMappingAsync(true, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true only when a mapping exists for a real SID, either an already valid one or
        /// one that was just fetched and saved. The pending flag is set to true on fetch failure or
        /// exception, and to isCurrentUserPending on the success paths.
        /// </summary>
        private async Task<bool> UpdateUserMappingAsync(bool validateUserSession, CancellationToken token = default(CancellationToken))
        {
            try
            {
                token.ThrowIfCancellationRequested();
                var currentUserSid = await GetValidUserSidAsync(validateUserSession).ConfigureAwait(false) ?? string.Empty;
                var agentBehaviour = await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);

                var isCurrentUserPending = false;
                // A missing SID is tolerated only for ZwtMdm agents, which continue with an empty
                // SID and mark the request pending. Other agents return false without changing the
                // pending flag.
                if (string.IsNullOrWhiteSpace(currentUserSid))
                {
                    if (agentBehaviour == AgentBehaviourType.ZwtMdm)
                    {
                        currentUserSid = string.Empty;
                        isCurrentUserPending = true;
                    }
                    else
                    {
                        return false;
                    }
                }

                // With an empty SID this check is always false, because the stored SID must be
                // non-blank and equal to the current one. A ZwtMdm agent with no user therefore
                // always fetches from the server.
                if (await ValidateUserMappingAsync(currentUserSid).ConfigureAwait(false))
                {
                    // Reached only with a non-empty SID, where isCurrentUserPending is false, so
                    // this clears the pending flag.
                    await SetUserInfoPendingAsync(isCurrentUserPending).ConfigureAwait(false);
                    return true;
                }

                var userDataFromUem = await FetchAndSaveAsync(currentUserSid, token).ConfigureAwait(false);
                if (userDataFromUem is null)
                {
                    await SetUserInfoPendingAsync(true).ConfigureAwait(false);
                    return false;
                }

                // For ZdmMdm agents, the device-management UPN is replaced with the email address
                // returned by the server, after the mapping has been saved.
                if (agentBehaviour == AgentBehaviourType.ZdmMdm)
                {
                    await dmEnrollmentHandler.ReplaceDmUpnAsync(userDataFromUem.UserEmailAddress).ConfigureAwait(false);
                }

                // Staging settings are written after the mapping, and their save results are not
                // checked.
                await SaveStagingRelatedDataAsync(currentUserSid, userDataFromUem).ConfigureAwait(false);
                logger.LogInformation("Updated user mapping");
                await SetUserInfoPendingAsync(isCurrentUserPending).ConfigureAwait(false);
                // A ZwtMdm agent with no SID saves a mapping with an empty SID but still returns
                // false and leaves the pending flag true, so CompletePendingUserInfoRequestAsync
                // retries later.
                return !isCurrentUserPending;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to update user mapping");
                await SetUserInfoPendingAsync(true)
                    .ConfigureAwait(false); // Can cause a situation where user info is not fetched for long time.
            }

            return false;
        }

        /// <summary>
        /// Returns the current SID, or an empty string when none is available. For ZdmMdm agents
        /// with validateUserSession set, it also returns an empty string when the user session is
        /// not valid; other agent types skip the session check.
        /// </summary>
        private async Task<string> GetValidUserSidAsync(bool validateUserSession)
        {
            var currentUserSid = await helper.GetCurrentUserSidAsync().ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(currentUserSid))
            {
                logger.LogError("Failed to Update user mapping, unable to get current user sid.");
                return string.Empty;
            }

            var isZdMEnrollment = await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false)
                                  == AgentBehaviourType.ZdmMdm;

            if (validateUserSession && isZdMEnrollment &&
                !await helper.IsValidUserSessionAsync().ConfigureAwait(false))
            {
                logger.LogError("Failed to Update user mapping, current logged in User session is not valid.");
                return string.Empty;
            }

            return currentUserSid;
        }

        /// <summary>
        /// A stored mapping counts as valid only when it is Active, its SID matches the current SID
        /// ignoring case, and its UUID parses as a GUID.
        /// </summary>
        private async Task<bool> ValidateUserMappingAsync(string currentUserSid)
        {
            var activeUserMapModel = await userMapBusiness.GetActiveUserModelAsync().ConfigureAwait(false);
            if (activeUserMapModel is not null)
            {
                if (activeUserMapModel.Status == UserState.Active &&
                    !string.IsNullOrWhiteSpace(activeUserMapModel.UserSid) &&
                    activeUserMapModel.UserSid.Equals(currentUserSid, StringComparison.InvariantCultureIgnoreCase) &&
                    !string.IsNullOrWhiteSpace(activeUserMapModel.UserUuid) &&
                    Guid.TryParse(activeUserMapModel.UserUuid, out _))
                {
                    logger.LogInformation("Found valid active user model: {@activeUser}", activeUserMapModel);
                    return true;
                }

                logger.LogWarning("Found invalid active user model: {@activeUser}", activeUserMapModel);
            }
            else
            {
                logger.LogWarning("No Active user model found");
            }

            return false;
        }

        /// <summary>
        /// The host and UDID are placed into the path of the user endpoint, and the request uses
        /// partial authentication. A null response or a non-success status logs the status and body
        /// and yields null; a successful body is deserialized as UserData.
        /// </summary>
        private async Task<UserData> FetchAsync(string uemHostName, string deviceUdid, CancellationToken token)
        {
            if (string.IsNullOrWhiteSpace(uemHostName))
            {
                logger.LogError("invalid uem host name.");
                return null;
            }

            if (string.IsNullOrWhiteSpace(deviceUdid))
            {
                logger.LogError("invalid device udid.");
                return null;
            }

            var requestUrl =
                $"https://{uemHostName}/deviceservices/awmdmsdk/v2/platform/12/uid/{deviceUdid}/user";

            var response =
                await restClient.GetAsync(requestUrl, authenticationLevel: AuthenticationLevel.Partial)
                    .ConfigureAwait(false);

            if (response is not null && response.IsSuccessStatusCode)
            {
                return await response.ReadAsJsonAsync<UserData>().ConfigureAwait(false);
            }

            // The content is read only for logging; a null response leaves both status and content
            // null in the log.
            var content = response?.Content is not null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : null;
            logger.LogError("Error from user information endpoint, status {status}, content {content}",
                response?.StatusCode, content);

            return null;
        }

        /// <summary>
        /// Calls the public FetchAsync, which looks up the host and UDID again. A UUID that is
        /// blank, not a GUID, or Guid.Empty is rejected before anything is saved.
        /// </summary>
        private async Task<UserData> FetchAndSaveAsync(string currentUserSid, CancellationToken token)
        {
            var userDataFromUem = await FetchAsync(token).ConfigureAwait(false);
            if (userDataFromUem is null)
            {
                logger.LogError("Failed to Update user mapping, unable to fetch user data from UEM.");
                return null;
            }

            logger.LogInformation("Obtained user data from UEM: {@userData}", userDataFromUem);
            if (string.IsNullOrWhiteSpace(userDataFromUem.UserUuid) ||
                !Guid.TryParse(userDataFromUem.UserUuid, out var userIdInGuid) || userIdInGuid == Guid.Empty)
            {
                logger.LogError("Failed to Update user mapping, invalid user uuid obtained from UEM: {uuid}",
                    userDataFromUem.UserUuid);
                return null;
            }

            // The mapping is saved with Active status. A false result from the save makes the
            // whole update fail and sets the pending flag.
            if (!await userMapBusiness.SaveUserMappingAsync(new UserMapModel()
            {
                UserSid = currentUserSid,
                UserUuid = userDataFromUem.UserUuid,
                Status = UserState.Active // Setting any existing user status to active.
            }).ConfigureAwait(false))
            {
                logger.LogError("Failed to Update user mapping, unable to save data to DB.");
                return null;
            }

            return userDataFromUem;
        }

        private async Task SaveStagingRelatedDataAsync(string currentUserSid, UserData userDataFromUem)
        {
            // StagingMode holds the enum's numeric value as text. isStagingEnabled holds "True"
            // for any mode other than None and "False" for None.
            await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "StagingMode",
                Value = ((int)userDataFromUem.DeviceStagingType).ToString()
            }).ConfigureAwait(false);

            await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
            {
                Key = "isStagingEnabled",
                Value = userDataFromUem.DeviceStagingType is not EnrollmentStagingMode.None
                    ? true.ToString()
                    : false.ToString()
            }).ConfigureAwait(false);

            // stagingUserSid is written only in StagingUser mode; other modes leave any earlier
            // value in place.
            if (userDataFromUem.DeviceStagingType == EnrollmentStagingMode.StagingUser)
            {
                await agentSettingBusiness.SaveAgentSettingAsync(new List<AgentSettingModel>
                {
                    new AgentSettingModel
                    {
                        Key = "stagingUserSid",
                        Value = currentUserSid
                    }
                }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Stores "True" or "False" under isUserInfoRequestPending. Save failures and exceptions
        /// are only logged, so callers never see them and carry on with their own result.
        /// </summary>
        private async Task SetUserInfoPendingAsync(bool userInfoPending)
        {
            try
            {
                if (await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
                {
                    Key = "isUserInfoRequestPending",
                    Value = userInfoPending.ToString()
                }).ConfigureAwait(false))
                {
                    logger.LogInformation("Saved user info pending flag to DB, {pending}", userInfoPending);
                }
                else
                {
                    logger.LogError("Failed to set user info pending, unable to save data to DB, {pending}",
                        userInfoPending);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to set user info {pending}", userInfoPending);
            }
        }
    }
}
