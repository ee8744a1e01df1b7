using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event used to notify that a new load entitlements call is needed.
    /// </summary>
    public class LoadEntitlementsEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="LoadEntitlementsEvent"/>
        /// </summary>
        public LoadEntitlementsEvent(bool value) : base(value)
        {
        }
    }
}
