using System;
using System.Collections.Generic;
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
    /// <typeparam name="TPartitionOffset">
    /// TPartitionOffset is either TopicPartitionOffset for cluster mode or Offset for simple mode.
    /// </typeparam>
    public interface IAsyncSubscriber<out TMessage, out TPartitionOffset> : IAsyncDisposable, ITopic
    where TMessage : IMessageBase
    {
        /// <summary>
        /// Gets the Subscriber identifier.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the current partition offset.
        /// Returned <see cref="IReadOnlyList{TPartitionOffset}"/> is ordered by the partition number.
        /// </summary>
        IReadOnlyCollection<TPartitionOffset> CommittedOffset { get; }

        /// <summary>
        /// Subscribes an <see cref="IObserver{T}"/> to receive messages of type <typeparamref name="TMessage"/> or generic <see cref="IMessage"/>.
        /// </summary>
        /// <param name="observer">The observer receiving the messages.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>An <see cref="IAsyncDisposable"/> allowing to unsubscribe.</returns>
        Task<IAsyncDisposable> SubscribeAsync(IAsyncObserver<TMessage> observer, CancellationToken cancellationToken = default);

        /// <summary>
        /// Begins committing the subscriber's current offsets. If auto-commit is not enabled on the subscriber, <see cref="CommitOffsets"/> method must be manually
        /// called to commit the offsets. This method allows processing a list of messages from <see cref="ISubscriber{TMessage}"/>
        /// bulk-subscribe methods and simply call <see cref="BeginCommitOffsets"/> to commit the offsets. If auto-commit is not enabled on the subscriber, <see cref="CommitOffsets()"/> method 
        /// must be manually called to commit the offsets.
        /// </summary>
        void BeginCommitOffsets();

        /// <summary>
        /// Returns the offsets committed by this subscriber by synchronously committing offsets.
        /// </summary>
        /// <returns>
        /// Returned <see cref="IReadOnlyList{TPartitionOffset}"/> instance is ordered by the partition number.
        /// </returns>
        /// <exception cref="SubscribeException">
        /// The operation failed for some reason other than the request was canceled.
        /// </exception>
        /// <exception cref="OperationCanceledException">
        /// The operation was canceled.
        /// </exception>
        IReadOnlyCollection<TPartitionOffset> CommitOffsets();
    }
}
