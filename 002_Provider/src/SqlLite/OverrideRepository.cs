/*
 * Persists LanvaRen.UEM.DesiredStateManagement.Entity.Override objects in the Overrides table,
 * converting with ToOverrideModel and ToOverrideEntity. Caller-supplied filter expressions are
 * applied in memory: the whole table is loaded, converted to models and filtered through
 * AsQueryable, so the expression is evaluated against model properties rather than translated to
 * SQL. Writes wait on the shared Helper.AgentDatabaseSemaphore, open a context per call and
 * release the semaphore in finally. Rows are found by the model's OverrideId against the entity
 * Id, or by the resource, device, user and source match in UpdateStatusAsync.
 */
namespace Provider.SqlLite
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    using VELVEREN.Win32.Utilities.GenericHelper;

    using LanvaRen.UEM.DesiredStateManagement.Entity;

    using Provider.Helpers;
    using Helper = Provider.Helpers.Helper;

    public class OverrideRepository
    {
        private readonly IHelper helper;

        public OverrideRepository(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// Reads and filters without waiting on the semaphore, then passes the filtered models to
        /// the overload below, which waits on it for the delete itself.
        /// </summary>
        public async Task<bool> DeleteAsync(Expression<Func<LanvaRen.UEM.DesiredStateManagement.Entity.Override, bool>> query)
        {
            using (var context = new awWindowsAgentProviderDbEntities(this.helper))
            {
                var appliedOverrides = context.Overrides.ToList().Select(x => x.ToOverrideModel()).AsQueryable().Where(query);
                return await this.DeleteAsync(appliedOverrides).ConfigureAwait(false);
            }
        }

        public async Task<bool> DeleteAsync(IEnumerable<LanvaRen.UEM.DesiredStateManagement.Entity.Override> entities)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            
            try
            {               
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // The ids are taken from the models and matched against entity Id. An empty
                    // input matches no rows, so SaveChangesAsync reports 0 and false is returned.
                    var overrideIds = entities.Select(x => x.OverrideId);
                    var overridesToBeDeleted = context.Overrides.Where(x => overrideIds.Contains(x.Id));
                    context.Overrides.RemoveRange(overridesToBeDeleted);
                    return await context.SaveChangesAsync() > 0;
                }
            }
            finally
            {   
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<IEnumerable<LanvaRen.UEM.DesiredStateManagement.Entity.Override>> LoadAllAsync(Expression<Func<LanvaRen.UEM.DesiredStateManagement.Entity.Override, bool>> query)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // The result is a deferred sequence over the already loaded list, so the
                    // conversion and the filter run again each time the caller enumerates it.
                    var overrides = context.Overrides.ToList().Select(x => x.ToOverrideModel()).AsQueryable().Where(query);
                    return await Task.FromResult(overrides).ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public IEnumerable<LanvaRen.UEM.DesiredStateManagement.Entity.Override> LoadAll()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // The second ToList forces the conversion now, so the caller receives a
                    // finished list of models rather than a deferred sequence.
                    return context.Overrides.ToList().Select(x => x.ToOverrideModel()).ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Inserts every item as a new row in one SaveChangesAsync call. It does not look for
        /// existing rows; UpdateAsync handles changes to stored rows.
        /// </summary>
        public async Task<bool> SaveAsync(IEnumerable<LanvaRen.UEM.DesiredStateManagement.Entity.Override> entities)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {                
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {                    
                    var toBeInserted = entities.Select(x => x.ToOverrideEntity()).ToList();
                    context.Overrides.AddRange(toBeInserted);
                    return await context.SaveChangesAsync() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<bool> DeleleteAllAsync()
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {                    
                    // Loads every row so RemoveRange can track each deletion; an empty table
                    // yields false.
                    var allItems = context.Overrides.ToList();
                    context.Overrides.RemoveRange(allItems);                    
                    return await context.SaveChangesAsync() > 0;
                    
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<bool> UpdateAsync(IEnumerable<LanvaRen.UEM.DesiredStateManagement.Entity.Override> entities)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {                    
                    foreach (var entity in entities)
                    {
                        // Looks up each item by OverrideId and skips items with no stored row.
                        // UpdateOverride changes the tracked entity, so the single
                        // SaveChangesAsync below writes all updates together.
                        var override_entity = context.Overrides.FirstOrDefault(x => x.Id == entity.OverrideId);
                        if (override_entity != null)
                        {
                            override_entity.UpdateOverride(entity);
                        }
                    }

                    return await context.SaveChangesAsync() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<bool> UpdateStatusAsync(IEnumerable<LanvaRen.UEM.DesiredStateManagement.Entity.Override> entities, OverrideStatus newStatus)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    foreach (var entity in entities)
                    {
                        // The stored columns hold these identifiers as text, so each is converted
                        // with ToString before being compared.
                        var resourceUuid = entity.ResourceUuid.ToString();
                        var deviceUuid = entity.DeviceUuid.ToString();
                        var userUuid = entity.UserUuid.ToString();
                        // Only the first matching row per item changes. Rows with null SourceInfo
                        // are excluded before Contains, which is a substring test, so identifier
                        // "ab" also matches stored text containing "abc".
                        var override_entity = context.Overrides.FirstOrDefault(x => x.ResourceUuid == resourceUuid && x.DeviceUuid == deviceUuid && x.UserUuid == userUuid && x.Source == entity.Source && x.SourceInfo != null && x.SourceInfo.Contains(entity.SourceInfo.Identifier));
                        if (override_entity != null)
                        {
                            // The status is stored as the enum member's name text.
                            override_entity.Status = newStatus.ToString();
                        }
                    }

                    return await context.SaveChangesAsync().ConfigureAwait(false) > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
