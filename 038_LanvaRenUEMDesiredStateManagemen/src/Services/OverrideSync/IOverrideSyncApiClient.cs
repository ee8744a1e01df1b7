using LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync;

namespace LanvaRen.UEM.DesiredStateManagement.Services.OverrideSync
{
    /// <summary>
    /// Client for calling the OverrideSync API.
    /// </summary>
    public interface IOverrideSyncApiClient
    {
        /// <summary>
        /// Post an override sync for a device/user pair.
        /// </summary>
        /// <param name="userUuid">User UUID.</param>
        /// <param name="deviceUuid">Device UUID.</param>
        /// <param name="request">Request body.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        Task<(int statusCode, OverrideSyncResponse? response, int? retryAfterSeconds)> PostOverrideSyncAsync(Guid userUuid, Guid deviceUuid, OverrideSyncRequest request, CancellationToken cancellationToken);
    }
}
