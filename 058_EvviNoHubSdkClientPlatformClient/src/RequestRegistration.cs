using System;
using System.Threading.Tasks;

using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client
{
    /// <summary>
    /// Helper message registration with no request and a specific response. 
    /// Handler is the actual CID messages handler.
    /// Handler return type defines the response content type.
    /// </summary>
    /// <typeparam name="_ResponseType">The type of the response.</typeparam>
    public class RequestRegistration<_ResponseType> : MessageRegistration<HubRequestHandler>
    {
        private readonly TypedMessageHandler _typedHandler;
        private readonly TypedMessageHandler2 _typedHandler2;

        private readonly TypedMessageHandler3 _typedHandler3;
        private readonly TypedMessageHandler4 _typedHandler4;

        /// <summary>
        /// The request-only handler.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <param name="requestName">The name of the request message.</param>
        /// <returns> A 
        /// message status and response content.
        /// </returns>
        public delegate Task<(MessageStatus, _ResponseType)> TypedMessageHandler(string messageId, string requestName);

        /// <summary>
        /// A request-only handler without the name param.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <returns> A 
        /// message status and response content.
        /// </returns>
        public delegate Task<(MessageStatus, _ResponseType)> TypedMessageHandler2(string messageId);

        /// <summary>
        /// The response-only handler.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <returns> A 
        /// response content.
        /// </returns>
        public delegate Task<_ResponseType> TypedMessageHandler3(string messageId);

        /// <summary>
        /// The response-only handler with the name param.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <param name="requestName">The name of the request message.</param>
        /// <returns> A 
        /// response content.
        /// </returns>
        public delegate Task<_ResponseType> TypedMessageHandler4(string messageId, string requestName);

        /// <summary>
        /// Create a response-only pair message registration by subscribing to the request using the supplies 
        /// message registration.
        /// </summary>
        /// <param name="registration">The message registration.</param>
        /// <param name="handler">The typed message handler delegate.</param>
        public RequestRegistration(IMessageRegistration registration, TypedMessageHandler handler) : base(registration, null)
        {
            _typedHandler = handler;
            this.Handler = OnBaseHandler;
        }

        /// <summary>
        /// Create a response-only registration by subscribing to the request using the supplies plugin and subscription.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="subscription">The subscription.</param>
        /// <param name="handler">The typed message handler delegate.</param>
        public RequestRegistration(IClientPlugin plugin, Subscription subscription, TypedMessageHandler handler) : 
            base(plugin, subscription, null)
        {
            _typedHandler = handler;
            this.Handler = OnBaseHandler;
        }

        /// <summary>
        /// Create a response-only registration by subscribing to the request using the supplies plugin, 
        /// message name mask, and notification handling mode.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="nameMask">The message name mask to listen to.</param>
        /// <param name="handler">The typed message handler delegate.</param>
        /// <param name="notify">The notification handling mode.</param>
        /// <param name="adminHandler">The admin has ownership and handling rights to messages.</param>
        /// <param name="adminPublisher">The admin has handling ownership and rights to messages.</param>
        public RequestRegistration(IClientPlugin plugin, string nameMask, TypedMessageHandler handler, NotifyType notify = default(NotifyType), bool adminHandler = default(bool), bool adminPublisher = default(bool)) : 
            base(plugin,  nameMask, null, notify, adminHandler,  adminPublisher)
		{
            _typedHandler = handler;
            this.Handler = OnBaseHandler;
        }

        /// <summary>
        /// Create a response-only registration by subscribing to the request using the supplies plugin, 
        /// message name mask, and notification handling mode.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="nameMask">The message name mask to listen to.</param>
        /// <param name="handler">The typed message handler delegate.</param>
        /// <param name="notify">The notification handling mode.</param>
        /// <param name="adminHandler">The admin has ownership and handling rights to messages.</param>
        /// <param name="adminPublisher">The admin has handling ownership and rights to messages.</param>
        public RequestRegistration(IClientPlugin plugin, string nameMask, TypedMessageHandler2 handler, NotifyType notify = default(NotifyType), bool adminHandler = default(bool), bool adminPublisher = default(bool)) : 
            base(plugin, nameMask, null, notify, adminHandler, adminPublisher)
		{
            _typedHandler2 = handler;
            this.Handler = OnBaseHandler;
        }

        /// <summary>
        /// Create a response-only message registration. This is the simplest possible message pair registration.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="nameMask">The message name mask to listen to.</param>
        /// <param name="handler">The typed message handler delegate.</param>
        /// <param name="notify">The notification handling mode.</param>
        /// <param name="adminHandler">The admin has ownership and handling rights to messages.</param>
        /// <param name="adminPublisher">The admin has handling ownership and rights to messages.</param>
        public RequestRegistration(IClientPlugin plugin, string nameMask, TypedMessageHandler3 handler, NotifyType notify = default(NotifyType), bool adminHandler = default(bool), bool adminPublisher = default(bool)) : 
            base(plugin, nameMask, null, notify, adminHandler, adminPublisher)
		{
            _typedHandler3 = handler;
            this.Handler = OnBaseHandler;
        }

        /// <summary>
        /// Create a new response-only message registration without the request name param.
        /// This is the simplest possible message pair registration.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="nameMask">The message name mask to listen to.</param>
        /// <param name="handler">The typed message handler delegate.</param>
        /// <param name="notify">The notification handling mode.</param>
        /// <param name="adminHandler">The admin has ownership and handling rights to messages.</param>
        /// <param name="adminPublisher">The admin has handling ownership and rights to messages.</param>
        public RequestRegistration(IClientPlugin plugin, string nameMask, TypedMessageHandler4 handler, NotifyType notify = default(NotifyType), bool adminHandler = default(bool), bool adminPublisher = default(bool)) : 
            base(plugin, nameMask, null, notify, adminHandler, adminPublisher)
		{
            _typedHandler4 = handler;
            this.Handler = OnBaseHandler;
        }

        /// <summary>
        /// Implements the request-only handler logic. Extracts the required response content
        /// into a typed object.
        /// </summary>
        /// <param name="message">The message.</param>
		/// <returns> A response message. </returns>

        public async Task<HubResponse> OnBaseHandler(HubMessage message)
        {
            _ResponseType response = default(_ResponseType);

            var messageResponse = new HubResponse()
            {
                Id = message.Id,
                Status = MessageStatus.NotSupported,
            };

            if (_typedHandler != null)
            {
                (messageResponse.Status, response) = await _typedHandler(message.Id, message.Name).ConfigureAwait(false);
            }
            else if (_typedHandler2 != null)
            {
                (messageResponse.Status, response) = await _typedHandler2(message.Id).ConfigureAwait(false);
            }
            else if (_typedHandler3 != null)
            {
                response = await _typedHandler3(message.Id).ConfigureAwait(false);
                messageResponse.Status = MessageStatus.Success;
            }
            else if (_typedHandler4 != null)
            {
                response = await _typedHandler4(message.Id, message.Name).ConfigureAwait(false);
                messageResponse.Status = MessageStatus.Success;
            }
            else
            {
                messageResponse.ErrorMessage = "Unsupported Handler Type";
            }

            if(response != null)
            { 
               messageResponse.Content = response.ToHubData(); 
            }

            return messageResponse;
        }
    }
}
