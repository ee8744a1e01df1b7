/*
 * Keeps per-resource conflict-resolution state in LiteDB as one DsmConflictStateModel record per
 * device, user, tenant and resource identifier. Each record holds a JSON array of state entries
 * (ConflictExecutionTrail) and a JSON array of hierarchy nodes (ResourceHierarchyNode). Each
 * public method takes its own async storage context from the injected IDbContext and disposes it
 * in a finally block, so no context is shared between calls. Write methods load every record,
 * match in memory, insert a blank record with "[]" arrays when none exists, then rewrite one JSON
 * column. Read methods filter records and convert them back through ToConflictResolutionStateModel
 * or ToResourceExecutionHierarchy.
 */
namespace Provider.LiteDB
{
    using LanvaRen.UEM.DesiredStateManagement.Entity;
    using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
    using LanvaRen.UEM.DesiredStateManagement.Repository;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Core.Model;
    using EvviNo.Hub.Storage;
    using Storage.Common;
    using Storage.Contexts;
    using global::LiteDB;

    public class DsmConflictStateProvider : IConflictStateRepository
    {
        private readonly IDbContext dbContext;

        public DsmConflictStateProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<bool> CreateOrUpdateStateAsync(
          IEnumerable<ConflictResolutionStateModel> conflictResolutionStateModel,
          CancellationToken cancellationToken)
        {
            ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                // The whole collection is read once and copied into a List, so a record inserted
                // during the loop can be added to it and found again by a later input item with
                // the same key.
                List<DsmConflictStateModel> queryable = (await storageContext.DsmConflictStateRepository.GetAllAsync()).ToList();
                // The &= steps below keep this flag false once any insert or update reports
                // failure. The loop still processes the remaining items.
                bool allSucceeded = true;
                foreach (ConflictResolutionStateModel crStateModel in conflictResolutionStateModel)
                {
                    // The record key is device, user, resource identifier and tenant. ResourceUuid
                    // is not part of it, so several input items can share one record and all land
                    // in its trail.
                    DsmConflictStateModel existingCRModel = queryable.FirstOrDefault(d => d.DeviceUuid == crStateModel.DeviceUuid && d.UserUuid == crStateModel.UserUuid && d.ResourceIdentifier == crStateModel.ResourceIdentifier && d.TenantUuid == crStateModel.TenantUuid);
                    if (existingCRModel == null)
                    {
                        // The trail starts as an empty JSON array, so the deserialize below yields
                        // an empty list rather than null. ResourceType is stored as the enum name,
                        // the same string GetStateAsync compares against.
                        existingCRModel = new DsmConflictStateModel()
                        {
                            UserUuid = crStateModel.UserUuid,
                            DeviceUuid = crStateModel.DeviceUuid,
                            TenantUuid = crStateModel.TenantUuid,
                            ResourceIdentifier = crStateModel.ResourceIdentifier,
                            ConflictExecutionTrail = "[]",
                            ResourceHierarchyNode = "[]",
                            ResourceType = crStateModel.ResourceType.ToString()
                        };
                        allSucceeded &= await storageContext.DsmConflictStateRepository.InsertAsync(existingCRModel);
                        // Example: two inputs with the same key and ResourceUuids A and B. The
                        // first inserts a record whose trail becomes [A]. The second finds that
                        // record here and appends B, giving [A,B] rather than a second record.
                        queryable.Add(existingCRModel);
                    }

                    List<ConflictResolutionStateModel> crStateModelList = JsonConvert.DeserializeObject<List<ConflictResolutionStateModel>>(existingCRModel.ConflictExecutionTrail);
                    // Within a record's trail, an entry is matched on ResourceUuid alone.
                    ConflictResolutionStateModel resolutionStateModel = crStateModelList.FirstOrDefault(t => t.ResourceUuid == crStateModel.ResourceUuid);
                    if (resolutionStateModel != null)
                    {
                        // Only these five fields are overwritten, so any other field of the stored
                        // entry keeps its earlier value.
                        resolutionStateModel.ActionStatus = crStateModel.ActionStatus;
                        resolutionStateModel.ActionType = crStateModel.ActionType;
                        resolutionStateModel.Sources = crStateModel.Sources;
                        resolutionStateModel.Policy = crStateModel.Policy;
                        resolutionStateModel.LastModifiedTime = crStateModel.LastModifiedTime;
                    }
                    else
                        crStateModelList.Add(crStateModel);
                    existingCRModel.ConflictExecutionTrail = JsonConvert.SerializeObject(crStateModelList);
                    // The update runs even right after an insert, because the insert only wrote
                    // the empty trail.
                    allSucceeded &= await storageContext.DsmConflictStateRepository.UpdateAsync(existingCRModel);
                }
                return allSucceeded;
            }
            finally
            {
                if (storageContext != null)
                    storageContext.Dispose();
            }
        }

