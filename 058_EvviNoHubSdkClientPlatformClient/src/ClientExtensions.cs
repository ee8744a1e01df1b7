using System.Threading.Tasks;

using Google.Protobuf;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client
{
    /// <summary>
    /// Typed forms of the client's subscriptions, publications and data cache access. Cached data travels
    /// as cache commands (<see cref="CacheAction{T}"/>) that the host answers itself; a change of cached
    /// data reaches the subscribers as a cache event.
    /// </summary>
    public static class ClientExtensions
    {
        /// <summary>
        /// Subscribe the plugin's handler to the events whose names match the mask.
        /// </summary>
        public static Task<string> RegisterEventHandlerAsync(this IClient client, IClientPlugin plugin, string nameMask, HubEventHandler handler, NotifyType notify = default(NotifyType))
        {
            return client.RegisterEventAsync(plugin, nameMask, notify, async message =>
            {
                await handler(message).ConfigureAwait(false);
                return null;
            });
        }

        /// <summary>
        /// Subscribe the plugin's handler to the events whose names match the mask, with their content
        /// as a typed value.
        /// </summary>
        public static Task<string> RegisterEventHandlerAsync<_ContentType>(this IClient client, IClientPlugin plugin, string nameMask, HubEventHandler<_ContentType> handler, NotifyType notify = default(NotifyType))
        {
            return client.RegisterEventAsync(plugin, nameMask, notify, async message =>
            {
                await handler(message.Id, message.Name, message.Content.ExtractValue<_ContentType>()).ConfigureAwait(false);
                return null;
            });
        }

        /// <summary>
        /// Subscribe the plugin's handler to the requests whose names match the mask.
        /// </summary>
        public static Task<string> RegisterRequestHandlerAsync(this IClient client, IClientPlugin pluginInstance, string messageType, HubRequestHandler messageHandler, NotifyType notify = default(NotifyType))
        {
            return client.RegisterHandlerAsync(new MessageRegistration<HubRequestHandler>(pluginInstance, messageType, messageHandler, notify));
        }

        /// <summary>
        /// Subscribe the plugin's typed request-response handler to the requests whose names match the mask.
        /// </summary>
        public static Task<string> RegisterRequestHandlerAsync<_RequestType, _ResponseType>(this IClient client, IClientPlugin pluginInstance, string messageType, MessageRegistration<_RequestType, _ResponseType>.TypedMessageHandler messageHandler, NotifyType notify = default(NotifyType))
        {
            return client.RegisterHandlerAsync(new MessageRegistration<_RequestType, _ResponseType>(pluginInstance, messageType, messageHandler, notify));
        }

        /// <summary>
        /// Subscribe the plugin's typed response-only handler to the requests whose names match the mask.
        /// </summary>
        public static Task<string> RegisterRequestHandlerAsync<_RequestType, _ResponseType>(this IClient client, IClientPlugin pluginInstance, string messageType, MessageRegistration<_RequestType, _ResponseType>.TypedMessageHandler4 messageHandler, NotifyType notify = default(NotifyType))
        {
            return client.RegisterHandlerAsync(new MessageRegistration<_RequestType, _ResponseType>(pluginInstance, messageType, messageHandler, notify));
        }

        /// <summary>
        /// Subscribe the plugin's handler to the changes of the named data ("*" for all) in the cache.
        /// </summary>
        public static Task<string> RegisterDataChangedHandlerAsync<_DataType>(this IClient client, IClientPlugin plugin, DataChangedHandler<_DataType> handler, string cacheName, string dataName)
        {
            var eventName = new CacheAction<CacheEventType>(CacheEventType.Changed, cacheName, dataName).ToString();
            return client.RegisterEventAsync(plugin, eventName, default(NotifyType), async message =>
            {
                var change = CacheAction<CacheEventType>.Parse(message.Name);
                message.Properties.TryGetValue("hash", out var dataHash);
                await handler(message.Id, change?.CacheName ?? cacheName, change?.DataName ?? dataName, dataHash, message.Content.ExtractValue<_DataType>()).ConfigureAwait(false);
                return null;
            });
        }

        /// <summary>
        /// Set the settings of a cache (e.g. to keep its data across restarts); false when the host refused.
        /// </summary>
        public static async Task<bool> SetDataCacheSettingsAsync(this IClient client, string cacheName, CacheSettings settings)
        {
            var response = await client.SendCacheActionAsync(CacheActionType.Configure, cacheName, null, settings.ToHubData()).ConfigureAwait(false);
            return response?.Status == MessageStatus.Ok;
        }

        /// <summary>
        /// The named data of the cache ("*" for all of it as a map); the default value when not found.
        /// </summary>
        public static async Task<_DataType> GetDataAsync<_DataType>(this IClient client, string cacheName, string dataName)
        {
            var response = await client.SendCacheActionAsync(CacheActionType.Get, cacheName, dataName, null).ConfigureAwait(false);
            return response?.Status == MessageStatus.Ok ? response.Content.ExtractValue<_DataType>() : default(_DataType);
        }

        /// <summary>
        /// Store the data under its name in the cache; the hash of the stored data, null when it was not stored.
        /// </summary>
        public static async Task<string> SetDataAsync<_DataType>(this IClient client, string cacheName, string dataName, _DataType data)
        {
            var response = await client.SendCacheActionAsync(CacheActionType.Set, cacheName, dataName, data.ToHubData()).ConfigureAwait(false);
            return response?.Status == MessageStatus.Ok ? response.Content.ExtractValue<string>() : null;
        }

        /// <summary>
        /// Delete the named data from the cache (the whole cache for no name); false when nothing was deleted.
        /// </summary>
        public static async Task<bool> DeleteDataAsync(this IClient client, string cacheName, string dataName)
        {
            var response = await client.SendCacheActionAsync(CacheActionType.Delete, cacheName, dataName, null).ConfigureAwait(false);
            return response?.Status == MessageStatus.Ok;
        }

        /// <summary>
        /// Publish an event without content.
        /// </summary>
        public static Task<bool> PublishEventAsync(this IClient client, string messageName)
        {
            return client.PublishEventAsync(new HubMessage { Name = messageName });
        }

        /// <summary>
        /// Publish an event with content.
        /// </summary>
        public static Task<bool> PublishEventAsync<_ContentType>(this IClient client, string messageName, _ContentType content)
        {
            return client.PublishEventAsync(new HubMessage { Name = messageName, Content = content.ToHubData() });
        }

        /// <summary>
        /// Publish a message as an event named after its type.
        /// </summary>
        public static Task<bool> PublishEventAsync<_ContentType>(this IClient client, _ContentType content)
            where _ContentType : IMessage
        {
            return client.PublishEventAsync(typeof(_ContentType).Name, content);
        }

        /// <summary>
        /// Publish a request with content; the content of the response, the default value when none came.
        /// </summary>
        public static async Task<_ResponseType> PublishRequestAsync<_RequestType, _ResponseType>(this IClient client, string messageName, _RequestType request)
        {
            var response = await client.PublishRequestAsync(new HubMessage { Name = messageName, Content = request.ToHubData() }).ConfigureAwait(false);
            return ExtractResponse<_ResponseType>(response);
        }

        /// <summary>
        /// Publish the request that a <see cref="RequestHandler{_RequestType, _ResponseType}"/> of the response type handles.
        /// </summary>
        public static Task<_ResponseType> PublishRequestAsync<_RequestType, _ResponseType>(this IClient client, _RequestType request)
            where _RequestType : IMessage
        {
            return client.PublishRequestAsync<_RequestType, _ResponseType>("Get" + typeof(_ResponseType).Name, request);
        }

        /// <summary>
        /// Publish the request that a <see cref="RequestWithCorrelationIdHandler{_RequestType, _ResponseType}"/>
        /// of the response type handles, under the correlation id.
        /// </summary>
        public static async Task<_ResponseType> PublishRequestAsync<_RequestType, _ResponseType>(this IClient client, _RequestType request, CorrelationId correlationId)
            where _RequestType : IMessage
        {
            var response = await client.PublishRequestAsync(new HubMessage
            {
                Name = "Get" + typeof(_ResponseType).Name + "WithCorrelation",
                Content = request.ToHubData(),
                CorrelationId = correlationId.Value ?? string.Empty,
            }).ConfigureAwait(false);
            return ExtractResponse<_ResponseType>(response);
        }

        /// <summary>
        /// Publish the request that a <see cref="RequestHandler{_ResponseType}"/> of the response type handles.
        /// </summary>
        public static async Task<_ResponseType> PublishRequestAsync<_ResponseType>(this IClient client)
        {
            var response = await client.PublishRequestAsync(new HubMessage { Name = "Get" + typeof(_ResponseType).Name }).ConfigureAwait(false);
            return ExtractResponse<_ResponseType>(response);
        }

        private static Task<string> RegisterEventAsync(this IClient client, IClientPlugin plugin, string nameMask, NotifyType notify, HubRequestHandler handler)
        {
            var registration = new MessageRegistration<HubRequestHandler>(plugin, nameMask, handler, notify);
            registration.Subscription.MsgType = MessageType.Event;
            return client.RegisterHandlerAsync(registration);
        }

        private static Task<HubResponse> SendCacheActionAsync(this IClient client, CacheActionType action, string cacheName, string dataName, HubData content)
        {
            var message = new HubMessage { Name = new CacheAction<CacheActionType>(action, cacheName, dataName).ToString() };
            if (content != null)
                message.Content = content;
            return client.PublishRequestAsync(message);
        }

        private static _ResponseType ExtractResponse<_ResponseType>(HubResponse response)
        {
            return response?.Content == null ? default(_ResponseType) : response.Content.ExtractValue<_ResponseType>();
        }
    }
}
