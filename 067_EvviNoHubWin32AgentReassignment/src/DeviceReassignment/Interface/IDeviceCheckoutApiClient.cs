/*
 * Declares the two checkout API calls: AuthorizeAsync yields the UserSwitchAuthorizationResponse
 * that CheckoutAsync needs, so authorization comes first; both return a Result and accept
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface
{
    public interface IDeviceCheckoutApiClient
    {
        Task<Result<UserSwitchAuthorizationResponse>> AuthorizeAsync(ReassignmentContext context, UserAttributeData userAttributeData, CancellationToken token);

        Task<Result<DeviceCheckoutResponse>> CheckoutAsync(ReassignmentContext context,
            UserSwitchAuthorizationResponse authorizationResponse,
            CancellationToken token);
    }
}
