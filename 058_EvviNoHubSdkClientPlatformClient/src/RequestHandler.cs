using System.Threading.Tasks;

using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client
{
    /// <summary>
    /// Helper message handler for request-response pairs.
    /// </summary>
    /// <typeparam name="_RequestType">The type of the request.</typeparam>
    /// <typeparam name="_ResponseType">The type of the response.</typeparam>
    public abstract class RequestHandler<_RequestType, _ResponseType> : ClientPluginBase, IClientPlugin
    {
        /// <summary>
        /// Defines the request-response pair handler delegate.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <param name="request">The request message content.</param>
        /// <returns>A 
        /// message status and response content.
        /// </returns>
        public abstract Task<(MessageStatus, _ResponseType)> HandlerAsync(string messageId, _RequestType request);

        /// <summary>
        /// Gets the name of the registration.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return typeof(_ResponseType).Name + "RequestHandler";
            }
        }

        /// <summary>
        /// Called when the message registration should start
        /// </summary>
        /// <param name="client">Messaging client instance</param>
        /// <returns>Awaitable task</returns>
        public override async Task OnStartup(IClient client)
        {
            await base.OnStartup(client).ConfigureAwait(false);

            await client.RegisterHandlerAsync(new MessageRegistration<_RequestType, _ResponseType>(this,
                    @"Get" + typeof(_ResponseType).Name,
                    HandlerAsync)
                )
                .ConfigureAwait(false);
        }
    }
}
