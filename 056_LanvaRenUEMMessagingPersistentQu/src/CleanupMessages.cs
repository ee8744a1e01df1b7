/*
 * Deletes stored queue messages in one pass. For each topic with messages more than a day old, it
 * marks those every subscriber has already read, and also any older than 30 days whatever the
 * subscribers' state. It then sends all marked ids to MessageOperation in a single delete.
 */
namespace LanvaRen.UEM.Messaging.PersistentQueueLiteDB
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using LanvaRen.UEM.Messaging.DbPersistentQueue;

    internal sealed class CleanupMessages : ICleanupMessages
    {
        private readonly MessageOperation messageOperationRepository;

        public CleanupMessages(
            MessageOperation messageOperationRepository)
        {
            this.messageOperationRepository = messageOperationRepository;
        }

        public void Clean()
        {
            var messagesToBeDeleted = new List<Guid>();
            var topicMessages = this.messageOperationRepository.FetchMessagesOlderThan24Hours();
            foreach (var topicMessage in topicMessages)
            {
                var subscribersByTopic = this.messageOperationRepository.FetchAllSubscribers(topicMessage.Key);
                if (subscribersByTopic.Count > 0)
                {
                    // A subscriber offset holds the last offset it read, so offsets up to the
                    // minimum have been read by all subscribers. For example, subscribers at 5 and
                    // 8 with old messages 3 to 7 mark 3, 4 and 5.
                    var lowestOffset = subscribersByTopic.Min(x => x.Offset);
                    messagesToBeDeleted.AddRange(topicMessage.Value?.Where(x => x.Offset <= lowestOffset).Select(g => g.Uuid));
                }

                // Topics with no subscribers are pruned only by this 30-day rule. Contains keeps
                // ids that are already marked from being added twice.
                var olderMessages = topicMessage.Value.Where(x => x.CreatedOn < DateTime.Now.AddDays(-30));
                messagesToBeDeleted.AddRange(
                    olderMessages.Where(m => !messagesToBeDeleted.Contains(m.Uuid))
                        .Select(m => m.Uuid));
            }

            if (messagesToBeDeleted.Count > 0)
            {
                this.messageOperationRepository.DeleteAllMessages(messagesToBeDeleted);
            }
        }
    }
}
