/*
 * Abstract base for external app installers. Subclasses supply an event key, a recurrence with
 * interval, and the install work. BaseInstallAsync wraps InstallAsync in a static semaphore shared
 * by every subclass, so at most one install started through it runs at a time. Each instance gets
 * its own GUID operation id in brace format, and notification responses do nothing unless a
 * subclass overrides the handler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities.Notification;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps
{
    /// <inheritdoc />
    public abstract class BaseExternalAppInstaller : IExternalAppInstaller
    {
        /// <summary>
        /// Semaphore to ensure one external app processing task at a time.
        /// </summary>
        protected static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1, 1);

        /// <inheritdoc />
        public virtual string OperationId { get; protected set; } = Guid.NewGuid().ToString("B");

        /// <inheritdoc />
        public abstract EventKey EventKey { get; }

        /// <inheritdoc />
        public abstract Task<(Recurrence recurrence, int interval)> GetRecurrenceIntervalAsync();

        /// <inheritdoc />
        public abstract Task InstallAsync();

        /// <inheritdoc />
        public async Task BaseInstallAsync()
        {
            try
            {
                await Semaphore.WaitAsync().ConfigureAwait(false);
                await this.InstallAsync().ConfigureAwait(true);
            }
            finally
            {
                // Release runs even when InstallAsync throws, so one failed install does not block
                // every later install.
                Semaphore.Release();
            }
        }

        /// <inheritdoc />
        public virtual Task HandleNotificationResponseAsync(AppDeferralNotificationResponse notificationResponse)
            => Task.CompletedTask;
    }
}
