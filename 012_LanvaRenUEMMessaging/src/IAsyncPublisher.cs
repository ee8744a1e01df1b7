using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Marker interface for creating async publisher.
    /// </summary>
    /// <typeparam name="TMessage">
    /// Type of the message being <see cref="IPublisher{TMessage}.Publish"/> via the <see cref="IAsyncPublisher{TMessage}"/>.
    /// </typeparam>
    public interface IAsyncPublisherFactory<in TMessage> where TMessage : IMessageBase
    {
        /// <summary>
        /// Returns an <see cref="IAsyncPublisher{TMessage}"/> instance.
        /// </summary>
        /// <returns>
        /// An <see cref="IAsyncPublisher{TMessage}"/> instance.
        /// </returns>
        IAsyncPublisher<TMessage> GetAsyncPublisher();
    }

    /// <summary>
    /// Publishes messages of <typeparamref name="TMessage"/> type to the configured Kafka topic, asynchronously.
    /// </summary>
    /// <typeparam name="TMessage">
    /// Type of the message being <see cref="PublishAsync"/>.
    /// </typeparam>
    public interface IAsyncPublisher<in TMessage> : IDisposable where TMessage : IMessageBase
    {
        /// <summary>
        /// Broadcast tenant message across region.
        /// </summary>
        /// <param name="message">
        /// Message of type <typeparamref name="TMessage"/> to publish.
        /// </param>
        /// <param name="token">
        /// Publish message's cancellation token.
        /// </param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="message"/> is null.
        /// </exception>
        Task BroadcastAsync(TMessage message, CancellationToken token = default);

        /// <summary>
        /// Publishes a message asynchronous with the type <typeparamref name="TMessage"/>.
        /// </summary>
        /// <param name="message">
        /// Message of type <typeparamref name="TMessage"/> to publish.
        /// </param>
        /// <param name="token">
        /// Publish message's cancellation token.
        /// </param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="message"/> is null.
        /// </exception>
        Task PublishAsync(TMessage message, CancellationToken token = default);

        /// <summary>
        /// Publishes bulk messages asynchronously with the type <typeparamref name="TMessage"/>.
        /// </summary>
        /// <param name="messageList">
        /// Message list of type <typeparamref name="TMessage"/> to publish.
        /// </param>
        /// <param name="token">
        /// Publish message's cancellation token.
        /// </param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="messageList"/> is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="messageList"/> is empty.
        /// </exception>
        Task PublishBulkAsync(IReadOnlyList<TMessage> messageList, CancellationToken token = default);
    }
}
