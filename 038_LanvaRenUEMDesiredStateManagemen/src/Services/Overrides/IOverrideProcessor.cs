/*
 * Declares override processing for a single request or for a batch of requests, and override
 * deletion, with results returned in bulk response types.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Result;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides
{
    /// <summary>
    /// The override service interface.
    /// </summary>
    public interface IOverrideProcessor
    {
        /// <summary>
        /// The single-request form returns a BulkResponse, while the batch overload below returns a
        /// BulkDeviceResponse.
        /// </summary>
        Task<BulkResponse<OverrideModel>> ProcessOverridesAsync(OverrideRequest overrideRequest, double reprocessActionTimeInterval,
            CancellationToken cancellationToken);

        Task<BulkDeviceResponse<OverrideModel>> ProcessOverridesAsync(IEnumerable<OverrideRequest> overrideRequests, double reprocessActionTimeInterval,
            CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the two processing overloads, deletion takes no reprocess interval.
        /// </summary>
        Task<BulkDeviceResponse<OverrideModel>> ProcessDeleteOverrideAsync(OverrideRequest overrideRequest, CancellationToken cancellationToken);
    }
}
