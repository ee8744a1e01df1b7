using System;
using System.Threading;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities
{
    /// <summary>
    /// Base of the disposable SDK objects: runs <see cref="OnDispose"/> once, whatever the number of Dispose calls.
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        private int disposed;

        /// <summary>
        /// Dispose the object.
        /// </summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref disposed, 1) != 0)
                return;
            OnDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called once when the object is disposed; overrides release what they own and call the base.
        /// </summary>
        protected virtual void OnDispose()
        {
            // The base holds nothing to release.
        }
    }
}
