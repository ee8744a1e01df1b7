/*
 * Declares entitlement retrieval for a device state: one call returns entitlements for the given
 * resource types and another returns diagnostics, each with an offline check-in flag defaulting to
 * false.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    /// <summary>
    /// Interface definition for entitlement service.
    /// </summary>
    public interface IEntitlementService
    {
        Task<EntitlementResponse> GetEntitlementsAsync(
            DeviceStateEntity deviceState,
            IEnumerable<ResourceType> resourceTypes,
            CancellationToken cancellationToken,
            bool isOfflineCheckin = false);

        /// <summary>
        /// Takes the same device and resource-type inputs as GetEntitlementsAsync and adds a
        /// DiagnosticRequest.
        /// </summary>
        Task<DiagnosticResponse> GetEntitlementDiagnosticAsync(DeviceStateEntity deviceState,
            IEnumerable<ResourceType> resourceTypes, DiagnosticRequest diagnosticContext,
            CancellationToken cancellationToken, bool isOfflineCheckin = false);
    }
}
