/*
 * Awaits a sequence of tasks while keeping at most batchSize of them pending at once. It returns
 * their results in the order the sequence produced them, because WhenAll keeps that order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Extensions
{
    public static class TaskExtensions
    {
        public static async Task<T[]> WhenAllBatched<T>(this IEnumerable<Task<T>> tasks, int batchSize)
        {
            using var semaphore = new SemaphoreSlim(batchSize);
            var awaited = new List<Task<T>>();
            using var enumerator = tasks.GetEnumerator();
            while (true)
            {
                // The slot is taken before MoveNext. With a lazily built sequence, a new task is
                // therefore only created after a running one finishes; for example, a batchSize of
                // 3 keeps three tasks in flight.
                await semaphore.WaitAsync().ConfigureAwait(false);
                if (!enumerator.MoveNext())
                {
                    break;
                }
                awaited.Add(AwaitAndRelease(enumerator.Current));
            }
            // If any task faulted, its exception surfaces here through WhenAll once all the tasks
            // have finished.
            return await Task.WhenAll(awaited).ConfigureAwait(false);

            async Task<T> AwaitAndRelease(Task<T> task)
            {
                try
                {
                    return await task.ConfigureAwait(false);
                }
                finally
                {
                    // Releasing in finally frees the slot even when the task faults or is
                    // cancelled, so the producer loop cannot stall.
                    semaphore.Release();
                }
            }
        }
    }
}
