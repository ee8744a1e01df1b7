using System.Threading.Tasks;

using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client
{
    /// <summary>
    /// Helper message handler for responses only (no request).
    /// </summary>
    /// <typeparam name="_ResponseType">The type of the response.</typeparam>
    public abstract class RequestHandler<_ResponseType> : ClientPluginBase, IClientPlugin
    {
        /// <summary>
        /// Defines the request-response pair handler delegate.
        /// </summary>
        /// <param name="messageId">The message identifier.</param>
        /// <returns>A 
        /// message status and response content.
        /// </returns>
        public abstract Task<(MessageStatus, _ResponseType)> HandlerAsync(string messageId);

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

            await client.RegisterHandlerAsync(new RequestRegistration<_ResponseType>(this,
                    @"Get" + typeof(_ResponseType).Name,
                    HandlerAsync)
                )
                .ConfigureAwait(false);
        }
    }
}
