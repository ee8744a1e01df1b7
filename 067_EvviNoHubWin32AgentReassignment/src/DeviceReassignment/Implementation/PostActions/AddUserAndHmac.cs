/*
 * Runs after a device checkout to record who the device now belongs to. RunAsync first settles the
 * user identity. When the device was already reassigned, it overwrites the checkout response's
 * user UUID and email with locally fetched user info; otherwise it stores the response's HMAC
 * token. It then writes a logged-in user mapping for the context's SID and two agent settings, in
 * that order, stopping at the first write that reports failure. Any exception is logged and turned
 * into false, so callers only ever see true or false.
 */
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.PostActions
{
    using VELVEREN.Win32.Unified.Hmac;
    using VELVEREN.Win32.Utilities.UserInfo;
    #region Class: AddUserAndHmac

    internal class AddUserAndHmac : IPostReassignmentAction
    {
        private readonly IFetchAndSaveHmac hmacHelper;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly IFetchUserInfo fetchUserInfo;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly ILogger<AddUserAndHmac> logger;
        public AddUserAndHmac(
            IFetchAndSaveHmac hmacHelper,
            IUserMapBusiness userMapBusiness,
            IFetchUserInfo fetchUserInfo,
            IAgentSettingBusiness agentSettingBusiness,
            ILogger<AddUserAndHmac> logger)
        {
            Enforce.NotNull(hmacHelper, nameof(hmacHelper));
            Enforce.NotNull(userMapBusiness, nameof(userMapBusiness));
            Enforce.NotNull(fetchUserInfo, nameof(fetchUserInfo));
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(logger, nameof(logger));
            this.hmacHelper = hmacHelper;
            this.userMapBusiness = userMapBusiness;
            this.fetchUserInfo = fetchUserInfo;
            this.agentSettingBusiness = agentSettingBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// Returns true only when every step below completes; a missing user, a rejected write,
        /// cancellation or any other exception gives false. Nothing here undoes earlier writes when
        /// a later step fails, so a false result can leave the HMAC or the user mapping already
        /// saved.
        /// </summary>
        public async Task<bool> RunAsync(ReassignmentContext context, DeviceCheckoutResponse checkoutResponse, bool alreadyReassigned, CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();

                if (alreadyReassigned)
                {
                    // On this path no HMAC is saved, and the identity comes from the local user
                    // lookup instead of the server response.
                    var userInfo = await fetchUserInfo.FetchAsync(token)
                        .ConfigureAwait(false);
                    if (userInfo != null)
                    {
                        // Guid.Parse throws on text that is not a GUID; the catch below turns that
                        // into a false result.
                        checkoutResponse.UserUuid = Guid.Parse(userInfo.UserUuid);
                        checkoutResponse.EmailAddress = userInfo.UserEmailAddress;
                    }
                    else
                    {
                        logger.LogError("Failed to get user information");
                        return false;
                    }
                }
                else
                {
                    await hmacHelper.SaveHmacAsync(checkoutResponse.AwHmacToken.ToString())
                            .ConfigureAwait(false);
                }

                // The UUID written here is the one set above on the reassigned path, or the one
                // from the checkout response otherwise.
                if (!await userMapBusiness.SaveUserMappingAsync(new UserMapModel
                {
                    Status = UserState.LoggedIn,
                    UserUuid = checkoutResponse.UserUuid.ToString(),
                    UserSid = context.UserSid,
                }).ConfigureAwait(false))
                {
                    logger.LogError("unable to save user details, user uuid : {uuid}", checkoutResponse.UserUuid.ToString());
                    return false;
                }

                if (!await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
                {
                    Key = "isEnrollmentUserIdentified",
                    Value = bool.TrueString,
                }).ConfigureAwait(false))
                {
                    logger.LogError("unable to save enrollment user identified");
                    return false;
                }

                // StagingUserChecks reads this key: once it is False, a signed-in staging user on
                // a single-user device no longer passes that check.
                if (!await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
                {
                    Key = "AllowCheckoutToLoggedInUser",
                    Value = bool.FalseString,
                }).ConfigureAwait(false))
                {
                    logger.LogError("Failed to disable checkout to logged in user");
                    return false;
                }

                return true;

            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to save user details or hmac token");
            }
            return false;
        }
    }
    #endregion
}
