/*
 * Stores time windows in the agent's local database and implements ITimeWindowRepository for them.
 * Each method opens its own awWindowsAgentProviderDbEntities while holding
 * Helper.AgentDatabaseSemaphore, the lock the other providers here also use, and releases it in
 * finally. Rows are keyed by Uuid as text, so callers' Guids are turned into strings before any
 * comparison. SaveAsync upserts a batch, DeleteAsync and RemoveAlls remove rows, and the two Get
 * methods load rows and map them to DeviceTimeWindow or TimeWindow models in memory.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.TimeWindow.Repositories;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using EvviNo.Hub.Logging;

namespace Provider.SqlLite
{
    public class TimeWindowRepository : ITimeWindowRepository
    {
        private readonly IHelper helper;
        private readonly ILogger<TimeWindowRepository> logger;

        /// <summary>
        /// Uses a logger from the shared Log factory when none is supplied.
        /// </summary>
        public TimeWindowRepository(IHelper helper) : this(helper, Log.CreateLogger<TimeWindowRepository>())
        {
        }

        public TimeWindowRepository(IHelper helper, ILogger<TimeWindowRepository> logger)
        {
            this.helper = helper;
            this.logger = logger;
        }

        public async Task DeleteAsync(ICollection<Guid> uuids)
        {
            // Awaited without capturing the synchronization context; the lock is released in
            // finally on both success and failure.
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // The Guids are compared as strings against Uuid; an empty uuids collection
                    // matches nothing, so SaveChangesAsync has no changes to write.
                    List<TimeWindow> existingEntities =
                        await context.TimeWindows.Where(t => uuids.Select(o => o.ToString()).Contains(t.Uuid))
                            .ToListAsync();
                    context.TimeWindows.RemoveRange(existingEntities);
                    await context.SaveChangesAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<ICollection<DeviceTimeWindow>> GetAllAsync()
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Rows are loaded first and mapped afterwards, so ToDeviceTimeWindow runs on
                    // in-memory objects.
                    return (await context.TimeWindows.ToListAsync())
                        .Select(t => t.ToDeviceTimeWindow())
                        .ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task<ICollection<LanvaRen.UEM.TimeWindow.Entities.TimeWindow>?> GetByTypeAsync(TimeWindowType timeWindowType)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Type is stored as the enum name, so a window matches only when its text
                    // equals timeWindowType.ToString().
                    return (await context.TimeWindows.Where(t => t.Type == timeWindowType.ToString()).ToListAsync())
                        .Select(t => t.ToTimeWindowModel())
                        .ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public async Task SaveAsync(ICollection<DeviceTimeWindow> timeWindows)
        {
            await Helper.AgentDatabaseSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // Used inside the query below, so the database returns only rows whose Uuid
                // appears in the batch.
                IEnumerable<string> timeWindowUuids = timeWindows.Select(s =>
                    s.TimeWindowUuid.ToString());
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    List<TimeWindow> existingTimeWindowEntities = await context.TimeWindows
                        .Where(s => timeWindowUuids.Contains(s.Uuid)).ToListAsync();

                    // The batch is split by Uuid: an item with no loaded row is new, and one with
                    // a matching row is an update. For example, with rows A and B stored and a
                    // batch of B and C, B is updated and C is added. Both filters are lazy but
                    // read only existingTimeWindowEntities, which does not change here.
                    IEnumerable<DeviceTimeWindow> newTimeWindows = timeWindows.Where(ss =>
                        existingTimeWindowEntities.All(s => s.Uuid != ss.TimeWindowUuid.ToString()));
                    IEnumerator<DeviceTimeWindow> updatedTimeWindows = timeWindows.Where(ss =>
                            existingTimeWindowEntities.Any(s => s.Uuid == ss.TimeWindowUuid.ToString()))
                        .GetEnumerator();

                    using (updatedTimeWindows)
                    {
                        while (updatedTimeWindows.MoveNext())
                        {
                            DeviceTimeWindow updatedTimeWindow = updatedTimeWindows.Current;
                            // Single throws if two stored rows share this Uuid.
                            TimeWindow existingTimeWindowEntity = existingTimeWindowEntities.Single(e =>
                                e.Uuid == updatedTimeWindow.TimeWindowUuid.ToString());
                            this.logger.LogInformation("Updating existing Time Window. {@OldTimeWindow}, with {@NewTimeWindow}",
                                existingTimeWindowEntity, updatedTimeWindow);
                            // Changes the tracked entity in place, so the SaveChangesAsync below
                            // writes the update.
                            updatedTimeWindow.UpdateTimeWindowEntity(existingTimeWindowEntity);
                        }
                    }

                    // An item whose Uuid appears twice in the batch and has no stored row is added
                    // twice.
                    foreach (DeviceTimeWindow newTimeWindow in newTimeWindows)
                    {
                        this.logger.LogInformation("Adding new Time Window. {@NewTimeWindow}", newTimeWindow);
                        TimeWindow newEntity = newTimeWindow.ToTimeWindowEntity();
                        context.TimeWindows.Add(newEntity);
                    }

                    // All updates and inserts go out in one SaveChangesAsync call.
                    await context.SaveChangesAsync().ConfigureAwait(false);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public bool RemoveAlls()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var context = new awWindowsAgentProviderDbEntities(this.helper))
                {
                    // Each row is marked for deletion in turn; the result is true when any row was
                    // removed and false on an empty table.
                    var result = context.TimeWindows.Select(pex => pex);

                    foreach (var entity in result)
                    {
                        context.TimeWindows.Remove(entity);
                    }

                    return context.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
