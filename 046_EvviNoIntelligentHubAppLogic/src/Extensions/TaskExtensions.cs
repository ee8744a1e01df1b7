using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Limits how many tasks are awaited at once. Tasks that were already started keep running
        /// regardless, so the limit only holds for deferred enumerables.
        /// </summary>
        public static async Task<T[]> WhenAllBatched<T>(this IEnumerable<Task<T>> tasks, int batchSize)
        {
            // The semaphore is disposed only after WhenAll completes, so every release happens
            // before disposal.
            using var semaphore = new SemaphoreSlim(batchSize);
            return await Task.WhenAll(tasks.Select(async task =>
            {
                await semaphore.WaitAsync().ConfigureAwait(false);
                try
                {
                    return await task.ConfigureAwait(false);
                }
                finally
                {
                    semaphore.Release();
                }
            })).ConfigureAwait(false);
        }
    }
}
