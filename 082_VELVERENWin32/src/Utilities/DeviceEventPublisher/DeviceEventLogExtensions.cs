/*
 * Converts between EventLog objects and stored entities through JSON. Each log is serialized into
 * an entity keyed by the log's own Uuid, and stored payloads are deserialized back into logs,
 * dropping any that cannot be read.
 */
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.DeviceEventPublisher
{
    public static class DeviceEventLogExtensions
    {
        /// <summary>
        /// A payload that throws a JsonException is logged and skipped, so one bad record does not
        /// stop the rest, and null results are filtered out. The query is lazy, so deserializing
        /// and logging run again every time the result is enumerated.
        /// </summary>
        public static IEnumerable<EventLog> ToEventLogs(this IEnumerable<DeviceEventStoreEntity> storedEvents)
        {
            return storedEvents
                .Select(entity =>
                {
                    try
                    {
                        return JsonConvert.DeserializeObject<EventLog>(entity.EventPayload);
                    }
                    catch (JsonException ex)
                    {
                        Log.Logger.LogError(ex, "Failed to deserialize EventPayload: {Payload}", entity.EventPayload);
                        return null;
                    }
                })
                .Where(eventLog => eventLog != null);
        }

        /// <summary>
        /// The Id comes from log.Uuid, so enumerating this lazy result again creates new entity
        /// objects with the same Ids as the ones first saved. CreatedAt is converted to a UTC
        /// DateTime.
        /// </summary>
        public static IEnumerable<DeviceEventStoreEntity> ToDeviceEventStoreEntities(this IEnumerable<EventLog> eventLogs, string eventType)
        {
            return eventLogs.Select(log => new DeviceEventStoreEntity
            {
                Id = log.Uuid,
                EventType = eventType,
                EventPayload = JsonConvert.SerializeObject(log),
                CreatedAt = log.CreatedAt.UtcDateTime
            });
        }
    }
}
