using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Provides a mechanism for receiving push-based notifications asynchronously.
    /// The callback method may be awaited.
    /// </summary>
    /// <typeparam name="T">
    /// Type of values being observed.
    /// </typeparam>
    public interface IAsyncObserver<in T>
    {
        /// <summary>
        /// Observer ID with which the observable pipeline is configured.
        /// </summary>
        string ObservablePipelineIdTag { get; }

        /// <summary>
        /// Provides the observer with new data.
        /// </summary>
        /// <param name="value">In-coming value.</param>
        /// <param name="token">Cancellation token.</param>
        /// <returns>A <see cref="Task"/> representing the ongoing operation.</returns>
        Task OnNextAsync(T value, CancellationToken token = default);

        /// <summary>
        /// Notifies the observer that the provider has experienced an error condition.
        /// </summary>
        /// <param name="error">An object that provides additional information about the error.</param>
        /// <param name="token">Cancellation token.</param>
        /// <returns>A <see cref="Task"/> representing the ongoing operation.</returns>
        Task OnErrorAsync(Exception error, CancellationToken token = default);

        /// <summary>
        /// Notifies the observer that the provider has finished sending push-based notifications.
        /// </summary>
        /// <param name="token">Cancellation token.</param>
        /// <returns>A <see cref="Task"/> representing the ongoing operation.</returns>
        Task OnCompletedAsync(CancellationToken token = default);
    }
}
