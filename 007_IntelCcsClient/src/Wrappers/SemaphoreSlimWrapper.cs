/*
 * Puts a SemaphoreSlim behind an interface, and every call forwards to it directly. Release
 * returns the count from before the release. Releasing past maxCount throws
 * SemaphoreFullException. The semaphore must not be used after Dispose.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Intel.Ccs.Client.Wrappers
{
    internal sealed class SemaphoreSlimWrapper :
        ISemaphoreSlimWrapper,
        IDisposable
    {
        private readonly SemaphoreSlim _semaphoreSlim;
        public SemaphoreSlimWrapper(int initialCount, int maxCount)
        {
            _semaphoreSlim = new SemaphoreSlim(initialCount, maxCount);
        }

        public Task WaitAsync(CancellationToken cancellationToken)
        {
            return _semaphoreSlim.WaitAsync(cancellationToken);
        }

        public void Wait(CancellationToken cancellationToken)
        {
            _semaphoreSlim.Wait(cancellationToken);
        }

        public int Release()
        {
           return _semaphoreSlim.Release();
        }

        public void Dispose()
        {
            _semaphoreSlim.Dispose();
        }
    }
}
