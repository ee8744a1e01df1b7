using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event being raised to notify if an device network status has changed or not.
    /// </summary>
    public class NetworkStatusChangedEvent : ValueChangedMessage<NetworkAccessStatus>
    {
        /// <summary>
        /// Initializes an instance of <see cref="NetworkStatusChangedEvent"/>
        /// </summary>
        /// <param name="value">The device's network accessibility status.</param>
        public NetworkStatusChangedEvent(NetworkAccessStatus value) : base(value)
        {
        }
    }
}
