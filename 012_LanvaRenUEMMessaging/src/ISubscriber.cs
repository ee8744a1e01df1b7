using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Subscribes messages of <typeparamref name="TMessage"/> type from the configured Kafka topic.
    /// If the auto-commit is enabled, automatically auto-commit failed messages to Dead Letter Queue topic after retry.
    /// </summary>
    /// <typeparam name="TMessage">
    /// Type of the message being subscribed via <see cref="ISubscriber{TMessage}"/>.
    /// </typeparam>
    public interface ISubscriberFactory<TMessage> where TMessage : IMessageBase
    {
        /// <summary>
        /// Returns an <see cref="ISubscriber{TMessage}"/> instance.
        /// </summary>
        /// <returns>
        /// An <see cref="ISubscriber{TMessage}"/> instance.
        /// </returns>
        ISubscriber<TMessage> GetSubscriber();
    }

    /// <summary>
    /// Subscribes messages of <typeparamref name="TMessage"/> type from the configured Kafka topic.
    /// If the auto-commit is enabled, automatically auto-commit failed messages to Dead Letter Queue topic after retry.
    /// </summary>
    /// <typeparam name="TMessage">
    /// Type of the message being subscribed via <see cref="ISubscriber{TMessage}"/>.
    /// </typeparam>
    public interface ISubscriber<TMessage> : IObservable<TMessage>, IBulkObservable<TMessage>, IAsyncObservable<TMessage>, IAsyncBulkObservable<TMessage>, IDisposable where TMessage : IMessageBase
    {
        /// <summary>
        /// Gets the Subscriber identifier.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Commits offsets for the consumer (if auto-commit is not enabled).
        /// Usually applicable for Bulk subscription.
        /// </summary>
        void Commit();

        /// <summary>
        /// Commits offsets for the consumer (if auto-commit is not enabled) for the current message.
        /// Usually applicable for single message subscription.
        /// </summary>
        /// <param name="message">The message to commit.</param>
        void Commit(TMessage message);

        /// <summary>
        /// Commits offsets for the consumer if auto-commit is not enabled;
        /// asynchronous.
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        /// <returns>
        /// asynchronous task is returned.
        /// </returns>
        Task CommitAsync(CancellationToken token = default);

        /// <summary>
        /// Commits the specified <paramref name="message"/> if auto-commit is not enabled;
        /// asynchronous.
        /// </summary>
        /// <param name="message">The message to commit.</param>
        /// <param name="token">Cancellation token.</param>
        Task CommitAsync(TMessage message, CancellationToken token = default);
    }
}
