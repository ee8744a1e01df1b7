using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event is raised after perimeter server request is successfully validated, 
    /// which in turn raises an event to navigate to server request succeeded screen.
    /// </summary>
    public class ResponseValidatedEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="ResponseValidatedEvent"/>.
        /// </summary>
        public ResponseValidatedEvent() : base(true)
        {
        }
    }
}
