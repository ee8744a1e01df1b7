using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to notify that PEO has completed.
    /// </summary>
    public class NotifyPeoCompletedEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="NotifyPeoCompletedEvent"/>
        /// </summary>
        public NotifyPeoCompletedEvent() : base(true)
        {
        }
    }
}
