/*
 * Holds the settings for one topic and consumer group and builds a new Subscriber from them on
 * each call. All of these subscribers share the same queue operations.
 */
namespace LanvaRen.UEM.Messaging.DbPersistentQueue
{
    using System;
    using Microsoft.Extensions.Logging;

    public class SubscriberFactory<TMessage> : ISubscriberFactory<TMessage>
        where TMessage : IMessageBase
    {
        private readonly string topicName;

        private readonly string consumerGroupName;

        private readonly IQueueOperations<TMessage> queueOperations;

        private readonly ILoggerFactory loggerFactory;

        private TimeSpan pollInterval;

        public SubscriberFactory(string topicName, string consumerGroupName, TimeSpan pollInterval, IQueueOperations<TMessage> queueOperations, ILoggerFactory loggerFactory)
        {
            this.topicName = topicName;
            this.consumerGroupName = consumerGroupName;
            this.queueOperations = queueOperations;
            this.pollInterval = pollInterval;
            this.loggerFactory = loggerFactory;

            // Checking the message type here makes an unsupported TMessage fail when the factory
            // is created.
            MessageTypeValidator.ValidateMessageType<TMessage>();
        }

        public ISubscriber<TMessage> GetSubscriber()
        {
            // Every subscriber gets the group name as its Id, so all of them pass the same
            // subscriber id to polling and commits; an empty topic or group name throws here, from
            // the Subscriber constructor.
            return new Subscriber<TMessage>(this.topicName, this.consumerGroupName, this.pollInterval, this.queueOperations, this.loggerFactory.CreateLogger<Subscriber<TMessage>>());
        }
    }
}
