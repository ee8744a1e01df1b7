using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// An <see cref="IAsyncDisposable"/> which is guaranteed to invoke a <see cref="Func{Task}"/> to release resources only once even if the object got disposed multiple times.
    /// </summary>
    public sealed class AsyncOnceDisposable : IAsyncDisposable
    {
        private readonly Func<ValueTask> disposeAction;
        private int disposed;

        /// <summary>
        /// Creates a new instance of the <see cref="AsyncOnceDisposable"/> class.
        /// </summary>
        /// <param name="disposeAction">The action to run when this is disposed.</param>
        public AsyncOnceDisposable(Func<ValueTask> disposeAction) => this.disposeAction = disposeAction ?? throw new ArgumentNullException(nameof(disposeAction));

        /// <summary>
        /// Creates a new instance of the <see cref="AsyncOnceDisposable"/> class.
        /// </summary>
        /// <param name="disposeAction">The action to run when this is disposed.</param>
        public AsyncOnceDisposable(Func<Task> disposeAction) : this(disposeAction is null
            ? default(Func<ValueTask>)
            : async () => await disposeAction.Invoke().ConfigureAwait(false)
        )
        {
        }

        public async ValueTask DisposeAsync()
        {
            // Only the first caller swaps 0 to 1 and runs the action; concurrent or repeated calls
            // return at once without waiting for it to finish.
            if (Interlocked.CompareExchange(ref disposed, 1, 0) == 0)
            {
                // If the action throws, the flag stays set, so a later dispose does not retry it.
                await disposeAction.Invoke().ConfigureAwait(false);
            }
        }
    }
}
