using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Publish a event when a resource status has changed.
    /// </summary>
    public class ResourceStatusCommunicationEvent : ValueChangedMessage<HubAudit>
    {
        /// <summary>
        /// Same reference as the inherited Value, assigned once in the constructor and never
        /// changed; subscribers may read either.
        /// </summary>
        public HubAudit Payload { get; }

        /// <summary>
        /// Initializes an instance of <see cref="ResourceStatusCommunicationEvent"/>
        /// </summary>
        /// <param name="value">Resource status audit payload.</param>
        public ResourceStatusCommunicationEvent(HubAudit value) : base(value)
        {
            this.Payload = value;
        }
    }
}
