using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to reload view.
    /// </summary>
    public class ReloadViewEvent : RequestMessage<bool>
    {
        /// <summary>
        /// Initializes and instance of <see cref="ReloadViewEvent"/>
        /// </summary>
        public ReloadViewEvent()
        {
        }
    }
}
