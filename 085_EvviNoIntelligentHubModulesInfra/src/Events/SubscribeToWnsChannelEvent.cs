using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to subscribe or unsubscribe to WNS channel
    /// </summary>
    public class SubscribeToWnsChannelEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="SubscribeToWnsChannelEvent"/>
        /// </summary>
        /// <param name="value">should subscribe or unsubscribe to win channel</param>
        public SubscribeToWnsChannelEvent(bool value) : base(value)
        {
        }
    }
}
