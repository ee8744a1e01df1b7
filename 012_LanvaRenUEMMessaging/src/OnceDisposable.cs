using System;
using System.Threading;

namespace LanvaRen.UEM.Messaging {
    /// <summary>
    /// An <see cref="IDisposable"/> which is guaranteed to invoke an <see cref="Action"/> to release resources only once even if the object got disposed multiple times.
    /// </summary>
    public sealed class OnceDisposable : IDisposable {
        private readonly Action disposeAction;

        private int disposed;

        /// <summary>
        /// Creates a new instance of the <see cref="OnceDisposable"/> class.
        /// </summary>
        /// <param name="disposeAction">The action to run when this is disposed.</param>
        public OnceDisposable(Action disposeAction) => this.disposeAction = disposeAction ?? throw new ArgumentNullException(nameof(disposeAction));

        public void Dispose() {
            // Atomic 0 to 1 swap makes the action run once even under concurrent Dispose calls;
            // later calls do nothing.
            if (Interlocked.CompareExchange(ref disposed, 1, 0) == 0) {
                // An exception here leaves the flag set, so the action is never retried.
                disposeAction();
            }
        }
    }
}
