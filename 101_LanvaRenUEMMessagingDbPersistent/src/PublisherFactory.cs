/*
 * Builds publishers for one configured topic. Each new publisher shares the factory's queue
 * operations and gets its own typed logger.
 */
namespace LanvaRen.UEM.Messaging.DbPersistentQueue
{
    using Microsoft.Extensions.Logging;

    public class PublisherFactory<TMessage> : IPublisherFactory<TMessage>
        where TMessage : IMessageBase
    {
        private readonly string topicName;

        private readonly IQueueOperations<TMessage> queueOperations;

        private readonly ILoggerFactory loggerFactory;

        public PublisherFactory(string topicName, IQueueOperations<TMessage> queueOperations, ILoggerFactory loggerFactory)
        {
            this.topicName = topicName;
            this.queueOperations = queueOperations;
            this.loggerFactory = loggerFactory;

            // The message type is checked once here, so an unsupported TMessage fails when the
            // factory is built rather than on the first publish.
            MessageTypeValidator.ValidateMessageType<TMessage>();
        }

        public IPublisher<TMessage> GetPublisher()
        {
            // The topic is not checked in this class; a null or empty topic makes this call throw
            // from the Publisher constructor.
            return new Publisher<TMessage>(this.topicName, this.queueOperations, this.loggerFactory.CreateLogger<Publisher<TMessage>>());
        }
    }
}
