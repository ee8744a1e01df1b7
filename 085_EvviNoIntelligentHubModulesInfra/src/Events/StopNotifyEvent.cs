using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to stop notify event.
    /// </summary>
    public class StopNotifyEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="StopNotifyEvent"/>
        /// </summary>
        public StopNotifyEvent() : base(true)
        {
        }
    }
}
