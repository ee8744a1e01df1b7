/*
 * Repository operations used by CleanupMessages: reading old messages grouped by topic, listing a
 * topic's subscriber offsets and deleting messages by id. Each method waits on the LockHelper
 * semaphore it was given and releases it in finally. Serialization with other classes holding the
 * same LockHelper therefore covers each call separately, not a sequence of calls.
 */
namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using LanvaRen.UEM.Messaging.DbPersistentQueue;

    internal sealed class MessageOperation
    {
        private readonly IBaseRepository<Message> messageRepository;
        private readonly IBaseRepository<SubscriberOffset> subscriberOffsetRepository;
        private readonly LockHelper lockHelper;

        public MessageOperation(
            IBaseRepository<Message> messageRepository,
            IBaseRepository<SubscriberOffset> subscriberOffsetRepository,
            LockHelper lockHelper)
        {
            this.messageRepository = messageRepository;
            this.subscriberOffsetRepository = subscriberOffsetRepository;
            this.lockHelper = lockHelper;
        }

        public void DeleteAllMessages(List<Guid> messagesToBeDeleted)
        {
            try
            {
                this.lockHelper.DatabaseHandle.Wait();
                // A null or empty list returns early, and finally still releases the semaphore.
                if (messagesToBeDeleted == null || messagesToBeDeleted.Count == 0)
                {
                    return;
                }

                // Ids with no stored message are ignored, and Delete is skipped when none match.
                var messagesToDelete = this.messageRepository.Get().Where(x => messagesToBeDeleted.Contains(x.Uuid)).ToList();
                if (messagesToDelete.Any())
                {
                    this.messageRepository.Delete(messagesToDelete);
                }
            }
            finally
            {
                this.lockHelper.DatabaseHandle.Release();
            }
        }

        public IReadOnlyCollection<SubscriberOffset> FetchAllSubscribers(string topicName)
        {
            try
            {
                this.lockHelper.DatabaseHandle.Wait();
                // Topic names match case-insensitively. The list is built while the lock is held,
                // so callers enumerate a snapshot after it is released.
                return this.subscriberOffsetRepository.Get()
                    .Where(x => x.TopicName.Equals(topicName, StringComparison.OrdinalIgnoreCase)).ToList()
                    .AsReadOnly();
            }
            finally
            {
                this.lockHelper.DatabaseHandle.Release();
            }
        }

        public Dictionary<string, IEnumerable<Message>> FetchMessagesOlderThan24Hours()
        {
            try
            {
                this.lockHelper.DatabaseHandle.Wait();
                // Uses a UTC cutoff of one day. GroupBy compares topic names case-sensitively, so
                // "Orders" and "orders" become separate keys, each taken from the group's first
                // message.
                return this.messageRepository.Get().Where(x => x.CreatedOn < DateTime.UtcNow.AddDays(-1)).GroupBy(m => m.TopicName).Select(l => l.Select(x => x)).ToDictionary(x => x.First().TopicName);
            }
            finally
            {
                this.lockHelper.DatabaseHandle.Release();
            }
        }
    }
}
