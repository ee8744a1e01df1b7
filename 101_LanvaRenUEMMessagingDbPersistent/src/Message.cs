/*
 * Plain record of one stored message: its identifier, string payload, topic name, creation time
 * and Offset.
 */
namespace LanvaRen.UEM.Messaging.DbPersistentQueue
{
    using System;

    public class Message
    {
        public Guid Uuid { get; set; }

        public string Data { get; set; }

        public string TopicName { get; set; }

        public DateTime CreatedOn { get; set; }

        public long Offset { get; set; }
    }
}
