using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client
{
    /// <summary>
    /// A plugin's subscription to messages.
    /// </summary>
    public interface IMessageRegistration
    {
        /// <summary>
        /// The plugin that registered.
        /// </summary>
        IClientPlugin Plugin { get; }

        /// <summary>
        /// The messages subscribed to, as the host keeps them.
        /// </summary>
        Subscription Subscription { get; }
    }
}
