/*
 * Queued device action keyed by ActionId, with its payload, status, user, attempt count against
 * MaxRetry, retry Interval and the time it last ran.
 */
using System;
using LiteDB;


namespace Core.Model
{
    public partial class DeviceActionQueueModel
    {
        [BsonId]
        public string ActionId { get; set; }

        public string ActionType { get; set; }

        public string Payload { get; set; }

        public int MaxRetry { get; set; }

        public string Status { get; set; }

        public int AttemptCount { get; set; }

        public string UserId { get; set; }

        public DateTime? LastExecutionTime { get; set; }

        public int Interval { get; set; }
    }
}
