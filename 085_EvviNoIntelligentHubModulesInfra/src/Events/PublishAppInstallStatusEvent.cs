using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to publish app install status.
    /// </summary>
    public class PublishAppInstallStatusEvent : ValueChangedMessage<object>
    {
        /// <summary>
        /// Initializes an instance of <see cref="PublishAppInstallStatusEvent"/>
        /// </summary>
        /// <param name="value">App install status values</param>
        public PublishAppInstallStatusEvent(object value) : base(value)
        {
        }
    }
}
