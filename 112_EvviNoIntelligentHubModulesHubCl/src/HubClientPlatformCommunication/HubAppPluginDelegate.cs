using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubClientPlatformCommunication
{
    /// <summary>
    /// Singleton delegate that forwards hub messages to the hub message service.
    /// The Instance property must be used to get the delegate
    /// Call Initialize method once with the logger and IHubMessageService
    /// </summary>
    public class HubAppPluginDelegate
    {
        /// <summary>
        /// Singleton instance holder
        /// </summary>
        private static readonly HubAppPluginDelegate HubAppPlugin;

        /// <summary>
        /// Gets the events subscribed.
        /// </summary>
        /// <value>The events subscribed.</value>
        public Dictionary<string, Task<string>> HcfSubscriptions { get; set; } = new Dictionary<string, Task<string>>();

        /// <summary>
        /// Static constructor for creating singleton instance
        /// </summary>
        static HubAppPluginDelegate()
        {
            // The static constructor creates the single instance once, before first use, with
            // thread safety guaranteed by the runtime.
            HubAppPlugin = new HubAppPluginDelegate();
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="HubAppPluginDelegate"/> class from being created.
        /// Private Constructor
        /// </summary>
        private HubAppPluginDelegate() { }

        /// <summary>
        /// Returns a singleton instance of the plugin delegator
        /// </summary>
        public static HubAppPluginDelegate Instance => HubAppPlugin;

        /// <summary>
        /// Gets an instance of the logger implementation from the host application
        /// </summary>
        public ILogger Logger { get; private set; }

        /// <summary>
        /// Hub Message interface for CHC
        /// </summary>
        private IHubMessageService HubMessageService { get; set; }

        /// <summary>
        /// Initializes with logger implementation and a hub message service implementation
        /// </summary>
        /// <param name="logger">logger reference to be used by the application host</param>
        /// <param name="hubMessageService">HubMessageService instance to communicates with CHC</param>
        public void Initialize(ILogger logger, IHubMessageService hubMessageService)
        {
            // No null checks are made; a later call uses whatever was passed, and the log call
            // below needs a non-null logger.
            Logger = logger;
            HubMessageService = hubMessageService;
            Logger.LogInformation("HubAppPluginDelegate: Initialization Completed");
        }

        /// <summary>
        /// Receive a hub event.
        /// </summary>
        /// <param name="hubMessage">The hub message.</param>
        /// <returns>Task</returns>
        public Task HandleHubEvents(HubMessage hubMessage)
        {
            HubMessageService.HandleHubEvent(hubMessage);
            return Task.CompletedTask;
        }

        #region HubAppPlugin

        /// <summary>
        /// This Received the HubMessage and based on the feature the response is proceed.
        /// The response will contain data, that data will be send back to CHC.
        /// </summary>
        /// <param name="hubMessage">The hub message.</param>
        /// <returns>Response</returns>
        public async Task<HubResponse> HandleHubMessages(HubMessage hubMessage)
        {
            // Awaiting here propagates exceptions from the service to the caller, who receives the
            // response.
            return await HubMessageService.HandleHubMessage(hubMessage).ConfigureAwait(false);
        }


        /// <summary>
        /// Handles the hub data change.
        /// </summary>
        /// <typeparam name="T">Type of data sent in <paramref name="data"/></typeparam>
        /// <param name="messageid">The messageid.</param>
        /// <param name="cacheName">Name of the cache.</param>
        /// <param name="dataName">Name of the data.</param>
        /// <param name="datahash">The datahash.</param>
        /// <param name="data">The data.</param>
        /// <returns>Task</returns>
        public async Task HandleHubDataChange<T>(string messageid, string cacheName, string dataName, string datahash, T data)
        {
            // ConfigureAwait(false): the continuation does not return to the caller's context.
            await HubMessageService.HandleHubDataChange(messageid, cacheName, dataName, datahash, data).ConfigureAwait(false);
        }                                

        /// <summary>
        /// Processes the hub application ready.
        /// </summary>
        /// <param name="hubMessage">The hub message.</param>
        public Task<bool> ProcessAppReady(HubMessage hubMessage)
        {
            // Adding hubmessage to retain fucntion siveaure with hcf facade
            // ProcessAppReady can be used to process app ready later.
            return Task.FromResult(hubMessage != null);
        }

        /// <summary>
        /// Handles ping request
        /// </summary>
        /// <param name="hubMessage"> ping request from CHC</param>
        public Task<HubResponse> HandlePing(HubMessage hubMessage)
        {
            var response = new HubResponse
            {
                Status = MessageStatus.Ok,
                Content = new HubData(),
            };
            response.Content.Set(true);
            Logger.LogInformation("Send App Alive response with id: {Id}", hubMessage.Id);
            return Task.FromResult(response);
        }
        #endregion // HubAppPlugin
    }
}
