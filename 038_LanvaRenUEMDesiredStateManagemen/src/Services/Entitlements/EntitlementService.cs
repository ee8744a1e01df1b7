/*
 * Fetches device entitlements and entitlement diagnostics by forwarding each request to an
 * external entitlements API provider, unlike the database-backed provider. Both methods turn the
 * requested types into a list and pass it on together with the cancellation token and
 * offline-checkin flag. They return the provider's response unchanged, with no merging or
 * filtering here.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;
    using global::Microsoft.Extensions.Logging;

    /// <inheritdoc />
    public sealed class EntitlementService : EntitlementServiceBase
    {
        public EntitlementService(
            ITargetResolverFactory targetResolverFactory,
            ILogger<EntitlementService> logger,
            IEntitlementsApiProvider entitlementsApiProvider,
            IEntitledResourceFilterFactory entitledResourceFilterFactory)
            : base(targetResolverFactory, logger, entitledResourceFilterFactory)
        {
            this.EntitlementsApiProvider = entitlementsApiProvider;
        }

        private IEntitlementsApiProvider EntitlementsApiProvider { get; }

        /// <inheritdoc />
        public override async Task<EntitlementResourcesResponse> GetDeviceEntitlementsAsync(
            DeviceEntitlementsRequest request,
            IEnumerable<ResourceType> resourceTypes,
            CancellationToken cancellationToken,
            bool isOfflineCheckin = false)
        {
            var resources = resourceTypes.ToList();

            // This class adds no timeout, retry or fallback, so any exception from the provider
            // reaches the caller directly.
            var entitlementApiResponse = await this.EntitlementsApiProvider.GetEntitlementsFromServiceAsync(request, resources, cancellationToken, isOfflineCheckin).ConfigureAwait(false);

            return entitlementApiResponse;
        }

        /// <inheritdoc />
        public override async Task<EntitlementDiagnosticResponse> GetDeviceEntitlementsDiagnosticAsync(
            DeviceEntitlementsRequest request,
            IEnumerable<ResourceType> resourceTypes,
            DiagnosticRequest diagnosticContext,
            CancellationToken cancellationToken,
            bool isOfflineCheckin = false)
        {
            var resources = resourceTypes.ToList();

            // This is the same pass-through as the entitlement call, with the caller's diagnostic
            // context added as an extra argument.
            var entitlementDiagnosticResponse = await this.EntitlementsApiProvider.GetEntitlementDiagnosticFromServiceAsync(request, resources, diagnosticContext, cancellationToken, isOfflineCheckin).ConfigureAwait(false);

            return entitlementDiagnosticResponse;
        }
    }
}
