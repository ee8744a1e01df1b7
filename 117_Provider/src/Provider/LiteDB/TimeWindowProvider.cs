/*
 * Maps device time windows between their domain shapes and stored entities. Each operation opens
 * and disposes its own storage context from the database context. Entities are keyed by the string
 * form of a Guid, so every lookup first turns Guids into strings with Guid.ToString before
 * comparing them with the stored Uuid. Saving reads the matching entities once, updates those that
 * already exist and inserts the rest. Reads convert entities back through the ToDeviceTimeWindow
 * and ToTimeWindowModel mappings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.TimeWindow.Repositories;
using Core.Model;
using Storage.Common;

namespace Provider.LiteDB
{
    /// <summary>
    /// Time Window Provider for LiteDb.
    /// </summary>
    /// <seealso cref="LanvaRen.UEM.TimeWindow.Repositories.ITimeWindowRepository" />
    public class TimeWindowProvider : ITimeWindowRepository
    {
        private readonly IDbContext dbContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeWindowProvider"/> class.
        /// </summary>
        /// <param name="dbContext">The database context.</param>
        public TimeWindowProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        /// <inheritdoc/>
        public async Task DeleteAsync(ICollection<Guid> uuids)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Uuids are compared as strings, so stored values must match Guid.ToString's
                // default lowercase hyphenated form. A Guid with no stored entity is skipped
                // without error, and an empty input deletes nothing.
                var ids = uuids.Select(o => { return o.ToString(); }).ToList();
                var entities = (await storageContext.TimeWindowRepository.GetManyAsync(t => ids.Contains(t.Uuid))).ToList();
                await storageContext.TimeWindowRepository.DeleteManyAsync(entities);
            }
        }

        /// <inheritdoc/>
        public async Task<ICollection<DeviceTimeWindow>> GetAllAsync()
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var timeWindows = await storageContext.TimeWindowRepository.GetAllAsync();
                // The result is a materialized list, so it stays usable after the storage context
                // is disposed at the end of the using block.
                return timeWindows.Select(t => { return t.ToDeviceTimeWindow(); }).ToList();
            }
        }

        /// <inheritdoc/>
        public async Task<ICollection<LanvaRen.UEM.TimeWindow.Entities.TimeWindow>> GetByTypeAsync(TimeWindowType timeWindowType)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // The enum is matched by its member name, as ToString returns it, against the
                // stored Type string.
                var timeWindowTypeString = timeWindowType.ToString();
                var entities = await storageContext.TimeWindowRepository.GetManyAsync(t => t.Type == timeWindowTypeString);
                return entities.Select(e => { return e.ToTimeWindowModel(); }).ToList();
            }
        }

        /// <inheritdoc/>
        public async Task SaveAsync(ICollection<DeviceTimeWindow> timeWindows)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var timeWindowUuids = timeWindows.Select(s => s.TimeWindowUuid.ToString());
                // This list is read once before any write, so both filters below classify each
                // input against the stored state as it was when the save began.
                var existingTimeWindowEntities = (await storageContext.TimeWindowRepository.GetManyAsync(s => timeWindowUuids.Contains(s.Uuid))).ToList();

                // Find new time widows that need to be inserted
                var newTimeWindows = timeWindows.Where(ss => existingTimeWindowEntities.All(s => s.Uuid != ss.TimeWindowUuid.ToString()));
                
                // Time Windows that have been passed with the same Uuid will need to be updated instead of inserted
                var updatedTimeWindows = timeWindows.Where(ss => existingTimeWindowEntities.Any(s => s.Uuid == ss.TimeWindowUuid.ToString()));

                // Updates run before inserts, and each update or insert is awaited separately, one
                // repository call per time window.
                foreach (var updatedTimeWindow in updatedTimeWindows)
                {
                    // Single throws if more than one stored entity carries this Uuid.
                    var existingEntityToUpdate = existingTimeWindowEntities.Single(e => e.Uuid == updatedTimeWindow.TimeWindowUuid.ToString());
                    // The existing entity is changed in place from the domain object and then
                    // written back, keeping its stored identity.
                    updatedTimeWindow.UpdateTimeWindowEntity(existingEntityToUpdate);
                    await storageContext.TimeWindowRepository.UpdateAsync(existingEntityToUpdate);
                }

                foreach (var newTimeWindow in newTimeWindows)
                {
                    var timeWindowEntity = newTimeWindow.ToTimeWindowEntity();
                    await storageContext.TimeWindowRepository.InsertAsync(timeWindowEntity);
                }
            }
        }
    }
}
