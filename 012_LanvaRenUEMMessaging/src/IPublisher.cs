using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Marker interface for creating publisher.
    /// </summary>
    /// <typeparam name="TMessage">
    /// Type of the message being <see cref="IPublisher{TMessage}.Publish"/> via the <see cref="IPublisher{TMessage}"/>.
    /// </typeparam>
    public interface IPublisherFactory<in TMessage> where TMessage : IMessageBase
    {
        /// <summary>
        /// Returns an <see cref="IPublisher{TMessage}"/> instance.
        /// </summary>
        /// <returns>
        /// An <see cref="IPublisher{TMessage}"/> instance.
        /// </returns>
        IPublisher<TMessage> GetPublisher();
    }

    /// <summary>
    /// Publishes messages of <typeparamref name="TMessage"/> type to the configured Kafka topic.
    /// </summary>
    /// <typeparam name="TMessage">
    /// Type of the message being <see cref="Publish"/>.
    /// </typeparam>
    public interface IPublisher<in TMessage> : IDisposable where TMessage : IMessageBase
    {
        /// <summary>
        /// Publishes a message with the type <typeparamref name="TMessage"/>.
        /// </summary>
        /// <param name="message">
        /// Message of type <typeparamref name="TMessage"/> to publish.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="message"/> is null.
        /// </exception>
        void Publish(TMessage message);

        /// <summary>
        /// Publishes bulk messages synchronously with the type <typeparamref name="TMessage"/>.
        /// </summary>
        /// <param name="messageList">
        /// Message list of type <typeparamref name="TMessage"/> to publish.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="messageList"/> is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="messageList"/> is empty.
        /// </exception>
        void PublishBulk(IReadOnlyList<TMessage> messageList);
    }
}