        public async Task<List<ConflictResolutionStateModel>> GetStateAsync(
          QueryFilterAttributeModel queryFilterAttributeModel,
          ResourceType resourceType,
          CancellationToken cancellationToken)
        {
            ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                string resourceTypeString = resourceType.ToString();
                Guid? userUuid = queryFilterAttributeModel?.UserUuid;
                Guid? deviceUuid = queryFilterAttributeModel?.DeviceUuid;
                Guid? tenantUuid = queryFilterAttributeModel?.TenantUuid;
                // With a null filter, only the resource type is matched, across all devices, users
                // and tenants. Otherwise the user, device and tenant must also equal the filter's
                // values. SelectMany flattens every matching record into its trail entries.
                return (await storageContext.DsmConflictStateRepository.GetManyAsync(d => queryFilterAttributeModel == null ? d.ResourceType == resourceTypeString : d.UserUuid == userUuid && d.ResourceType == resourceTypeString && d.DeviceUuid == deviceUuid && d.TenantUuid == tenantUuid)).SelectMany<DsmConflictStateModel, ConflictResolutionStateModel>(c => c.ToConflictResolutionStateModel()).ToList<ConflictResolutionStateModel>();
            }
            finally
            {
                if (storageContext != null)
                    storageContext.Dispose();
            }
        }

        public async Task<bool> DeleteStateAsync(
          IEnumerable<ConflictResolutionStateModel> conflictResolutionStateModel,
          CancellationToken cancellationToken)
        {
            ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                IEnumerable<DsmConflictStateModel> queryable = await storageContext.DsmConflictStateRepository.GetAllAsync();
                bool allSucceeded = true;
                foreach (ConflictResolutionStateModel crStateModel in conflictResolutionStateModel)
                {
                    DsmConflictStateModel existingCRModel = queryable.FirstOrDefault(d => d.DeviceUuid == crStateModel.DeviceUuid && d.UserUuid == crStateModel.UserUuid && d.ResourceIdentifier == crStateModel.ResourceIdentifier && d.TenantUuid == crStateModel.TenantUuid);
                    // Items with no matching record, or whose record has an empty trail, are
                    // skipped and leave the flag unchanged. A record stays in place even when its
                    // trail becomes empty.
                    if (existingCRModel != null && !string.IsNullOrEmpty(existingCRModel.ConflictExecutionTrail))
                    {
                        List<ConflictResolutionStateModel> crStateModelList = JsonConvert.DeserializeObject<List<ConflictResolutionStateModel>>(existingCRModel.ConflictExecutionTrail);
                        // Removal matches ResourceUuid plus the entry's user, device and tenant.
                        // This is stricter than the ResourceUuid-only match used when creating or
                        // updating.
                        crStateModelList.RemoveAll(cr => cr.ResourceUuid == crStateModel.ResourceUuid && cr.UserUuid == crStateModel.UserUuid && cr.DeviceUuid == crStateModel.DeviceUuid && cr.TenantUuid == crStateModel.TenantUuid);
                        existingCRModel.ConflictExecutionTrail = JsonConvert.SerializeObject(crStateModelList);
                        allSucceeded &= await storageContext.DsmConflictStateRepository.UpdateAsync(existingCRModel);
                    }
                }
                return allSucceeded;
            }
            finally
            {
                if (storageContext != null)
                    storageContext.Dispose();
            }
        }

        public async Task<bool> CreateOrUpdateHierarchyAsync(
          QueryFilterAttributeModel queryFilterAttributeModel,
          IEnumerable<ResourceExecutionHierarchy> hierarchy,
          CancellationToken cancellationToken)
        {
            ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                IEnumerable<DsmConflictStateModel> queryable = await storageContext.DsmConflictStateRepository.GetAllAsync();
                bool allSucceeded = true;
                foreach (ResourceExecutionHierarchy hierarchyItem in hierarchy)
                {
                    // Every hierarchy item uses the device, user and tenant from the filter, so
                    // the filter must be non-null. Only ResourceIdentifier varies between items.
                    DsmConflictStateModel existingState = queryable.FirstOrDefault(d => d.DeviceUuid == queryFilterAttributeModel.DeviceUuid && d.UserUuid == queryFilterAttributeModel.UserUuid && d.ResourceIdentifier == hierarchyItem.ResourceIdentifier && d.TenantUuid == queryFilterAttributeModel.TenantUuid);
                    if (existingState == null)
                    {
                        // A new record starts with an empty trail and the hierarchy item's type
                        // name. The update after this block then fills in its hierarchy column.
                        existingState = new DsmConflictStateModel()
                        {
                            UserUuid = queryFilterAttributeModel.UserUuid,
                            DeviceUuid = queryFilterAttributeModel.DeviceUuid,
                            TenantUuid = queryFilterAttributeModel.TenantUuid,
                            ResourceIdentifier = hierarchyItem.ResourceIdentifier,
                            ConflictExecutionTrail = "[]",
                            ResourceHierarchyNode = "[]",
                            ResourceType = hierarchyItem.Type.ToString()
                        };
                        allSucceeded &= await storageContext.DsmConflictStateRepository.InsertAsync(existingState);
                    }

                    // The node list is replaced as a whole rather than merged, and the trail is
                    // left untouched.
                    existingState.ResourceHierarchyNode = JsonConvert.SerializeObject(hierarchyItem.ResourceHierarchyNodes);
                    allSucceeded &= await storageContext.DsmConflictStateRepository.UpdateAsync(existingState);
                }
                return allSucceeded;
            }
            finally
            {
                if (storageContext != null)
                    storageContext.Dispose();
            }
        }

        public async Task<List<ResourceExecutionHierarchy>> GetHierarchyAsync(
          QueryFilterAttributeModel queryFilterAttributeModel,
          CancellationToken cancellationToken)
        {
            ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                // Returns one hierarchy per record matching all three ids, for every resource
                // type.
                return (await storageContext.DsmConflictStateRepository.GetManyAsync(d => d.DeviceUuid == queryFilterAttributeModel.DeviceUuid && d.UserUuid == queryFilterAttributeModel.UserUuid && d.TenantUuid == queryFilterAttributeModel.TenantUuid)).Select<DsmConflictStateModel, ResourceExecutionHierarchy>(d => d.ToResourceExecutionHierarchy()).ToList<ResourceExecutionHierarchy>();
            }
            finally
            {
                if (storageContext != null)
                    storageContext.Dispose();
            }
        }

        public async Task<bool> DeleteHierarchyAsync(
          QueryFilterAttributeModel queryFilterAttributeModel,
          CancellationToken cancellationToken)
        {
            ILiteDbContextAsync storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                BsonExpression deviceUserTenantFilter = this.CreateBsonExpressionForDeviceUserTenantUuids(queryFilterAttributeModel.DeviceUuid, queryFilterAttributeModel.UserUuid, queryFilterAttributeModel.TenantUuid, cancellationToken);
                // The filter runs inside the database rather than over loaded records. The result
                // is true only when at least one record was removed, so it is false when nothing
                // matched.
                return await storageContext.DsmConflictStateRepository.DeleteManyAsync(deviceUserTenantFilter) > 0;
            }
            finally
            {
                if (storageContext != null)
                    storageContext.Dispose();
            }
        }

        private BsonExpression CreateBsonExpressionForDeviceUserTenantUuids(
          Guid deviceUuid,
          Guid userUuid,
          Guid tenantUuid,
          CancellationToken cancellationToken)
        {
            // The ids are bound as named parameters rather than written into the expression text.
            BsonExpression bsonExpression = BsonExpression.Create("$.DeviceUuid = @deviceUuid AND $.UserUuid = @userUuid AND $.TenantUuid = @tenantUuid");
            bsonExpression.Parameters.Add("deviceUuid", (BsonValue)deviceUuid);
            bsonExpression.Parameters.Add("userUuid", (BsonValue)userUuid);
            bsonExpression.Parameters.Add("tenantUuid", (BsonValue)tenantUuid);
            return bsonExpression;
        }
    }
}
