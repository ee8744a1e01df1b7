/*
 * Publishes messages to one fixed topic through the shared queue operations. Publish sends one
 * message and wraps any failure in a PublishException that names the message type. PublishBulk
 * calls Publish for each item and collects the failures instead of stopping at the first one.
 */
namespace LanvaRen.UEM.Messaging.DbPersistentQueue
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Extensions.Logging;

    public sealed class Publisher<TMessage> : IPublisher<TMessage>
        where TMessage : IMessageBase
    {
        private readonly string topicName;

        private readonly IQueueOperations<TMessage> queueOperations;

        private readonly ILogger<Publisher<TMessage>> logger;

        public Publisher(string topicName, IQueueOperations<TMessage> queueOperations, ILogger<Publisher<TMessage>> logger)
        {
            // A null or empty topic is rejected here, so Publish never hands one to the queue.
            if (string.IsNullOrEmpty(topicName)) throw new ArgumentNullException(nameof(topicName));

            this.topicName = topicName;
            this.queueOperations = queueOperations;
            this.logger = logger;
        }

        public void Dispose()
        {
        }

        public void Publish(TMessage message)
        {
            try
            {
                // TenantUuid is logged only for messages that implement IMessage; for any other
                // message the placeholder gets null.
                this.logger.LogTrace("Publishing message : {Id}, {TenantUuid}", message.Id, (message as IMessage)?.TenantUuid);
                this.queueOperations.Publish(this.topicName, message);
            }
            catch (Exception ex)
            {
                throw new PublishException(typeof(TMessage), ex);
            }
        }

        /// <summary>
        /// There is no rollback: with three messages where the second fails, the first and third
        /// stay published and, after the loop, one AggregateException is thrown that holds a single
        /// PublishException.
        /// </summary>
        public void PublishBulk(IReadOnlyList<TMessage> messageList)
        {
            this.logger.LogInformation("Publishing Bulk Messages : {Count}", messageList.Count);
            var exceptionList = new List<Exception>(messageList.Count);
            foreach (var message in messageList)
            {
                try
                {
                    this.Publish(message);
                }
                catch (Exception ex)
                {
                    exceptionList.Add(ex);
                }
            }

            if (exceptionList.Count > 0)
            {
                throw new AggregateException(exceptionList);
            }
        }
    }
}
