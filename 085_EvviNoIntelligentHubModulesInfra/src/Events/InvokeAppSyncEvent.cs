using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using System;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to invoke sync command which is executed from different views of hub through this event.
    /// </summary>
    public class InvokeAppSyncEvent : ValueChangedMessage<string>
    {
        /// <summary>
        /// Initializes an instance of <see cref="InvokeAppSyncEvent"/>
        /// </summary>
        /// <param name="value">Sync request value; must not be null or empty.</param>
        public InvokeAppSyncEvent(string value) : base(value)
        {
            // The base constructor has already stored the value before this check runs, so an
            // empty string is rejected too, though it is reported as ArgumentNullException rather
            // than ArgumentException.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(nameof(value));
            }
        }
    }
}
