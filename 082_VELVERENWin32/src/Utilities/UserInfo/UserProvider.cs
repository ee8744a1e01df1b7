/*
 * Resolves the user UUID to use and checks whether the logged-in user is the enrollment user. Both
 * methods start from the current user SID. When no valid session exists, GetUserUuidAsync falls
 * back to the last active mapping. When a session has no mapping yet, it asks FetchUserInfo to
 * rebuild the mapping and then reads it again.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Provider;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.UserInfo
{
    public class UserProvider : IUserProvider
    {
        private readonly IUserMapProvider userMapProvider;
        private readonly IHelper helper;
        private readonly IFetchUserInfo fetchUserInfo;

        public UserProvider(IUserMapProvider userMapProvider, IHelper helper,
            IFetchUserInfo fetchUserInfo)
        {
            Enforce.NotNull(userMapProvider, nameof(userMapProvider));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(fetchUserInfo, nameof(fetchUserInfo));
            this.userMapProvider = userMapProvider;
            this.helper = helper;
            this.fetchUserInfo = fetchUserInfo;
        }

        public async Task<string> GetUserUuidAsync()
        {
            var sessionId = await helper.GetCurrentUserSidAsync().ConfigureAwait(false);
            // A blank SID or an invalid session uses the stored active user instead of the current
            // one, and throws if that user has no UUID.
            if (string.IsNullOrWhiteSpace(sessionId) || !await helper.IsValidUserSessionAsync().ConfigureAwait(false))
            {
                // There is no user logged-in, get uuid of last logged-in user.
                var lastActiveUser = await userMapProvider.GetActiveUserModelAsync()
                    .ConfigureAwait(false);
                if (string.IsNullOrEmpty(lastActiveUser?.UserUuid))
                {
                    throw new InvalidOperationException("Could not fetch user uuid for last active user.");
                }

                return lastActiveUser.UserUuid;
            }

            var sql = await userMapProvider.GetUserUuidAsync(sessionId).ConfigureAwait(false);
            if (string.IsNullOrEmpty(sql))
            {
                // No enrollment user info for session, reinitialize
                await fetchUserInfo.UpdateUserMappingAsync().ConfigureAwait(false);
                // The result of the update call is not used; this second read decides, and a UUID
                // that is still empty throws.
                sql = await userMapProvider.GetUserUuidAsync(sessionId).ConfigureAwait(false);
                if (string.IsNullOrEmpty(sql))
                {
                    throw new InvalidOperationException("Could not fetch enrollment user uuid.");
                }
            }

            return sql;
        }

        /// <summary>
        /// Succeeds only when a current SID exists and matches, ignoring case, the SID mapped to
        /// userUuid. Both SIDs are returned either way, so a caller can report them. A blank
        /// current SID fails even when the mapped SID is also blank.
        /// </summary>
        public async Task<Result<(string EnrollmentUserSid, string CurrentLoggedInUserSid)>>
            IsCurrentUserEntitledAsync(Guid userUuid)
        {
            var currentUserSid = await helper.GetCurrentUserSidAsync().ConfigureAwait(false);
            var enrollmentUserSid = await userMapProvider.GetUserSidAsync(userUuid).ConfigureAwait(false);
            var isSuccess = !string.IsNullOrEmpty(currentUserSid) && string.Equals
                (enrollmentUserSid, currentUserSid, StringComparison.OrdinalIgnoreCase);
            var sidTuple = (enrollmentUserSid, currentUserSid);
            return isSuccess
                ? Result.Ok(sidTuple)
                : Result.Fail(sidTuple, new ErrorInformation(ResultErrorCode.InvalidOperation, "Invalid User Session"));
        }
    }
}
