/*
 * Fetches user data, completes pending user info requests, and updates the user mapping and
 * enrollment user, returning success flags for the updates; each call takes an optional
 * cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.UserInfo
{
    public interface IFetchUserInfo
    {
        Task<UserData> FetchAsync(CancellationToken token = default(CancellationToken));

        Task CompletePendingUserInfoRequestAsync(CancellationToken token = default(CancellationToken));

        Task<bool> UpdateUserMappingAsync(CancellationToken token = default(CancellationToken));

        Task<bool> UpdateEnrollmentUserAsync(CancellationToken token = default(CancellationToken));
    }
}
