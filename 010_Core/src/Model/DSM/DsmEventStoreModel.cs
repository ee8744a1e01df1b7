/*
 * LiteDB document for a stored event; BsonId makes the long Id its document key.
 */
using System;
using LiteDB;

namespace Core.Model.DSM
{
    public class DsmEventStoreModel
    {
        [BsonId]
        public long Id { get; set; }
        public string EventType { get; set; }
        public string EventData { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
