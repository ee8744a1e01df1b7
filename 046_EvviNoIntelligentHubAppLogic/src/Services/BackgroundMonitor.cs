using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Base class for background feature monitors.
    /// Monitors control background processes that are needed to implement IntelliHub features like
    ///     - WNS Beacon
    /// </summary>
    public abstract class BackgroundMonitor : IBackgroundMonitorService
    {
        protected readonly IMessenger messenger;
        protected bool disposedValue;

        /// <summary>
        /// Background process handler.
        /// </summary>
        protected IDisposable BackgroundHandler { get; set; }

        /// <summary>
        /// Initializes an instance of the BackgroundMonitor class.
        /// </summary>
        /// <param name="messenger">Instance of the messenger for the intellihub message system.</param>
        protected BackgroundMonitor(IMessenger messenger)
        {
            Validator.ValidateObject(messenger, nameof(messenger));
            this.messenger = messenger;

            // Monitors start and stop through StartMonitor and StopMonitor messages as well as
            // through direct calls.
            this.messenger.Register<BackgroundMonitor, BackgroundProcessingCommandEvent>(this, (obj, backgroundProcessCommand) =>
            {
                ProcessBackgroundStatusChange(backgroundProcessCommand.Value);
            });
        }

        public void Stop()
        {
            // Clearing the handler after disposing it makes Stop safe to repeat and lets a later
            // Start create a new one.
            if (BackgroundHandler != null)
            {
                BackgroundHandler.Dispose();
                BackgroundHandler = null;
            }
        }

        public abstract void Start();

        /// <summary>
        /// Dispose class resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Process the notifised background processing event.
        /// </summary>
        /// <param name="backgroundProcessCommand">Background process notification.</param>
        protected void ProcessBackgroundStatusChange(BackgroundProcessCommand backgroundProcessCommand)
        {
            // Any command other than start or stop is ignored.
            switch (backgroundProcessCommand)
            {
                case BackgroundProcessCommand.Start:
                    Start();
                    break;

                case BackgroundProcessCommand.Stop:
                    Stop();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        /// <param name="disposing">If true object is being disposed. Otherwise object could be finalized.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Unregistering first stops incoming messages from restarting the monitor
                    // while it is being disposed.
                    messenger.Unregister<BackgroundProcessingCommandEvent>(this);
                    BackgroundHandler?.Dispose();
                }

                disposedValue = true;
            }
        }
    }
}
