/*
 * Answers device entitlement requests from the database. It looks up the device's assigned smart
 * groups when needed and stores them on the request. It then asks a per-type provider for each
 * requested resource type and wraps the results with a timestamp and the requested type list. The
 * smart-group step must run first because every per-type provider receives the same request
 * object.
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
    using LanvaRen.UEM.DesiredStateManagement.Repository;
    using global::Microsoft.Extensions.Logging;

    public sealed class EntitlementDbProvider : EntitlementServiceBase
    {
        public EntitlementDbProvider(
            IEntitlementRepository entitlementRepository,
            ITargetResolverFactory targetResolverFactory,
            ILogger<EntitlementDbProvider> logger,
            IResourceTypeBasedFactory<IResourceEntitlement> entitlementProviderFactory,
            IEntitledResourceFilterFactory entitledResourceFilterFactory)
            : base(targetResolverFactory, logger, entitledResourceFilterFactory)
        {
            this.EntitlementRepository = entitlementRepository;
            this.EntitlementProviderFactory = entitlementProviderFactory;
        }

        private IEntitlementRepository EntitlementRepository { get; }

        private IResourceTypeBasedFactory<IResourceEntitlement> EntitlementProviderFactory { get; }

        public override async Task<EntitlementResourcesResponse> GetDeviceEntitlementsAsync(DeviceEntitlementsRequest request, IEnumerable<ResourceType> resourceTypes, CancellationToken cancellationToken, bool isOfflineCheckin = false)
        {
            // The types are materialized once because they are enumerated three times: by the
            // smart-group check, by the per-type loop and as the response's supported list.
            var resources = resourceTypes.ToList();

            var manageSgs = await this.GetSmartGroupsAsync(request, resources).ConfigureAwait(false);
            // A null result means no lookup was needed, so the request's existing SmartGroupUuids
            // are left as they are rather than cleared.
            if (manageSgs != null)
            {
                request.SmartGroupUuids = manageSgs;
            }

            var resourceEntitlements = await this.GetEntitlementsFromDbAsync(request, resources).ConfigureAwait(false);

            // SupportedTypes echoes every requested type, including those the database lookup
            // skips: for WORKFLOWS and ASSET the map holds only WORKFLOWS while both are listed.
            // The timestamp is the current UTC time in the current culture's default format.
            var response = new EntitlementResourcesResponse
            {
                Entitlements = resourceEntitlements,
                EvaluationTimeStamp = DateTimeOffset.UtcNow.ToString(),
                SupportedTypes = resources
            };

            return response;
        }

        private async Task<ISet<Guid>> GetSmartGroupsAsync(DeviceEntitlementsRequest request, List<ResourceType> resourceTypes)
        {
            ISet<Guid> assignedSmartGroups = null;
            // The database is queried only when workflow or update-policy entitlements are
            // requested; otherwise the method returns null.
            if (resourceTypes.Any(x => x == ResourceType.WORKFLOWS || x == ResourceType.UPDATE_POLICY))
            {
                // DB call : To get assigned smart group ids for a device.
                assignedSmartGroups = await this.EntitlementRepository.GetSmartGroupsAsync(request.DeviceUUID).ConfigureAwait(false);
            }

            return assignedSmartGroups;
        }

        private async Task<IDictionary<ResourceType, IEnumerable<Entity.Entitlement>>> GetEntitlementsFromDbAsync(DeviceEntitlementsRequest request, IEnumerable<ResourceType> resourceTypes)
        {
            var result = new Dictionary<ResourceType, IEnumerable<Entity.Entitlement>>();

            foreach (var type in resourceTypes)
            {
                if (!resourceOnlySupportedOnModernStack.Contains(type))
                {
                    var entitlementsFromDb = await this.EntitlementProviderFactory.GetInstance(type).GetEntitlementsAsync(request).ConfigureAwait(false);
                    // Add throws on a repeated key, so a type listed twice in the request makes
                    // the whole call fail.
                    result.Add(type, entitlementsFromDb);
                }
            }

            return result;
        }

        /// <summary>
        /// Requests for these types are skipped by the database path and get no entry in the
        /// entitlements map.
        /// </summary>
        private static HashSet<ResourceType> resourceOnlySupportedOnModernStack = new HashSet<ResourceType>()
        {
            ResourceType.ASSET,
            ResourceType.DOMAIN_JOIN_CONFIG,
            ResourceType.COMPLIANCE_POLICY
        };
    }
}
