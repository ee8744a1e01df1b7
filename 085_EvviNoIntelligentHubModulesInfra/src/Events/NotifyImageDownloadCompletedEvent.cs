using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to notify that an image download has completed.
    /// </summary>
    public class NotifyImageDownloadCompletedEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="NotifyImageDownloadCompletedEvent"/>
        /// </summary>
        public NotifyImageDownloadCompletedEvent() : base(true)
        {
        }
    }
}
