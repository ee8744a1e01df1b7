using Microsoft.Extensions.Logging;
using System;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    /// <summary>
    /// Console implementation for processing raw notification.
    /// </summary>
    public class ConsoleRawNotificationHandler : IRawNotificationHandler, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConsoleRawNotificationHandler" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public ConsoleRawNotificationHandler(ILogger<ConsoleRawNotificationHandler> logger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;
        }
        /// <summary>
        /// Stored but never used by the handler below.
        /// </summary>
        public ILogger<ConsoleRawNotificationHandler> logger { get; }

        /// <summary>
        /// Processes the notification.
        /// </summary>
        /// <param name="rawNotification">The raw notification.</param>
        public void ProcessNotification(RawNotification rawNotification)
        {
        }

        /// <summary>
        /// To detect redundant calls
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Disposes objects used.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // There are no resources to release. The flag only makes repeated Dispose calls
            // harmless.
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Dispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // This has no effect while no finalizer is declared. It follows the standard dispose
            // pattern so that derived classes stay correct.
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
