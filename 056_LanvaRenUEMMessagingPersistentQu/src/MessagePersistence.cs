/*
 * Stores and reads JSON-serialized messages per topic, tracking each subscriber's read position by
 * offset. Add numbers a message one past the topic's highest offset. FetchNextMessage returns the
 * message one past a subscriber's offset without moving the offset. IncrementOffsetCount then
 * advances it, so callers fetch, process and increment in that order. Every method holds the
 * LockHelper semaphore for its whole body, shared with MessageOperation when both are given the
 * same LockHelper.
 */
namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB
{
    using System;
    using System.Linq;

    using LanvaRen.UEM.Messaging.DbPersistentQueue;

    using global::System.Text.Json;

    using IMessage = LanvaRen.UEM.Messaging.IMessage;

    public sealed class MessagePersistence<TMessage> : IMessagePersistence<TMessage> where TMessage : IMessage
    {
        private readonly IBaseRepository<Message> messageRepository;
        private readonly IBaseRepository<SubscriberOffset> subscriberOffsetRepository;
        private readonly LockHelper lockHelper;

        public MessagePersistence(
            IBaseRepository<Message> messageRepository,
            IBaseRepository<SubscriberOffset> subscriberOffsetRepository,
            LockHelper lockHelper)
        {
            this.messageRepository = messageRepository;
            this.subscriberOffsetRepository = subscriberOffsetRepository;
            this.lockHelper = lockHelper;
        }

        public void Add(string topicName, TMessage message)
        {
            try
            {
                this.lockHelper.DatabaseHandle.Wait();
                // Highest message offset on the topic, compared case-insensitively. An empty topic
                // gives 0, and a null Get() result gives null.
                var lastMessageOffset = this.messageRepository.Get()
                    ?.Where(x => x.TopicName.Equals(topicName, StringComparison.OrdinalIgnoreCase)).Select(x => x.Offset)
                    .DefaultIfEmpty(0).Max();
                // When no messages remain, for example after cleanup, numbering continues from the
                // highest subscriber offset. A subscriber at 7 makes the new message 8.
                if (!lastMessageOffset.HasValue || lastMessageOffset == 0)
                {
                    var lastSubscriberOffset = this.subscriberOffsetRepository.Get()?
                        .Where(x => x.TopicName.Equals(topicName, StringComparison.OrdinalIgnoreCase)).Select(x => x.Offset)
                        .DefaultIfEmpty(0).Max();
                    if (lastSubscriberOffset.HasValue)
                    {
                        lastMessageOffset = lastSubscriberOffset;
                    }
                }

                // Offset is the previous high plus one, or 1 when nothing exists on the topic.
                // Data holds the message serialized as TMessage, and CreatedOn is in UTC for the
                // cleanup cutoffs.
                var newMessage = new Message
                {
                    Uuid = Guid.NewGuid(),
                    Data = JsonSerializer.Serialize(message),
                    Offset = lastMessageOffset.HasValue && lastMessageOffset != 0 ? lastMessageOffset.Value + 1 : 1,
                    TopicName = topicName,
                    CreatedOn = DateTime.UtcNow
                };
                this.messageRepository.Insert(newMessage);
            }
            finally
            {
                this.lockHelper.DatabaseHandle.Release();
            }
        }

        public long FetchCurrentOffset(string topicName, string subscriberId)
        {
            try
            {
                this.lockHelper.DatabaseHandle.Wait();
                // Returns 0 when the subscriber has no row for this topic.
                return this.subscriberOffsetRepository.Get().FirstOrDefault(
                    x => x.TopicName.Equals(topicName, StringComparison.OrdinalIgnoreCase)
                         && x.SubscriberId.Equals(subscriberId, StringComparison.OrdinalIgnoreCase))?.Offset ?? 0;
            }
            finally
            {
                this.lockHelper.DatabaseHandle.Release();
            }
        }

        public TMessage FetchNextMessage(string topicName, string subscriberId)
        {
            try
            {
                this.lockHelper.DatabaseHandle.Wait();
                var messagesByTopic = this.messageRepository.Get()?.Where(x => x.TopicName.Equals(topicName, StringComparison.OrdinalIgnoreCase));
                // An empty or missing topic returns default without creating a subscriber row.
                if (messagesByTopic == null || !messagesByTopic.Any())
                {
                    return default(TMessage);
                }

                long currentOffset = 0;
                // At most one row may exist per topic and subscriber. SingleOrDefault throws if
                // there are more.
                var subscriberOffset = this.subscriberOffsetRepository.Get()?.SingleOrDefault(
                    x => x.TopicName.Equals(topicName, StringComparison.OrdinalIgnoreCase)
                         && x.SubscriberId.Equals(subscriberId, StringComparison.OrdinalIgnoreCase));
                if (subscriberOffset == null)
                {
                    // A new subscriber starts just before the oldest stored message. With offsets
                    // 4 to 9 stored, 3 is saved and message 4 is returned.
                    currentOffset = messagesByTopic.Min(x => x.Offset) - 1;
                    this.subscriberOffsetRepository.Insert(new SubscriberOffset { Offset = currentOffset, SubscriberId = subscriberId, TopicName = topicName });
                }
                else
                {
                    currentOffset = subscriberOffset.Offset;
                }

                // Returns default when the subscriber has caught up or the next offset is absent.
                var nextMessage = messagesByTopic.FirstOrDefault(x => x.Offset == currentOffset + 1);
                return nextMessage != null ? JsonSerializer.Deserialize<TMessage>(nextMessage.Data) : default(TMessage);
            }
            finally
            {
                this.lockHelper.DatabaseHandle.Release();
            }
        }

        public void IncrementOffsetCount(string topicName, string subscriberId)
        {
            try
            {
                this.lockHelper.DatabaseHandle.Wait();
                var subscriberOffsetToBeUpdated = this.subscriberOffsetRepository.Get().SingleOrDefault(
                    x => x.TopicName.Equals(topicName, StringComparison.OrdinalIgnoreCase)
                         && x.SubscriberId.Equals(subscriberId, StringComparison.OrdinalIgnoreCase));

                if (subscriberOffsetToBeUpdated == null)
                {
                    // Without an existing row, the subscriber starts at offset 1, as if message 1
                    // had been read.
                    var newOffset = new SubscriberOffset { Offset = 1, SubscriberId = subscriberId, TopicName = topicName };
                    this.subscriberOffsetRepository.Insert(newOffset);
                }
                else
                {
                    // Moves forward by exactly one, matching FetchNextMessage's lookup of offset +
                    // 1.
                    subscriberOffsetToBeUpdated.Offset = subscriberOffsetToBeUpdated.Offset + 1;
                    this.subscriberOffsetRepository.Update(subscriberOffsetToBeUpdated);
                }
            }
            finally
            {
                this.lockHelper.DatabaseHandle.Release();
            }
        }
    }
}
