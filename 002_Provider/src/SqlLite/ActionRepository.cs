/*
 * Stores and reads action records in a local database table through Entity Framework, converting
 * between the stored row type and ActionEntity. Every public method that touches the database
 * first takes the shared Helper.AgentDatabaseSemaphore, opens a fresh context, and releases the
 * semaphore in a finally block, so database work from these classes runs one call at a time and a
 * failure still frees the lock. Writes match rows by ResourceUuid for updates and by ActionId for
 * deletes. Success means SaveChanges wrote at least one row, so an empty input or no matching row
 * yields false.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;

namespace Provider.SqlLite
{
    public class ActionRepository
    {
        /// <summary>
        /// Handed to every database context this class creates.
        /// </summary>
        private readonly IHelper helper;

        public ActionRepository(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// To Load Action from database with Query parameter
        /// </summary>
        /// <param name="query"></param>
        /// <returns>List of Actions</returns>
        public async Task<IEnumerable<ActionEntity>> LoadAllAsync(Expression<Func<ActionEntity, bool>> query)
        {
            // Awaited, so a caller does not block a thread while another database operation holds
            // the shared semaphore.
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var db = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // ToList loads the whole table first, so the query expression is evaluated in
                    // memory against converted ActionEntity objects rather than translated to SQL.
                    var actions = db.DsmActionStores.ToList().ToActionEntityList().Where(query).ToList();
                    Log.Logger.LogDebug("Action Entities to be returned from database {@Results}", actions);
                    return actions;
                }
            }
            finally
            {
                // Releasing in finally keeps the shared semaphore from staying taken when the
                // query or conversion throws, which would block every later database call.
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public IEnumerable<ActionEntity> LoadAll()
        {
            // Blocking counterpart of LoadAllAsync, with no filter.
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var db = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Rows are materialized by ToList before the context is disposed at the end of
                    // the using block.
                    return db.DsmActionStores.ToList().ToActionEntityList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// To Remove Action from database if present.
        /// </summary>
        /// <param name="actionsList"></param>
        /// <returns>status of deletion operation</returns>
        public async Task<bool> RemoveAllActionsAsync(IEnumerable<long> actionsList)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Contains over the id collection becomes a set-membership query; ids with no
                    // stored row are simply not matched.
                    var actions = dbEntities.DsmActionStores.Where(x => actionsList.Contains(x.ActionId));

                    dbEntities.DsmActionStores.RemoveRange(actions);

                    // SaveChanges returns the number of rows written, so an empty id list or ids
                    // that match nothing return false. Example: removing ids 5 and 9 when only 5
                    // exists deletes one row and returns true.
                    return await Task.FromResult(dbEntities.SaveChanges() > 0).ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
        /// <summary>
        /// To save new action to the database
        /// </summary>
        /// <param name="entities"></param>
        /// <returns>Status of Saving in Database</returns>
        public Task<bool> SaveAsync(IEnumerable<ActionEntity> entities)
        {
            // Saving and updating share one upsert path, so saving an action whose ResourceUuid
            // already exists overwrites that row instead of adding a second.
            return UpdateAsync(entities);
        }

        /// <summary>
        /// Updates existing entity if ResourceUuid match is found, else add new entity.
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public async Task<bool> UpdateAsync(IEnumerable<ActionEntity> entities)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    foreach (var entity in entities)
                    {
                        // The lookup queries the database, not entities added earlier in this
                        // loop, so two inputs carrying the same new ResourceUuid both become new
                        // rows.
                        var actions = context.DsmActionStores.Where(x => x.ResourceUuid == entity.ResourceUuid.ToString()).FirstOrDefault();
                        if (actions == null)
                        {
                            Log.Logger.LogDebug("Adding entity : {@entity}", entity);
                            context.DsmActionStores.Add(entity.ToDsmActionStoreEntity());
                        }
                        else
                        {
                            Log.Logger.LogDebug("Updating entity : {@entity}", entity);
                            // On update only Status, ActionType, LastModifiedOn, Version and
                            // Sources are copied; Target keeps its stored value, unlike in
                            // UpdateActionAsync.
                            actions.Status = entity.ActionStatus.Status.ToString();
                            actions.ActionType = entity.ActionType.ToString();
                            actions.LastModifiedOn = DateTime.UtcNow;
                            actions.Version = entity.Version;
                            actions.Sources = entity.Sources;

                            // Setting Modified marks every column of the tracked row as changed,
                            // so SaveChanges writes the whole row.
                            context.Entry(actions).State = System.Data.Entity.EntityState.Modified;
                        }
                    }
                    // One SaveChanges covers the whole batch; it returns true if any add or update
                    // was written.
                    return await Task.FromResult(context.SaveChanges() > 0).ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<bool> UpdateActionAsync(IEnumerable<ActionEntity> entities)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    foreach (var entity in entities)
                    {
                        // Entities with no stored row for their ResourceUuid are skipped rather
                        // than added.
                        var actions = context.DsmActionStores.Where(x => x.ResourceUuid == entity.ResourceUuid.ToString()).FirstOrDefault();
                        if (actions != null)
                        {
                            Log.Logger.LogDebug("Updating entity : {@entity}", entity);
                            actions.Status = entity.ActionStatus.Status.ToString();
                            actions.ActionType = entity.ActionType.ToString();
                            actions.LastModifiedOn = DateTime.UtcNow;
                            actions.Version = entity.Version;
                            // Copies Target rather than Sources, the converse of UpdateAsync.
                            actions.Target = entity.Target;

                            context.Entry(actions).State = System.Data.Entity.EntityState.Modified;
                        }
                    }
                    // Returns false when none of the entities matched a stored row.
                    return await Task.FromResult(context.SaveChanges() > 0).ConfigureAwait(false);
                }
            }
            finally
            {                
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<bool> UpdateActionStatusAsync(IEnumerable<ActionEntity> entities)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    foreach (var entity in entities)
                    {
                        var actions = context.DsmActionStores.Where(x => x.ResourceUuid == entity.ResourceUuid.ToString()).FirstOrDefault();
                        if (actions != null)
                        {
                            Log.Logger.LogDebug("Updating entity Status : {@entity}", entity);
                            // Only the status and modification time change; every other column
                            // keeps its stored value.
                            actions.Status = entity.ActionStatus.Status.ToString();
                            actions.LastModifiedOn = DateTime.UtcNow;

                            context.Entry(actions).State = System.Data.Entity.EntityState.Modified;
                        }
                    }
                    return await Task.FromResult(context.SaveChanges() > 0).ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Deletes the entities that match the query.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public async Task<bool> DeleteAsync(Expression<Func<ActionEntity, bool>> query)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // The query is written over ActionEntity rather than the stored row type, so
                    // the whole table is converted and filtered in memory.
                    var allEntites = dbEntities.DsmActionStores.ToList().ToActionEntityList();
                    var enititesToDelete = allEntites.Where(query).ToList();
                    var entitiyIds = enititesToDelete.Select(entity => entity.ActionId);
                    // The matching ActionIds then select the same rows from the context for
                    // removal. Example: if the filter matches actions 3 and 7, the rows with
                    // ActionId 3 and 7 are removed and the result is true.
                    var actions = dbEntities.DsmActionStores.Where(x => entitiyIds.Contains(x.ActionId));

                    dbEntities.DsmActionStores.RemoveRange(actions);

                    return await Task.FromResult(dbEntities.SaveChanges() > 0).ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// DeleteAsync
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public Task<bool> DeleteAsync(IEnumerable<ActionEntity> entities)
        {
            // Only the ActionIds of the given entities are used. RemoveAllActionsAsync takes the
            // semaphore itself, so this overload does not take it.
            var entitiyIds = entities.Select(entity => entity.ActionId);
            return RemoveAllActionsAsync(entitiyIds);
        }
    }
}
