using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised from scan barcode and submit server endpoint, to toggle the main menu in browser view.
    /// </summary>
    public class ToggleMainMenuEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="ToggleMainMenuEvent"/>
        /// </summary>
        /// <param name="value">Open status of the main menu.</param>
        public ToggleMainMenuEvent(bool value) : base(value)
        {
        }
    }
}
