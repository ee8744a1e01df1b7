/*
 * Reads and writes action records through a storage context obtained from the injected IDbContext,
 * converting between ActionEntity objects and stored DsmActionStoreModel rows. Each implemented
 * method opens its own context in a using block, so nothing from the store is held between calls.
 * The load methods fetch every action row and filter in memory, while the write methods read one
 * snapshot per call, match incoming entities to rows by UUID string or numeric id, and write row
 * by row. Per-row write results are ANDed into a single boolean, so one failure makes the call
 * return false without stopping the remaining rows.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using Core.Model;
using EnsureThat;
using Microsoft.Extensions.Logging;
using Storage.Common;
using Storage.Contexts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;

namespace Provider.LiteDB
{
    public class ActionProvider : IActionRepository
    {

        /// <summary>
        /// Hands out a fresh storage context per call; the provider never keeps a context open
        /// between calls.
        /// </summary>
        private readonly IDbContext dbContext;
        private readonly ILogger<ActionProvider> logger;

        public ActionProvider(IDbContext dbContext, ILogger<ActionProvider> logger)
        {

            this.dbContext = dbContext;
            this.logger = logger;
        }
        public async Task<List<ActionEntity>> LoadAllAsync(Expression<Func<ActionEntity, bool>> query, CancellationToken cancellationToken)
        {
            using (ILiteDbContextAsync storageContext = dbContext.GetAsyncStorageContext())
            {
                // The query runs on the converted ActionEntity list, not in the store, so every
                // action row is fetched and converted before filtering.
                List<ActionEntity> dbResults = (await storageContext.ActionRepository.GetAllAsync())
                    .ToActionEntityList()
                    .Where(query)
                    .ToList();
                Log.Logger.LogDebug("Action Entities to be returned from database {@Results}", dbResults);
                return dbResults;
            }
        }

        public async Task<List<ActionEntity>> LoadAllAsync(IEnumerable<QueryFilterAttributeModel> actionFilterAttributes, CancellationToken cancellationToken)
        {
            using (ILiteDbContextAsync storageContext = dbContext.GetAsyncStorageContext())
            {
                // Device and user are compared as strings against Guid.ToString(), which yields
                // the lowercase hyphenated form, so stored values must use that exact form to
                // match. A row whose TenantUuid is null matches a filter with any tenant, while a
                // non-null tenant must equal the filter's tenant string.
                var actions = (await storageContext.ActionRepository.GetAllAsync()).Where(x => actionFilterAttributes.Any(y => y.DeviceUuid.ToString() == x.DeviceUuid
                && y.UserUuid.ToString() == x.UserUuid && (x.TenantUuid == null || x.TenantUuid == y.TenantUuid.ToString()))).ToActionEntityList().ToList();
                return actions;
            }
        }

        public async Task<List<ActionEntity>> LoadAllAsync(IEnumerable<QueryFilterWithResourceAttributeModel> actionFilterAttributes, CancellationToken cancellationToken)
        {
            using (ILiteDbContextAsync storageContext = dbContext.GetAsyncStorageContext())
            {
                // A row is kept if any filter matches device, user and resource together; the
                // tenant rule is the same as in the overload above, so null-tenant rows match
                // every tenant.
                List<DsmActionStoreModel> resultWithQueryAndFilterAttributes = (await storageContext.ActionRepository.GetAllAsync())
                            .Where(x => actionFilterAttributes.Any(y => y.QueryFilterModel.DeviceUuid.ToString() == x.DeviceUuid
                                    && y.QueryFilterModel.UserUuid.ToString() == x.UserUuid && y.ResourceUuid.ToString() == x.ResourceUuid
                                    && (x.TenantUuid == null || x.TenantUuid == y.QueryFilterModel.TenantUuid.ToString())))
                            .ToList();

                return resultWithQueryAndFilterAttributes.ToActionEntityList().ToList();
            }
        }

        public async Task<bool> RemoveAllActionsAsync(IEnumerable<long> actionsList, CancellationToken cancellationToken)
        {
            using (ILiteDbContextAsync storageContext = dbContext.GetAsyncStorageContext())
            {
                // Collects the stored rows whose numeric Id is in the list, then deletes exactly
                // those rows.
                IEnumerable<DsmActionStoreModel> itemsToDelete = await storageContext.ActionRepository.GetManyAsync(x=> actionsList.Contains(x.Id));
                int affectedRows = await storageContext.ActionRepository.DeleteManyAsync(itemsToDelete.ToList());
                // Any non-negative count counts as success, so deleting zero rows, for example
                // when no ids matched, still returns true.
                return affectedRows >= 0;
            }
        }

        public Task<bool> SaveAsync(IEnumerable<ActionEntity> entities, CancellationToken cancellationToken)
        {
            // Saving is an upsert: rows that exist are updated, new ones are inserted.
            return UpdateAsync(entities, cancellationToken);
        }

        public async Task<bool> UpdateAsync(IEnumerable<ActionEntity> entities, CancellationToken cancellationToken)
        {
            bool succeeded = true;
            using (ILiteDbContextAsync storageContext = dbContext.GetAsyncStorageContext())
            {
                // The snapshot is read once before the loop, so rows inserted earlier in this same
                // call are not in it.
                IEnumerable<DsmActionStoreModel> queryable = await storageContext.ActionRepository.GetAllAsync();
                foreach (ActionEntity entity in entities)
                {
                    string actionUuidString = entity.ActionUuid.ToString();
                    // SingleOrDefault throws InvalidOperationException if two stored rows share
                    // this ActionUuid, which aborts the rest of the batch.
                    var storeModel = queryable.SingleOrDefault(x => x.ActionUuid == actionUuidString);
                    if (storeModel == null)
                    {
                        Log.Logger.LogDebug("Adding entity : {@entity}", entity);
                        DsmActionStoreModel entityToInsert = entity.ToDsmActionStoreEntity();
                        var result = await storageContext.ActionRepository.InsertAsync(entityToInsert);
                        succeeded = succeeded && result;
                        // Copies the stored row's UUID back onto the caller's entity; Guid.Parse
                        // throws FormatException if the stored string is not a valid GUID.
                        entity.ActionUuid = Guid.Parse(entityToInsert.ActionUuid);
                    }
                    else
                    {
                        Log.Logger.LogDebug("Updating entity : {@entity}", entity);
                        // Only status, type, timestamp, version and sources are overwritten; every
                        // other stored field keeps its old value.
                        storeModel.Status = entity.ActionStatus.Status.ToString();
                        storeModel.ActionType = entity.ActionType.ToString();
                        storeModel.LastModifiedOn = DateTime.UtcNow;
                        storeModel.Version = entity.Version;
                        storeModel.Sources = entity.Sources;
                        var result = await storageContext.ActionRepository.UpdateAsync(storeModel);
                        succeeded = succeeded && result;
                    }
                }
            }
            return succeeded;
        }
        public async Task<bool> UpdateActionAsync(IEnumerable<ActionEntity> entities, CancellationToken cancellationToken)
        {
            bool succeeded = true;
            using (ILiteDbContextAsync storageContext = dbContext.GetAsyncStorageContext())
            {
                IEnumerable<DsmActionStoreModel> queryable = await storageContext.ActionRepository.GetAllAsync();
                foreach (ActionEntity entity in entities)
                {
                    string actionUuidString = entity.ActionUuid.ToString();
                    // Entities with no stored row are skipped without inserting and without
                    // changing the result, so an all-unknown batch returns true.
                    var storeModel = queryable.SingleOrDefault(x => x.ActionUuid == actionUuidString);
                    if (storeModel != null)
                    {
                        Log.Logger.LogDebug("Updating entity : {@entity}", entity);
                        storeModel.Status = entity.ActionStatus.Status.ToString();
                        storeModel.ActionType = entity.ActionType.ToString();
                        storeModel.LastModifiedOn = DateTime.UtcNow;
                        storeModel.Version = entity.Version;
                        // Unlike UpdateAsync, this path writes Target and leaves Sources
                        // unchanged.
                        storeModel.Target = entity.Target;
                        var result = await storageContext.ActionRepository.UpdateAsync(storeModel);
                        succeeded = succeeded && result;
                    }
                }
            }
            return succeeded;
        }
        public async Task<bool> UpdateActionStatusAsync(IEnumerable<ActionEntity> entities, CancellationToken cancellationToken)
        {
            bool succeeded = true;
            using (ILiteDbContextAsync storageContext = dbContext.GetAsyncStorageContext())
            {
                IEnumerable<DsmActionStoreModel> queryable = await storageContext.ActionRepository.GetAllAsync();
                foreach (ActionEntity entity in entities)
                {

                    string actionUuidString = entity.ActionUuid.ToString();
                    var storeModel = queryable.SingleOrDefault(x => x.ActionUuid == actionUuidString);
                    if (storeModel != null)
                    {
                        Log.Logger.LogDebug("Updating entity Status : {@entity}", entity);
                        // Only the status and modification time change; type, version and other
                        // fields are left as stored.
                        storeModel.Status = entity.ActionStatus.Status.ToString();
                        storeModel.LastModifiedOn = DateTime.UtcNow;
                        var result = await storageContext.ActionRepository.UpdateAsync(storeModel);
                        succeeded = succeeded && result;
                    }
                }
            }
            return succeeded;
        }
        public async Task<bool> UpdateActionAndActionStatusAsync(IEnumerable<ActionEntity> actionsToBeUpdated, IEnumerable<ActionStatusEntity> actionStatusesToBeUpdated, CancellationToken cancellationToken)
        {
            // Both arguments must be non-null; an empty sequence is allowed and just skips its
            // step.
            Ensure.That(actionsToBeUpdated).IsNotNull();
            Ensure.That(actionStatusesToBeUpdated).IsNotNull();
            bool succeeded = true;
            if (actionsToBeUpdated.Any())
            {
                // Action fields are written first in their own context, and the status step below
                // opens a new context and reloads the rows afterwards.
                succeeded = await UpdateActionAsync(actionsToBeUpdated, cancellationToken) && succeeded;
            }
            if (actionStatusesToBeUpdated.Any())
            {
                using (ILiteDbContextAsync storageContext = dbContext.GetAsyncStorageContext())
                {
                    IEnumerable<DsmActionStoreModel> queryable = await storageContext.ActionRepository.GetAllAsync();
                    foreach (ActionStatusEntity entity in actionStatusesToBeUpdated)
                    {
                        // Status entities are matched by numeric Id rather than by UUID, and
                        // FirstOrDefault tolerates duplicate ids.
                        var storeModel = queryable.FirstOrDefault(x => x.Id == entity.ActionId);
                        if (storeModel != null)
                        {
                            this.logger.LogDebug("Updating entity Status : {@entity}", entity);
                            // Because this step runs after the action update, it decides the final
                            // status: if UpdateActionAsync set a row to status A and a status
                            // entity with that row's Id carries B, the row ends with B.
                            storeModel.Status = entity.Status.ToString();
                            storeModel.LastModifiedOn = DateTime.UtcNow;
                            var result = await storageContext.ActionRepository.UpdateAsync(storeModel);
                            succeeded = succeeded && result;
                        }
                    }
                }
            }

            return succeeded;
        }
        public Task<bool> DeleteAsync(Expression<Func<ActionEntity, bool>> query, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<bool> DeleteAsync(IEnumerable<ActionEntity> entities, CancellationToken cancellationToken)
        {
            // The selection stays lazy and is enumerated by Contains inside the delete predicate;
            // only ActionId is used, so UUIDs on the entities play no part in deletion.
            IEnumerable<long> actionIds = entities.Select(entity => entity.ActionId);
            return RemoveAllActionsAsync(actionIds, cancellationToken);
        }

        public Task<List<ActionEntity>> LoadAllActionsAsync(IEnumerable<Guid> deviceUuids, CancellationToken cancellationToken)
        {
            // Goes through the expression overload, so all rows are loaded and then narrowed to
            // the given devices.
            return LoadAllAsync(x => deviceUuids.Contains(x.DeviceUuid), cancellationToken);
        }

        public Task<List<ActionEntity>> LoadAllActionsAsync(string actionType, string metaData, IEnumerable<Guid> deviceUuids, CancellationToken cancellationToken)
        {
            // A null metaData drops the metadata condition, while actionType is always compared by
            // exact string equality; for example ("Install", null, devices) returns every
            // "Install" action on those devices whatever its metadata.
            return LoadAllAsync(x => x.ActionType == actionType && (metaData == null || x.MetaData == metaData) && deviceUuids.Contains(x.DeviceUuid), cancellationToken);
        }

        public Task<List<ActionEntity>> LoadAllActionsAsync(int retentionPeriodInDays, int retentionPeriodInDaysForFailedOrProcessedActions, int batchSize, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<List<UnifiedActionEntity>> QueryActionsByFilterCriteriaAsync(IEnumerable<ActionsQueryRequest> actionQueries, Guid tenantUuid, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<List<ActionStatusUpdateResult>> UpdateActionsStatusV2ByCriteriaAsync(Guid tenantUuid, BulkActionStatusUpdateRequest request, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }
 
        public Task<(List<ActionStatusUpdateResult>, List<AdminActionUpdateStatusResult>)> UpdateActionsStatusV2Async(Guid tenantUuid, ActionStatusUpdateRequest request, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<int> PurgeDuplicateStaleActionsAsync(IEnumerable<QueryFilterAttributeModel> queryFilterAttributes, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }
    }
}
