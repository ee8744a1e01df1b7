using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event is raised when login through LORDADEX Access registration is complete.
    /// </summary>
    public class Ws1AccessLoginCompletedEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="Ws1AccessLoginCompletedEvent"/>
        /// </summary>
        public Ws1AccessLoginCompletedEvent() : base(true)
        {
        }
    }
}
