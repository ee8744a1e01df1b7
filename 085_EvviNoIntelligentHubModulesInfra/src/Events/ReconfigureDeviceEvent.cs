using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to configure the device, in a you don't see any content
    /// screen the configure button is clicked, then this event is fired and 
    /// workflow is restarted.
    /// </summary>
    public class ReconfigureDeviceEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="ReconfigureDeviceEvent"/>
        /// </summary>
        /// <param name="value">Should device be configured.</param>
        public ReconfigureDeviceEvent(bool value) : base(value)
        {
        }
    }
}
