/*
 * Queue contract shared by Publisher and Subscriber: Publish stores a message on a topic, Poll
 * waits for the next message for a subscriber, and CommitOneMessage acknowledges it.
 */
namespace LanvaRen.UEM.Messaging.DbPersistentQueue
{
    using System;
    using System.Threading;

    public interface IQueueOperations<TMessage>
        where TMessage : IMessageBase
    {
        TMessage Poll(string topicName, string subscriberId, TimeSpan pollInterval, CancellationToken token);

        void CommitOneMessage(string topicName, string subscriberId);

        void Publish(string topicName, TMessage message);
    }
}
