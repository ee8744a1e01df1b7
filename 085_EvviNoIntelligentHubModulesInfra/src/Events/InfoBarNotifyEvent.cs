using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event representing the info bar notification message
    /// </summary>
    public class InfoBarNotifyEvent : ValueChangedMessage<(string msg, bool shouldShow)>
    {
        /// <summary>
        /// Initializes an instance of <see cref="InfoBarNotifyEvent"/>
        /// </summary>
        /// <param name="value">Info bar message and visibility value.</param>
        public InfoBarNotifyEvent((string msg, bool shouldShow) value) : base(value)
        {
        }
    }
}
