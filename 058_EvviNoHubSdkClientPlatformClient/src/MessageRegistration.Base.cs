using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client
{
    /// <summary>
    /// A plugin's subscription to messages with the handler the client calls for each of them. A
    /// subscription made from a name mask is one to requests; <see cref="ClientExtensions"/> makes event
    /// subscriptions from it.
    /// </summary>
    /// <typeparam name="THandler">The type of the handler.</typeparam>
    public class MessageRegistration<THandler> : IMessageRegistration
    {
        /// <summary>
        /// A registration for the same plugin and messages as another one.
        /// </summary>
        public MessageRegistration(IMessageRegistration registration, THandler handler)
            : this(registration.Plugin, registration.Subscription, handler)
        {
        }

        /// <summary>
        /// A registration of the plugin for the subscription.
        /// </summary>
        public MessageRegistration(IClientPlugin plugin, Subscription subscription, THandler handler)
        {
            Plugin = plugin;
            Subscription = subscription;
            Handler = handler;
        }

        /// <summary>
        /// A registration of the plugin for the requests whose names match the mask ('*' any run of
        /// characters, '?' one).
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="nameMask">The message name mask to listen to.</param>
        /// <param name="handler">The handler.</param>
        /// <param name="notify">The notification handling mode.</param>
        /// <param name="adminHandler">Only an admin client may handle the messages.</param>
        /// <param name="adminPublisher">Only messages of an admin client are handed on.</param>
        public MessageRegistration(IClientPlugin plugin, string nameMask, THandler handler, NotifyType notify = default(NotifyType), bool adminHandler = default(bool), bool adminPublisher = default(bool))
            : this(plugin, new Subscription
            {
                Name = nameMask,
                Notify = notify,
                MsgType = MessageType.Request,
                RequiresAdminHandler = adminHandler,
                RequiresAdminPublisher = adminPublisher,
                HandlerName = plugin?.Name ?? string.Empty,
            }, handler)
        {
        }

        /// <inheritdoc />
        public IClientPlugin Plugin { get; }

        /// <inheritdoc />
        public Subscription Subscription { get; }

        /// <summary>
        /// The handler the client calls for each message.
        /// </summary>
        public THandler Handler { get; protected set; }
    }
}
