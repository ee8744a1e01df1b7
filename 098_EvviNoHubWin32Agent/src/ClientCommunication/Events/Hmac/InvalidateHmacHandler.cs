using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Hmac;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Events.Hmac
{
    public class InvalidateHmacHandler : IHubMessageHandler
    {
        /// <summary>
        /// The unified handler to be used for agent communication
        /// </summary>
        private readonly IUnifiedHandler unifiedHandler;

        /// <summary>
        /// The hmac updater to be used for communication like invalidating hmac token
        /// </summary>
        private readonly IHmacUpdater hmacUpdater;

        /// <summary>
        /// The logger to be used for logging
        /// </summary>
        private readonly ILogger<InvalidateHmacHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidateHmacHandler" /> class
        /// </summary>
        /// <param name="unifiedHandler">Unified handler to be used to cache hmac token</param>
        /// <param name="hmacUpdater">Hmac updater to be used to invalidate the existing hmac</param>
        /// <param name="logger">The logger to be used for logging</param>
        public InvalidateHmacHandler(
            IUnifiedHandler unifiedHandler,
            IHmacUpdater hmacUpdater,
            ILogger<InvalidateHmacHandler> logger)
        {
            this.unifiedHandler = unifiedHandler;
            this.hmacUpdater = hmacUpdater;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public Task HandleMessageAsync(HubMessage hubMessage)
        {
            logger.LogInformation("Received request to invalidate hmac.");
            this.unifiedHandler.CacheHmacToken(string.Empty);
            this.hmacUpdater.InvalidateHmac();
            return Task.CompletedTask;
        }
    }
}
