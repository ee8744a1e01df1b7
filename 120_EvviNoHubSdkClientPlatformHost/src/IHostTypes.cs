using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.Host.Protocols.NamedPipes;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.NamedPipes;
using Google.Protobuf.WellKnownTypes;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host
{
    /// <summary>
    /// This event is publish whenever a client connects to the host and authenticates.
    /// </summary>
    public delegate void ProtocolAuthenticated(object protocolContext, bool authenticated);

    /// <summary>
    /// Client must supply an event to this delegate
    /// so that host can communicate with it to provide settings.
    /// </summary>
    public delegate Task<ClientSettingsResponse> ClientSettingsRequestNeededEvent(ClientSettingsRequest settingsRequest, bool authenticated, object clientContext);

    ///<summary>
    /// Defines the host object used to interact with all CSP clients.
    ///</summary>
    public interface IHost : System.IDisposable
    {
        /// <summary>
		/// Gets the host settings.
		/// </summary>
		HostSettings Settings { get; }

		/// <summary>
		/// Gets a cancellation token that will get marked cancelled when the host is stopping.
		/// </summary>
		CancellationTokenSource Cancellation { get; }

        /// <summary>
		/// Gets the certificates used to secure client / host communication,
		/// </summary>
		CertUtils Certs { get; }
        
        /// <summary>
        /// Whether the host has been successfully started.
        /// </summary>
        bool Started { get; }

         /// <summary>
        /// Starts the host.  It will start listening on all configured ports.
        /// </summary>
        Task<bool> StartAsync();

        /// <summary>
        /// Stops host.  It will drop all connections.
        /// </summary>
        Task Stop();

        /// <summary>
        /// Used to retrieve settings for newly authenticated clients.
        /// </summary>
        ClientSettingsRequestNeededEvent OnClientSettingsRequestNeeded { get; set; }

        /// <summary>
        /// Requests that host stops the MessageStream on the specified client.
        /// </summary>
        Task<Google.Protobuf.WellKnownTypes.Empty> StopMessageStream(string clientId);

        /// <summary>
        /// Subscribes a client to receive events of a certain type.  It is not necessary
        /// to call this with events that a client is registered to receive via ClientHandlerRegistration 
        /// as that registration process automatically has the effect of the client being subscribed to those events.
        /// </summary>
        Task<SubscribeRespsonse> Subscribe(string clientId, SubscribeRequest request);

        /// <summary>
        /// Removes a client subscription to events of a certain type.  Event types that a client is
        /// registered to handle via ClientHandlerRegistration will remain subscribed.
        /// </summary>
        Task<SubscribeRespsonse> Unsubscribe(string clientId, UnsubscribeRequest request);

        /// <summary>
		/// Causes host to forward the supplied event to all subscribed clients.
        /// </summary>
		Task<HubResponse> PublishEvent(string clientId, HubMessage message);

		/// <summary>
        /// Causes host to forward the supplied request to one client registered as a handler for the supplied request.
        /// </summary>
		Task<HubResponse> PublishRequest(string clientId, HubMessage message);

        /// <summary>
		/// Checks to see if message is registered for any client.
        /// </summary>
		Task<bool> IsMessageRegistered(string clientId, HubMessage message);

        /// <summary>
        /// Returns the flag mask that represents all types of subscriptions for a message that
        /// are currently registered.
        /// </summary>
        Task<uint> GetMessageRegistrationMask(string clientId, HubMessage message);
    }

    /// <summary>
    /// Suppled by client to create pipes.
    /// </summary>
    public delegate ServerPipe CreatePipeEvent(string pipeName);

    /// <summary>
    /// Used to identify a custom host protocol.
    /// </summary>
    public interface IHostProtocol
    {
        /// <summary>
        /// Identifies which IPC transport this custom protocol provides.
        /// </summary>
        IpcProtocol ProtocolType { get; }
    }

    /// <summary>
    /// Implemented by host protocol handlers
    /// </summary>
    public interface IHostProtocolHandler
    {
        /// <summary>
        /// The transport this handler serves. A host can match handlers to protocols with it.
        /// </summary>
        IpcProtocol Protocol { get; } 

        /// <summary>
        /// Starts the protocol to listen for clients.
        /// </summary>
        void Start(HubHost host);

        /// <summary>
        /// Stops the protocol, closes and disposes protocol resources.
        /// </summary>
        Task Stop();
    }

    /// <summary>
    /// One live client connection: messages are written out to it, and responses are read back one
    /// by one.
    /// </summary>
    internal interface IProtocolHandler : System.IDisposable
    {
        /// <summary>
        /// The transport this connection uses.
        /// </summary>
        IpcProtocol Protocol { get; }
        /// <summary>
        /// Sends one message to the client. The returned task finishes when the write is done.
        /// </summary>
        Task WriteMessage(HubMessage message);
        /// <summary>
        /// Waits for the client's next response. May give null, for example on cancellation, and
        /// callers must handle that.
        /// </summary>
        Task<HubResponse> GetNextResponse(CancellationToken cancellation);
    }

    /// <summary>
    /// Access to the shared local data cache. SetProviderFactory must be called before any cache
    /// operation, because each operation creates providers through the factory. Dropping all tables
    /// including host-only ones also resets the stored certificates.
    /// </summary>
    public interface ICacheManager
    {
        /// <summary>
        /// Gets the settings used by provider factory.
        /// </summary>
        ICacheFileDbSettings Settings { get; }
        
        /// <summary>
        /// Gets the provider
        /// </summary>
        ICacheProvider Provider { get; }

        /// <summary>
        /// Sets the factory used to create providers.
        /// </summary>
        ICacheManager SetProviderFactory(ICacheProviderFactory providerFactory);

        /// <summary>
        /// Gets the provider factory
        /// </summary>
        ICacheProviderFactory ProviderFactory { get; }

        /// <summary>
        /// Closes provider
        /// </summary>
        void CloseProvider();

        /// <summary>
        /// Gets the table (collection) with the provided name.
        /// </summary>
        ICacheTable GetCache(string name, bool create = true);

        /// <summary>
        /// Gets (and optionally creates) the table (collection)  with the provided name.
        /// </summary>
        Task<ICacheTable> GetCacheAsync(string name, bool create = true);

        /// <summary>
        /// Drops the table with the specified name.
        /// </summary>
        int DropCache(string name);

        /// <summary>
        /// Drops the table with the specified name.
        /// </summary>
        Task<int> DropCacheAsync(string name);

        /// <summary>
        /// Drops all tables
        /// </summary>
        void DropAll(bool dropHostOnlyTables = false);

        /// <summary>
        /// Drops all tables
        /// </summary>
        Task DropAllAsync(bool dropHostOnlyTables = false);
    }
}
