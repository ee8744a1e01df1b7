/*
 * Stores, deletes and looks up override records through an override repository, converting between
 * the service model and the stored entity. On save, each model's enums are stored as their names,
 * its metadata and audit are stored as JSON text, and a data hash is computed from customer,
 * resource type, device type and metadata. On read, those strings are parsed back into enums and
 * the JSON is deserialized. One fetch overload splits its filters into hash lookups and attribute
 * lookups, merges both result sets and reports their count through the metrics publisher.
 */
using LanvaRen.UEM.DesiredStateManagement.Commons;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using LanvaRen.UEM.Telemetry;
using EnsureThat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides
{
    public class OverrideProvider : IOverrideProvider
    {
        private readonly IOverrideV2Repository overrideV2Repository;
        private readonly IMetricsPublisher metricsPublisher;

        public OverrideProvider(IOverrideV2Repository overrideV2Repository, IMetricsPublisher metricsPublisher)
        {
            this.overrideV2Repository = overrideV2Repository;
            this.metricsPublisher = metricsPublisher;
        }

        /// <summary>
        /// A null or empty sequence is rejected before any conversion. The Select inside the
        /// conversion is lazy, so entities and their hashes are only built when the repository
        /// enumerates them. The repository's boolean is returned unchanged.
        /// </summary>
        public async Task<bool> CreateOverridesV2Async(IEnumerable<OverridesV2Model> overrideV2Models, CancellationToken cancellationToken)
        {
            Ensure.That(overrideV2Models).IsNotNull();
            overrideV2Models.EnsureThatHasItems(nameof(overrideV2Models), options => options.WithMessage("CreateOverridesAsync : Received empty overrideV2Models"));
            var overrideV2Entities = ConvertToOverrideV2Entities(overrideV2Models);
            return await overrideV2Repository.SaveAsync(overrideV2Entities, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// The identifiers pass the extension check and then go unchanged to the repository delete,
        /// whose boolean result is returned.
        /// </summary>
        public async Task<bool> DeleteOverridesV2Async(IEnumerable<Guid> overrideUuids, CancellationToken cancellationToken)
        {
            Ensure.That(overrideUuids).IsNotNull();
            overrideUuids.EnsureThatHasValueItems(nameof(overrideUuids), options => options.WithMessage("DeleteOverridesAsync : Received empty overrideUuids"));
            return await overrideV2Repository.DeleteByOverrideUuidsAsync(overrideUuids, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Filters are split into two groups, queried separately, and the results are appended in
        /// order: hash matches first, then attribute matches. Nothing is deduplicated, so a record
        /// matched by both groups appears twice.
        /// </summary>
        public async Task<IList<OverridesV2Model>> FetchOverridesV2Async(IEnumerable<OverrideV2HashQueryFilterAttributeModel> overrideV2QueryFilterAttributes, CancellationToken cancellationToken)
        {
            Ensure.That(overrideV2QueryFilterAttributes).IsNotNull();
            overrideV2QueryFilterAttributes.EnsureThatHasItems(nameof(overrideV2QueryFilterAttributes), options => options.WithMessage("FetchOverridesV2Async : Received empty overrideV2QueryFilterAttributes"));

            var overrideV2EntityList = new List<OverridesV2Entity>();
            var overrideV2HashContexts = new List<HashContext>();
            var overrideV2FilterAttributeModelList = new List<OverrideV2HashQueryFilterAttributeModel>();

            foreach (OverrideV2HashQueryFilterAttributeModel overrideV2QueryFilterAttribute in overrideV2QueryFilterAttributes)
            {
                // A filter counts as hash-only when its action type is null, empty or whitespace
                // and none of the device, resource or organization-group UUIDs is set. Only its
                // HashContext is kept. For example, a filter carrying a HashContext and a
                // DeviceUuid goes to the attribute group, and its HashContext is ignored.
                if (string.IsNullOrWhiteSpace(overrideV2QueryFilterAttribute.ActionType) && !overrideV2QueryFilterAttribute.DeviceUuid.HasValue && !overrideV2QueryFilterAttribute.ResourceUuid.HasValue && !overrideV2QueryFilterAttribute.ResourceOrganizationGroupUuid.HasValue)
                {
                    overrideV2HashContexts.Add(overrideV2QueryFilterAttribute.HashContext);
                    continue;
                }
                overrideV2FilterAttributeModelList.Add(overrideV2QueryFilterAttribute);
            }

            // Each repository call is made only when its group is non-empty, so input made up only
            // of hash filters results in a single call.
            if (overrideV2HashContexts.Count > 0)
            {
                // The hashes use the same ComputeUtility.Hash routine that produces DataHash on
                // save. They are computed lazily, as the repository enumerates the sequence.
                var resourceHashSet = overrideV2HashContexts.Select(context => ComputeHash(context));
                var hashOverrides = await overrideV2Repository.LoadAllByHashesAsync(resourceHashSet, cancellationToken).ConfigureAwait(false);
                overrideV2EntityList.AddRange(hashOverrides);
            } 

            if (overrideV2FilterAttributeModelList.Count > 0)
            {
                var filteredOverrides = await overrideV2Repository.LoadAllAsync(overrideV2FilterAttributeModelList, cancellationToken).ConfigureAwait(false);
                overrideV2EntityList.AddRange(filteredOverrides);
            }
            // The counter is incremented by the merged total, which may be zero and includes any
            // duplicates.
            metricsPublisher.IncrementCounter("blocked-resource-db-read.count", overrideV2EntityList.Count);
            var overrideV2Models = ConvertToOverrrideModels(overrideV2EntityList);
            return overrideV2Models;
        }

        /// <summary>
        /// Sends the whole filter list to the repository in one attribute query. Unlike the
        /// hash-aware overload, it does not split the filters or publish a metric.
        /// </summary>
        public async Task<List<OverridesV2Model>> FetchOverridesV2Async(IList<OverrideV2QueryFilterAttributeModel> blockingOverrideV2QueryFilterAttributes, CancellationToken cancellationToken)
        {
            Ensure.That(blockingOverrideV2QueryFilterAttributes).IsNotNull();
            blockingOverrideV2QueryFilterAttributes.EnsureThatHasItems(nameof(blockingOverrideV2QueryFilterAttributes), options => options.WithMessage("FetchOverridesV2Async : Received empty blockingOverrideV2QueryFilterAttributes"));

            var blockingOverrideV2Entities = await overrideV2Repository.LoadAllAsync(blockingOverrideV2QueryFilterAttributes, cancellationToken).ConfigureAwait(false);
            var blockingOverrides = ConvertToOverrrideModels(blockingOverrideV2Entities);
            return blockingOverrides;
        }

        /// <summary>
        /// Wraps the shared hash utility so the lookup hashes come from the same function used in
        /// the save path.
        /// </summary>
        private static string ComputeHash(HashContext context)
        {
            return ComputeUtility.Hash(context);
        }

        /// <summary>
        /// The DataHash covers only customer, resource type name, device type and metadata. Two
        /// overrides that differ only in tenant, device UUID, action type or reason therefore get
        /// the same hash. Null metadata or audit is stored as null rather than as JSON text, and
        /// the hash is then computed over null metadata.
        /// </summary>
        private IEnumerable<OverridesV2Entity> ConvertToOverrideV2Entities(IEnumerable<OverridesV2Model> overrideV2Models)
        {
            return overrideV2Models.Select(oModel =>
            {
                return new OverridesV2Entity()
                {
                    TenantUuid = oModel.TenantUuid,
                    CustomerUuid = oModel.CustomerUuid,
                    DeviceUuid = oModel.DeviceUuid,
                    ResourceType = oModel.ResourceType.ToString(),
                    OverrideType = oModel.OverrideType.ToString(),
                    DeviceType = oModel.DeviceType,
                    ResourceIdentifierMetadata = oModel.ResourceIdentifierMetadata == null ? null : JsonSerializer.Serialize(oModel.ResourceIdentifierMetadata),
                    ActionType = oModel.ActionType.ToString(),
                    OverrideReason = oModel.OverrideReason,
                    OverrideReasonDescription = oModel.OverrideReasonDescription,
                    ResourceOrganizationGroupUuid = oModel.ResourceOrganizationGroupUuid,
                    ResourceUuid = oModel.ResourceUuid,
                    Audit = oModel.Audit == null ? null : JsonSerializer.Serialize(oModel.Audit),
                    DataHash = ComputeUtility.Hash(new HashContext()
                    {
                        CustomerUuid = oModel.CustomerUuid,
                        ResourceType = oModel.ResourceType.ToString(),
                        DeviceType = oModel.DeviceType,
                        ResourceIdentifierMetadata = oModel.ResourceIdentifierMetadata
                    }),
                };
            });
        }

        /// <summary>
        /// ToList materializes the results immediately, so any parse or deserialization error is
        /// thrown here rather than later. Enum.Parse throws if a stored name is null or does not
        /// match a member of the target enum, so the names written by ConvertToOverrideV2Entities
        /// must still exist in that enum.
        /// </summary>
        private List<OverridesV2Model> ConvertToOverrrideModels(IEnumerable<OverridesV2Entity> overrideV2Entities)
        {
            return overrideV2Entities.Select(oEntity =>
            {
                // Blank metadata becomes an empty SortedDictionary, while blank audit becomes
                // null. A model saved with null metadata is therefore read back with an empty
                // dictionary. OverrideUuid and the timestamps come only from the entity, because
                // the save path never sets them.
                return new OverridesV2Model()
                {
                    TenantUuid = oEntity.TenantUuid,
                    CustomerUuid = oEntity.CustomerUuid,
                    DeviceUuid = oEntity.DeviceUuid,
                    ResourceType = (ResourceType)Enum.Parse(typeof(ResourceType), oEntity.ResourceType),
                    OverrideType = (Entity.Overrides.OverrideType)Enum.Parse(typeof(Entity.Overrides.OverrideType), oEntity.OverrideType),
                    DeviceType = oEntity.DeviceType,
                    ResourceIdentifierMetadata = string.IsNullOrWhiteSpace(oEntity.ResourceIdentifierMetadata) ? new SortedDictionary<string, string>() : JsonSerializer.Deserialize<SortedDictionary<string, string>>(oEntity.ResourceIdentifierMetadata),
                    ActionType = (Entity.Action.ResourceActionType)Enum.Parse(typeof(Entity.Action.ResourceActionType), oEntity.ActionType),
                    OverrideReason = oEntity.OverrideReason,
                    OverrideReasonDescription = oEntity.OverrideReasonDescription,
                    OverrideUuid = oEntity.OverrideUuid,
                    ResourceUuid = oEntity.ResourceUuid,
                    ResourceOrganizationGroupUuid = oEntity.ResourceOrganizationGroupUuid,
                    Audit = string.IsNullOrWhiteSpace(oEntity.Audit) ? null : JsonSerializer.Deserialize<AuditContext>(oEntity.Audit),
                    CreatedAt = oEntity.CreatedAt,
                    UpdatedAt = oEntity.UpdatedAt,
                    Hash = oEntity.DataHash
                };
            }).ToList();
        }
    }
}
