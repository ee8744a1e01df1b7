using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Events
{
    /// <summary>
    /// Event to notify VidmLogin when the autologin works
    /// </summary>
    public class VidmLoginEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        public VidmLoginEvent(bool value) : base(value)
        {
        }
    }
}
