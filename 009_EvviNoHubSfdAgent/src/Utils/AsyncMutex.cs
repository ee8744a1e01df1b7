using System;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.SfdAgent.Utils
{
    /// <summary>
    /// A named system mutex that async code can hold across awaits. A mutex belongs to the thread that took it, so
    /// one dedicated thread takes it, holds it until the holder disposes of this object, and releases it.
    /// </summary>
    public sealed class AsyncMutex : IAsyncDisposable
    {
        private readonly string name;
        private readonly ManualResetEventSlim release = new ManualResetEventSlim();
        private Task holder;

        public AsyncMutex(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Completes once the mutex is held; cancelled while still waiting for it, it is not taken.
        /// </summary>
        public Task AcquireAsync(CancellationToken cancellationToken = default)
        {
            var acquired = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            holder = Task.Factory.StartNew(() =>
            {
                using (var mutex = new Mutex(false, name))
                {
                    try
                    {
                        if (WaitHandle.WaitAny(new[] { mutex, cancellationToken.WaitHandle }) != 0)
                        {
                            acquired.TrySetCanceled(cancellationToken);
                            return;
                        }
                    }
                    catch (AbandonedMutexException)
                    {
                        // The previous holder ended without releasing it: the mutex is ours now.
                    }
                    catch (Exception e)
                    {
                        acquired.TrySetException(e);
                        return;
                    }

                    acquired.TrySetResult(true);
                    release.Wait();
                    mutex.ReleaseMutex();
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);

            return acquired.Task;
        }

        public async ValueTask DisposeAsync()
        {
            release.Set();
            if (holder != null)
            {
                await holder.ConfigureAwait(false);
            }

            release.Dispose();
        }
    }
}
