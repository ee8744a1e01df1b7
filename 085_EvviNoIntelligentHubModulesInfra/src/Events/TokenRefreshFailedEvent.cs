using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to notify core module that hub is not able to refresh auth token.
    /// </summary>
    public class TokenRefreshFailedEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="TokenRefreshFailedEvent"/>
        /// </summary>
        public TokenRefreshFailedEvent(bool value) : base(value)
        {
        }
    }
}
