using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using Core.Model.DSM;

namespace Core.Provider.DSM
{
    /// <summary>
    /// Provider for DsmEventStoreModel
    /// </summary>
    public interface IDsmEventStoreProvider
    {
        /// <summary>
        /// Save the collection of events to the database
        /// </summary>
        /// <param name="dsmEvents">A list of DSM events</param>
        /// <returns>
        /// Returns true on success;
        /// False otherwise
        /// </returns>
        Task<bool> SaveEventsAsync(IEnumerable<DsmEventStoreModel> dsmEvents);

        /// <summary>
        /// Load events of a specific type
        /// </summary>
        /// <param name="eventType">Matches the event type on an event</param>
        /// <returns>
        /// Returns DsmEventStoreModel collection.
        /// </returns>
        Task<IEnumerable<DsmEventStoreModel>> GetAllEventsAsync(string eventType);

        /// <summary>
        /// Delete collection of events
        /// </summary>
        /// <param name="dsmEvents">A list of DSM events to delete</param>
        /// <returns>
        /// Returns true on success;
        /// False otherwise
        /// </returns>
        Task<bool> DeleteEventsAsync(IEnumerable<DsmEventStoreModel> dsmEvents);

        /// <summary>
        /// Upsert the collection of filtered incoming event logs.
        /// </summary>
        /// <param name="eventDictionaryToUpdateOrDelete">A dictionary of database id as key and a list of event logs as values to be purged or upserted in the database</param>
        /// <returns>
        /// Returns true on success;
        /// False otherwise
        /// </returns>
        Task<bool> UpdateOrDeleteEventsAsync(Dictionary<long, List<EventLog>> eventDictionaryToUpdateOrDelete);
    }
}
