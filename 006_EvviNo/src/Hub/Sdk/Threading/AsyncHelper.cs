namespace EvviNo.Hub.Sdk.Threading
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Helper to convert asynchronous code into synchronous code.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class AsyncHelper
    {
        /// <summary>
        /// Runs work on the default thread pool scheduler, so the wrapped code does not resume on
        /// the caller's synchronization context, which could deadlock a blocking wait.
        /// </summary>
        private static readonly TaskFactory TaskFactory =
            new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);

        /// <summary>
        /// Wraps asynchronous code and gets the result synchronously.
        /// </summary>
        /// <typeparam name="TResult">The returned result type.</typeparam>
        /// <param name="func">The method to wrap and execute.</param>
        /// <returns>The result of the originally asynchronous method.</returns>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // Unwrap waits on the inner task, not just its start; GetResult rethrows the original
            // exception instead of an AggregateException.
            return TaskFactory
                .StartNew(() => func())
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }

        /// <summary>
        /// Wraps asynchronous code and synchronously waits for completion.
        /// </summary>
        /// <param name="func">The method to wrap and execute.</param>
        public static void RunSync(Func<Task> func)
        {
            TaskFactory
                .StartNew(func)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }
    }
}
