using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised in case a connection error is found or if the response is empty, null or null string correspondingly.
    /// </summary>
    public class ServerErrorEvent : ValueChangedMessage<string>
    {
        /// <summary>
        /// Initializes an instance of <see cref="ServerErrorEvent"/>
        /// </summary>
        /// <param name="value">Represents the server error type.</param>
        public ServerErrorEvent(string value) : base(value)
        {
        }
    }
}
