using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to notify that when greenbox is enabled from settings and callback is 
    /// sent to notify that greenbox setting has changed.
    /// </summary>
    public class GreenboxEnabledEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="GreenboxEnabledEvent"/>
        /// </summary>
        /// <param name="value">If greenbox is enabled or not.</param>
        public GreenboxEnabledEvent(bool value) : base(value)
        {
        }
    }
}
