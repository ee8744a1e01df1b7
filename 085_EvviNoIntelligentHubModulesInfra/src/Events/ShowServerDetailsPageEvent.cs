using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event is raised to navigate to server details screen, which is when Forward button is clicked on OOBE workflow status screen.
    /// </summary>
    public class ShowServerDetailsPageEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="ShowServerDetailsPageEvent"/>.
        /// </summary>
        public ShowServerDetailsPageEvent() : base(true)
        {
        }
    }
}
