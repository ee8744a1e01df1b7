/*
 * Adapts an asynchronous observer to the synchronous IObserver interface by blocking on each async
 * callback until it completes. The wrapper's own token is handed to every call. Once that token is
 * cancelled, notifications are dropped without reaching the inner observer. Cancellation
 * exceptions raised during a call are swallowed, and any other exception from the inner observer
 * reaches the synchronous caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Converts an <see cref="IAsyncObserver{T}"/> to <see cref="IObserver{T}"/>.
    /// This type is used internally to support <see cref="IAsyncObservable{T}"/> and related types on older Confluent.Kafka lib versions.
    /// </summary>
    /// <typeparam name="T">Type of value.</typeparam>
    public sealed class AsyncObserverWrapper<T> : IObserver<T>
    {
        private readonly IAsyncObserver<T> inner;
        private readonly CancellationToken token;

        public AsyncObserverWrapper(IAsyncObserver<T> inner, CancellationToken token)
        {
            this.inner = inner;
            this.token = token;
        }

        void IObserver<T>.OnCompleted()
        {
            // Checking here lets a cancelled wrapper drop the notification without scheduling any
            // task.
            if (token.IsCancellationRequested)
            {
                return;
            }

            try
            {
                // Task.Run keeps the async work off the caller's context, and
                // GetAwaiter().GetResult() blocks until it ends, rethrowing a failure unwrapped
                // rather than as AggregateException.
                Task
                    .Run(() => inner.OnCompletedAsync(token), token)
                    .GetAwaiter()
                    .GetResult();
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
        }

        void IObserver<T>.OnError(Exception error)
        {
            if (token.IsCancellationRequested)
            {
                return;
            }

            try
            {
                Task
                    .Run(() => inner.OnErrorAsync(error, token), token)
                    .GetAwaiter()
                    .GetResult();
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
        }

        void IObserver<T>.OnNext(T value)
        {
            if (token.IsCancellationRequested)
            {
                return;
            }

            try
            {
                Task
                    .Run(() => inner.OnNextAsync(value, token), token)
                    .GetAwaiter()
                    .GetResult();
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
        }

        /// <summary>
        /// Reports the wrapped observer's runtime type, not the wrapper's.
        /// </summary>
        public Type GetInnerObserverType() => inner.GetType();
    }
}
