/*
 * Storage contract that QueueOperations builds on: Add stores a message under a topic,
 * FetchNextMessage reads the next one for a subscriber, and IncrementOffsetCount advances that
 * subscriber's offset.
 */
namespace LanvaRen.UEM.Messaging.DbPersistentQueue
{
    public interface IMessagePersistence<TMessage>
        where TMessage : IMessage
    {
        long FetchCurrentOffset(string topicName, string subscriberId);

        TMessage FetchNextMessage(string topicName, string subscriberId);

        void IncrementOffsetCount(string topicName, string subscriberId);

        void Add(string topicName, TMessage message);
    }
}
