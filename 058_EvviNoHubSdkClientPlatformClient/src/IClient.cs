using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client
{
    /// <summary>
    /// Handles a request: the response goes back to the publisher.
    /// </summary>
    public delegate Task<HubResponse> HubRequestHandler(HubMessage message);

    /// <summary>
    /// Handles an event.
    /// </summary>
    public delegate Task HubEventHandler(HubMessage message);

    /// <summary>
    /// Handles an event with its content as a typed value.
    /// </summary>
    public delegate Task HubEventHandler<_ContentType>(string messageId, string nameMask, _ContentType content);

    /// <summary>
    /// Handles a change of cached data (data is the default value when the data was deleted).
    /// </summary>
    public delegate Task DataChangedHandler<_DataType>(string messageId, string cacheName, string dataName, string dataHash, _DataType data);

    /// <summary>
    /// Told when the client connects to the host (true) or loses its connection (false).
    /// </summary>
    public delegate Task ConnectionChangedEvent(bool connected);

    /// <summary>
    /// A client of the hub host: it connects to the host, subscribes its plugins' handlers and publishes
    /// messages to the other clients. <see cref="ClientExtensions"/> adds the typed forms.
    /// </summary>
    public interface IClient
    {
        /// <summary>
        /// Settings of the client: location, security and protocol.
        /// </summary>
        ClientSettings Settings { get; }

        /// <summary>
        /// Name the client connects under (its location).
        /// </summary>
        string Location { get; set; }

        /// <summary>
        /// True while the client is connected to the host.
        /// </summary>
        bool Started { get; }

        /// <summary>
        /// State of the connection to the host.
        /// </summary>
        HostConnectionState ConnectionState { get; }

        /// <summary>
        /// Cancelled when the client is stopped.
        /// </summary>
        CancellationTokenSource Cancellation { get; }

        /// <summary>
        /// Signaled while the client is connected.
        /// </summary>
        WaitHandle ConnectedEvent { get; }

        /// <summary>
        /// The plugins the client has loaded.
        /// </summary>
        IEnumerable<PluginRecord> Plugins { get; }

        /// <summary>
        /// Raised when the client connects or loses its connection.
        /// </summary>
        event ConnectionChangedEvent ConnectionChanged;

        /// <summary>
        /// Connect to the host with the current settings and start the plugins.
        /// </summary>
        Task StartAsync();

        /// <summary>
        /// Take over the given settings (what they leave unset stays), then connect to the host.
        /// </summary>
        Task StartAsync(ClientSettings settings);

        /// <summary>
        /// Disconnect from the host.
        /// </summary>
        Task StopAsync();

        /// <summary>
        /// Subscribe the registration's handler; the subscription id, null when the host refused it.
        /// </summary>
        Task<string> RegisterHandlerAsync(MessageRegistration<HubRequestHandler> registration);

        /// <summary>
        /// Remove a subscription; false when it was not found.
        /// </summary>
        Task<bool> UnRegisterHandlerAsync(string subscriptionId);

        /// <summary>
        /// Publish a request; the response of the client that handled it.
        /// </summary>
        Task<HubResponse> PublishRequestAsync(HubMessage message);

        /// <summary>
        /// Publish an event to all subscribed clients; false when the host did not take it.
        /// </summary>
        Task<bool> PublishEventAsync(HubMessage message);
    }
}
