/*
 * Gets the user UUID and checks entitlement for a user UUID, returning the enrollment and
 * logged-in user SIDs wrapped in a Result.
 */
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.FuncResult;

namespace VELVEREN.Win32.Utilities.UserInfo
{
    public interface IUserProvider
    {
        Task<string> GetUserUuidAsync();

        Task<Result<(string EnrollmentUserSid, string CurrentLoggedInUserSid)>> IsCurrentUserEntitledAsync(Guid userUuid);
    }
}
