using System;
using System.Threading.Tasks;

using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client
{
    /// <summary>
    /// Message registration with custom message handler.
    /// Handler return type defines the response content type.
    /// </summary>
    /// <typeparam name="_RequestType">The type of the request.</typeparam>
    /// <typeparam name="_ResponseType">The type of the response.</typeparam>
    public class MessageRegistration<_RequestType, _ResponseType> : MessageRegistration<HubRequestHandler>
    {
        private readonly TypedMessageHandler _typedHandler;
        private readonly TypedMessageHandler2 _typedHandler2;

        private readonly TypedMessageHandler3 _typedHandler3;
        private readonly TypedMessageHandler4 _typedHandler4;
        private readonly TypedMessageHandler5 _typedHandler5;

        /// <summary>
        /// The request-response pair handler delegate.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <param name="requestName">The name of the request message.</param>
        /// <param name="requeste">The request message content.</param>
        /// <returns> A 
        /// message status and response content.
        /// </returns>
        public delegate Task<(MessageStatus, _ResponseType)> TypedMessageHandler(string messageId, string requestName, _RequestType requeste);

        /// <summary>
        /// A request-response pair handler delegate without the request name param.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <param name="request">The request message content.</param>
        /// <returns> A 
        /// message status and response content.
        /// </returns>
        public delegate Task<(MessageStatus, _ResponseType)> TypedMessageHandler2(string messageId, _RequestType request);

        /// <summary>
        /// The response-only handler delegate.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <param name="requestName">The name of the request message.</param>
        /// <param name="request">The request message content.</param>
        /// <returns> A 
        /// response content.
        /// </returns>
        public delegate Task<_ResponseType> TypedMessageHandler3(string messageId, string requestName, _RequestType request);

        /// <summary>
        /// The response-only handler delegate without the request name param..
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <param name="request">The request message content.</param>
        /// <returns> A 
        /// response content.
        /// </returns>
        public delegate Task<_ResponseType> TypedMessageHandler4(string messageId, _RequestType request);

        /// <summary>
        /// The request-response with correlation id handler delegate.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <param name="request">The request message content.</param>
        /// <param name="correlationId">The correlation id for the operation.</param>
        /// <returns> A 
        /// message status and response content.
        /// </returns>
        public delegate Task<(MessageStatus, _ResponseType)> TypedMessageHandler5(string messageId, _RequestType request, CorrelationId correlationId);

        /// <summary>
        /// Create a new message registration with a request-response pair messages by subscribing to 
        /// the request using the supplies message registration.
        /// </summary>
        /// <param name="registration">The message registration.</param>
        /// <param name="handler">The typed message handler delegate.</param>
        public MessageRegistration(IMessageRegistration registration, TypedMessageHandler handler) : base(registration, null)
        {
            _typedHandler = handler;
            this.Handler = OnBaseHandler;
        }

        /// <summary>
        /// Create a new message registration with a request-response pair messages by subscribing to
        /// the request using the supplies plugin and subscription.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="subscription">The subscription.</param>
        /// <param name="handler">The typed message handler delegate.</param>
        public MessageRegistration(IClientPlugin plugin, Subscription subscription, TypedMessageHandler handler)
            : base(plugin, subscription, null)
        {
            _typedHandler = handler;
            this.Handler = OnBaseHandler;
        }

        /// <summary>
        /// Create a new message registration with a request-response pair messages by subscribing to 
        /// the request using the supplies plugin, message name mask, and notification handling mode.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="nameMask">The message name mask to listen to.</param>
        /// <param name="handler">The typed message handler delegate.</param>
        /// <param name="notify">The notification handling mode.</param>
        /// <param name="adminHandler">The admin has ownership and handling rights to messages.</param>
        /// <param name="adminPublisher">The admin has handling ownership and rights to messages.</param>
        public MessageRegistration(IClientPlugin plugin, string nameMask, TypedMessageHandler handler, NotifyType notify = default(NotifyType), bool adminHandler = default(bool), bool adminPublisher = default(bool))
            : base(plugin, nameMask, null, notify, adminHandler, adminPublisher)
        {
            _typedHandler = handler;
            this.Handler = OnBaseHandler;
        }

        /// <summary>
        /// Create a new message registration with a request-response pair messages by subscribing to 
        /// the request using the supplies plugin, message name mask, and notification handling mode.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="nameMask">The message name mask to listen to.</param>
        /// <param name="handler">The typed message handler delegate.</param>
        /// <param name="notify">The notification handling mode.</param>
        /// <param name="adminHandler">The admin has ownership and handling rights to messages.</param>
        /// <param name="adminPublisher">The admin has handling ownership and rights to messages.</param>
        public MessageRegistration(IClientPlugin plugin, string nameMask, TypedMessageHandler2 handler, NotifyType notify = default(NotifyType), bool adminHandler = default(bool), bool adminPublisher = default(bool))
            : base(plugin, nameMask, null, notify, adminHandler, adminPublisher)
        {
            _typedHandler2 = handler;
            this.Handler = OnBaseHandler;
        }

        /// <summary>
        /// Create a new message registration with a response-only message. 
        /// This is the simplest possible message pair registration.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="nameMask">The message name mask to listen to.</param>
        /// <param name="handler">The typed message handler delegate.</param>
        /// <param name="notify">The notification handling mode.</param>
        /// <param name="adminHandler">The admin has ownership and handling rights to messages.</param>
        /// <param name="adminPublisher">The admin has handling ownership and rights to messages.</param>
        public MessageRegistration(IClientPlugin plugin, string nameMask, TypedMessageHandler3 handler, NotifyType notify = default(NotifyType), bool adminHandler = default(bool), bool adminPublisher = default(bool))
            : base(plugin, nameMask, null, notify, adminHandler, adminPublisher)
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
        public MessageRegistration(IClientPlugin plugin, string nameMask, TypedMessageHandler4 handler, NotifyType notify = default(NotifyType), bool adminHandler = default(bool), bool adminPublisher = default(bool))
            : base(plugin, nameMask, null, notify, adminHandler, adminPublisher)
        {
            _typedHandler4 = handler;
            this.Handler = OnBaseHandler;
        }

        /// <summary>
        /// Create a new request-response message registration with correlation id.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="nameMask">The message name mask to listen to.</param>
        /// <param name="handler">The typed message handler delegate.</param>
        /// <param name="notify">The notification handling mode.</param>
        /// <param name="adminHandler">The admin has ownership and handling rights to messages.</param>
        /// <param name="adminPublisher">The admin has handling ownership and rights to messages.</param>
        public MessageRegistration(IClientPlugin plugin, string nameMask, TypedMessageHandler5 handler, NotifyType notify = default(NotifyType), bool adminHandler = default(bool), bool adminPublisher = default(bool))
            : base(plugin, nameMask, null, notify, adminHandler, adminPublisher)
        {
            _typedHandler5 = handler;
            this.Handler = OnBaseHandler;
        }

        /// <summary>
        /// Implements the request-response pair handler logic. Extracts the required request content
        /// into a typed object and calls the registered typed request-response pair handler.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns> A response message. </returns>

        public async Task<HubResponse> OnBaseHandler(HubMessage message)
        {
            var request = message.Content.ExtractValue<_RequestType>();
            _ResponseType response = default(_ResponseType);

            var messageResponse = new HubResponse()
            {
                Id = message.Id,
                Status = MessageStatus.NotSupported,
                CorrelationId = message.CorrelationId ?? string.Empty,
            };

            if (_typedHandler != null)
            {
                (messageResponse.Status, response) = await _typedHandler(message.Id, message.Name, request).ConfigureAwait(false);
            }
            else if (_typedHandler2 != null)
            {
                (messageResponse.Status, response) = await _typedHandler2(message.Id, request).ConfigureAwait(false);
            }
            else if (_typedHandler3 != null)
            {
                response = await _typedHandler3(message.Id, message.Name, request).ConfigureAwait(false);
                messageResponse.Status = MessageStatus.Success;
            }
            else if (_typedHandler4 != null)
            {
                response = await _typedHandler4(message.Id, request).ConfigureAwait(false);
                messageResponse.Status = MessageStatus.Success;
            }
            else if (_typedHandler5 != null)
            {
                (messageResponse.Status, response) = await _typedHandler5(message.Id, request, new CorrelationId(message.CorrelationId)).ConfigureAwait(false);
            }
            else
            {
                messageResponse.ErrorMessage = "Unsupported Handler Type";
            }

            if (response != null)
            {
                messageResponse.Content = response.ToHubData();
            }

            return messageResponse;
        }
    }
}
