/*
 * Holds one serialized event as a LiteDB document, with Id as the document key. By default it gets
 * a new Guid and the current UTC time.
 */
using LiteDB;
using System;

namespace VELVEREN.Win32.Utilities.DeviceEventPublisher
{
    public class DeviceEventStoreEntity
    {
        [BsonId]
        public Guid Id { get; set; } = Guid.NewGuid();
        public string EventType { get; set; }
        public string EventPayload { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    }
}
