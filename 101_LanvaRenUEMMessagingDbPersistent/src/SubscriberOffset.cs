/*
 * Plain record of a stored offset for one subscriber on one topic, with its own numeric Id.
 */
namespace LanvaRen.UEM.Messaging.DbPersistentQueue
{
    public class SubscriberOffset
    {
        public long Id { get; set; }

        public string TopicName { get; set; }

        public string SubscriberId { get; set; }

        public long Offset { get; set; }
    }
}
