using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to configure the app into full screen mode.
    /// </summary>
    public class SwitchFullScreenModeEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="SwitchFullScreenModeEvent"/>
        /// </summary>
        /// <param name="value">App needs to open in full screen mode or not.</param>
        public SwitchFullScreenModeEvent(bool value) : base(value)
        {
        }
    }
}
