/*
 * Declares calls that fetch entitlements and entitlement diagnostics from the service for a
 * DeviceEntitlementsRequest, returning service response types rather than the EntitlementResponse
 * and DiagnosticResponse used by IEntitlementService.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public interface IEntitlementsApiProvider
    {
        Task<EntitlementResourcesResponse> GetEntitlementsFromServiceAsync(
            DeviceEntitlementsRequest request,
            IEnumerable<ResourceType> resourceTypes,
            CancellationToken cancellationToken,
            bool isOfflineCheckin = false);

        /// <summary>
        /// As in the call above, isOfflineCheckin defaults to false.
        /// </summary>
        Task<EntitlementDiagnosticResponse> GetEntitlementDiagnosticFromServiceAsync(
            DeviceEntitlementsRequest request,
            IEnumerable<ResourceType> resourceTypes,
            DiagnosticRequest diagnosticContext,
            CancellationToken cancellationToken,
            bool isOfflineCheckin = false);
    }
}
