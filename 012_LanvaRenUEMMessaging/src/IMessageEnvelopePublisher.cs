using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Async publisher for <see cref="IMessageEnvelope{TKey,TMessage}"/>
    /// </summary>
    /// <typeparam name="TKey"> Message key type</typeparam>
    /// <typeparam name="TMessage"> Message value type</typeparam>
    public interface IMessageEnvelopePublisherFactory<TKey, TMessage>
    {
        /// <summary>
        /// Returns an <see cref="IMessageEnvelopePublisher{TKey,TMessage}"/> instance.
        /// </summary>
        /// <returns>An <see cref="IMessageEnvelopePublisher{TKey,TMessage}"/> instance.</returns>
        IMessageEnvelopePublisher<TKey, TMessage> GetPublisher();
    }
    /// <summary>
    /// Asynchronous publisher for  <see cref="IMessageEnvelope{TKey,TMessage}"/>.
    /// </summary>
    /// <typeparam name="TKey"> Publisher message key type.</typeparam>
    /// <typeparam name="TMessage"> Publisher message value type</typeparam>
    public interface IMessageEnvelopePublisher<TKey, TMessage> : IDisposable
    {
        /// <summary>
        /// Publishes envelope list to target topic only with each message's designated <see cref="IMessageEnvelope{TKey,TMessage}.GetHeaders"/> and <see cref="IMessageEnvelope{TKey,TMessage}.Timestamp"/>
        /// </summary>
        /// <param name="messageList"> Message with target partition key, message headers and message value list to publish to kafka</param>
        /// <param name="token">The cancellation token</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="messageList"/> is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="messageList"/> is empty.
        /// </exception>
        /// <returns> task object representing the asynchronous operation.</returns>
        Task PublishBulkAsync(IReadOnlyList<IMessageEnvelope<TKey, TMessage>> messageList, CancellationToken token = default);
    }
}
