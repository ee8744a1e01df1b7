/*
 * Implements the queue on top of the persistence store. Publish and CommitOneMessage pass straight
 * through. Poll turns the store's one-shot fetch into a wait by sleeping and retrying until a
 * message appears or the token is cancelled.
 */
namespace LanvaRen.UEM.Messaging.DbPersistentQueue
{
    using System;
    using System.Threading;

    public class QueueOperations<TMessage> : IQueueOperations<TMessage>
        where TMessage : IMessage
    {
        private readonly IMessagePersistence<TMessage> messagePersistence;

        public QueueOperations(IMessagePersistence<TMessage> messagePersistence)
        {
            this.messagePersistence = messagePersistence;
        }

        public TMessage Poll(string topicName, string subscriberId, TimeSpan pollInterval, CancellationToken token)
        {
            var sleepInterval = TimeSpan.FromSeconds(2);

            // A zero interval, which is also the default value, keeps the two second fallback; any
            // other value replaces it.
            if (pollInterval != TimeSpan.Zero && pollInterval != default(TimeSpan))
            {
                sleepInterval = pollInterval;
            }

            while (!token.IsCancellationRequested)
            {
                // The sleep comes before each fetch, so even a ready message is returned only
                // after one interval, and a cancellation made during the sleep is noticed only
                // when the sleep ends.
                Thread.Sleep(sleepInterval);

                token.ThrowIfCancellationRequested();

                var message = this.messagePersistence.FetchNextMessage(topicName, subscriberId);
                if (message != null)
                {
                    return message;
                }
            }

            // The loop ends only on cancellation, so this throws OperationCanceledException, which
            // Subscriber.ConsumeLoop treats as shutdown.
            token.ThrowIfCancellationRequested();
            return default(TMessage);
        }

        public void CommitOneMessage(string topicName, string subscriberId)
        {
            // No message is passed: the stored offset for this topic and subscriber just moves by
            // one, so it relies on one call per message returned by Poll.
            this.messagePersistence.IncrementOffsetCount(topicName, subscriberId);
        }

        public void Publish(string topicName, TMessage message)
        {
            this.messagePersistence.Add(topicName, message);
        }
    }
}
