// Stand-in for the Windows Runtime async types (Windows.Foundation) that net48 parts name: the
// members they call. Operations here complete at once.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public enum AsyncStatus
    {
        Started = 0,
        Completed = 1,
        Canceled = 2,
        Error = 3,
    }

    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public delegate void AsyncOperationCompletedHandler<TResult>(IAsyncOperation<TResult> asyncInfo, AsyncStatus asyncStatus);

    public delegate void AsyncOperationWithProgressCompletedHandler<TResult, TProgress>(IAsyncOperationWithProgress<TResult, TProgress> asyncInfo, AsyncStatus asyncStatus);

    public delegate void AsyncOperationProgressHandler<TResult, TProgress>(IAsyncOperationWithProgress<TResult, TProgress> asyncInfo, TProgress progressInfo);

    public interface IAsyncOperation<TResult>
    {
        uint Id { get; }

        AsyncOperationCompletedHandler<TResult> Completed { get; set; }

        AsyncStatus Status { get; }

        Exception ErrorCode { get; }

        TResult GetResults();
    }

    public interface IAsyncOperationWithProgress<TResult, TProgress>
    {
        uint Id { get; }

        AsyncOperationWithProgressCompletedHandler<TResult, TProgress> Completed { get; set; }

        AsyncOperationProgressHandler<TResult, TProgress> Progress { get; set; }

        AsyncStatus Status { get; }

        Exception ErrorCode { get; }

        TResult GetResults();

        void Cancel();
    }

    /// <summary>
    /// An operation that is already over; a completion handler set on it runs at once, as on
    /// Windows for a finished operation.
    /// </summary>
    internal sealed class CompletedOperation<TResult, TProgress> : IAsyncOperation<TResult>, IAsyncOperationWithProgress<TResult, TProgress>
    {
        private static int lastId;
        private readonly TResult result;

        public CompletedOperation(TResult result, Exception error = null)
        {
            this.result = result;
            ErrorCode = error;
            Status = error == null ? AsyncStatus.Completed : AsyncStatus.Error;
        }

        public uint Id { get; } = (uint)Interlocked.Increment(ref lastId);

        public AsyncStatus Status { get; }

        public Exception ErrorCode { get; }

        AsyncOperationCompletedHandler<TResult> IAsyncOperation<TResult>.Completed
        {
            get => null;
            set => value?.Invoke(this, Status);
        }

        AsyncOperationWithProgressCompletedHandler<TResult, TProgress> IAsyncOperationWithProgress<TResult, TProgress>.Completed
        {
            get => null;
            set => value?.Invoke(this, Status);
        }

        public AsyncOperationProgressHandler<TResult, TProgress> Progress { get; set; }

        public TResult GetResults() => result;

        // An operation that is over has nothing left to cancel.
        public void Cancel()
        {
        }
    }
}

namespace Windows.Foundation.Collections
{
    public interface IPropertySet : IDictionary<string, object>
    {
    }

    public sealed class PropertySet : Dictionary<string, object>, IPropertySet
    {
    }

    public sealed class ValueSet : Dictionary<string, object>, IPropertySet
    {
    }
}

namespace System
{
    using global::Windows.Foundation;

    /// <summary>
    /// Awaiting and task forms of the Windows Runtime operations.
    /// </summary>
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return source.Status == AsyncStatus.Error
                ? Task.FromException<TResult>(source.ErrorCode)
                : Task.FromResult(source.GetResults());
        }

        /// <summary>
        /// A failed deployment gives its result (with the error in it) rather than throwing.
        /// </summary>
        public static Task<TResult> AsTask<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(source.GetResults());
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source) => source.AsTask().GetAwaiter();

        public static TaskAwaiter<TResult> GetAwaiter<TResult, TProgress>(this IAsyncOperationWithProgress<TResult, TProgress> source) => source.AsTask().GetAwaiter();
    }
}
