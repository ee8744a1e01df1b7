/*
 * Wraps one process-wide hub client so callers can lazily connect, then send requests, publish
 * events, read and write cached data and unregister subscriptions. The constructor sets up the
 * plugin delegate and Utils, takes the singleton HubClient<IHubWinUi>.Instance and subscribes to
 * its ConnectionChanged event. Each send, publish, get and set method first awaits ConnectAsync.
 * ConnectAsync runs one caller at a time under a semaphore, returns early once the client is
 * started, and runs the prerequisite (cached in prerequisiteAcquired) before starting the client
 * over named pipes. A disconnect notification clears that cached flag and reruns the prerequisite,
 * and failures are logged and returned as default, null or false instead of thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Sdk.ClientPlatform.Client.NamedPipes;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubClientPlatformCommunication
{
    /// <summary>
    /// Disposing an instance detaches its connection handler and drops its reference to the shared
    /// client; the client itself is not stopped.
    /// </summary>
    public class HubClientPlatformCommunicationOperations : IHubClientPlatformCommunicationOperations, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Cached outcome of the last prerequisite run: true lets HandlePrerequisiteAsync skip
        /// RequisiteAsync, and a disconnect sets it back to false.
        /// </summary>
        private bool prerequisiteAcquired = false;

        /// <summary>
        /// Guards Dispose(bool) so its cleanup runs only once.
        /// </summary>
        private bool disposedValue = false;

        #endregion Private Fields

        /// <summary>
        /// Initializes an instance of <see cref="HubClientPlatformCommunicationOperations"/> class.
        /// </summary>
        /// <param name="logger">Logger instance</param>
        /// <param name="hubMessageService">Hub message service to intialize plugin delegate.</param>
        /// <param name="pluginResolver">Plugin Resolver instance.</param>
        /// <param name="clientCommunicationPreRequisite">Prerequisite handler run before connecting.</param>
        /// <exception cref="ArgumentNullException">If any of params is null.</exception>

        public HubClientPlatformCommunicationOperations(
            ILogger<HubClientPlatformCommunicationOperations> logger,
            IHubMessageService hubMessageService,
            IPluginResolver pluginResolver,
            IClientCommunicationPreRequisite clientCommunicationPreRequisite)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(hubMessageService, nameof(hubMessageService));
            Validator.ValidateObject(pluginResolver, nameof(pluginResolver));
            Validator.ValidateObject(clientCommunicationPreRequisite, nameof(clientCommunicationPreRequisite));

            // HubAppPluginDelegate.Instance is a singleton, so every construction re-initializes
            // it with this instance's logger and message service.
            HubAppPluginDelegate.Instance.Initialize(logger, hubMessageService);

            // An already-set Utils.PluginResolver is kept in preference to the injected one, so
            // the first resolver ever set stays in use across instances.
            Utils.Initialize(null, Utils.PluginResolver ?? pluginResolver);

            // Every instance shares this singleton, so connection state and the Started flag are
            // common to all of them.
            HubClient = HubClient<IHubWinUi>.Instance;
            this.logger = logger;
            this.ClientCommunicationPreRequisite = clientCommunicationPreRequisite;

            // The handler runs on every connection change of the shared client until Dispose
            // removes it.
            HubClient.ConnectionChanged += OnHubClientConnectionChanged;
            this.logger.LogInformation("HubClientPlatformCommunicationOperations: Initialization Completed");
        }

        /// <summary>
        /// Only a disconnect does anything: clearing the flag forces RequisiteAsync to run again
        /// now, so a later ConnectAsync finds the prerequisite already met if it succeeded; connect
        /// notifications are ignored.
        /// </summary>
        internal async Task OnHubClientConnectionChanged(bool connected)
        {
            if (!connected)
            {
                prerequisiteAcquired = false;
                await HandlePrerequisiteAsync().ConfigureAwait(false);
            }
        }

        #region Properties

        /// <summary>
        /// Gets an instance of Hub Client of type: <see cref="HubClient"/>
        /// </summary>
        private HubClient<IHubWinUi> HubClient { get; set; }

        /// <summary>
        /// Gets an instance of logger of type: <see cref="ILogger"/>
        /// </summary>
        private ILogger<HubClientPlatformCommunicationOperations> logger { get; }

        /// <summary>
        /// Gets an instance of Client communication prerequsite of type: <see cref="IClientCommunicationPreRequisite"/>
        /// </summary>
        private IClientCommunicationPreRequisite ClientCommunicationPreRequisite { get; }

        /// <summary>
        /// Indicatese Whether the HubClient is connected to the HubClientHost successfully.
        /// </summary>
        private bool IsHubClientConnected =>
                    HubClient?.ConnectionState == HostConnectionState.Connected;

        /// <summary>
        /// A count of 1 with a maximum of 1 lets only one ConnectAsync check and start the client
        /// at a time, so concurrent senders cannot call StartAsync twice.
        /// </summary>
        private readonly SemaphoreSlim connectSemaphoreSlim = new SemaphoreSlim(1, 1);

        #endregion Properties

        #region ConnectAsync

        /// <summary>
        /// Connects the client to hub client.
        /// </summary>
        public async Task<bool> ConnectAsync()
        {
            var semaphoreAcquired = false;
            try
            {
                // If the client's token is cancelled while waiting, OperationCanceledException is
                // caught below before semaphoreAcquired is set, so finally does not release a slot
                // that was never taken.
                await connectSemaphoreSlim.WaitAsync(HubClient.Cancellation.Token).ConfigureAwait(false);
                semaphoreAcquired = true;
                // Fast path for every call after a successful start; finally still releases the
                // semaphore.
                if (HubClient.Started) return true;

                // When the prerequisite fails the client is not started, and because the flag
                // stays false the next call runs the prerequisite again.
                if (!await HandlePrerequisiteAsync().ConfigureAwait(false))
                {
                    logger.LogCritical("Prerequisites did not complete.");
                    return false;
                }

                logger.LogInformation("Connecting to HubClientPlatformCommunication host...");

                // New settings are built on each start attempt.
                await HubClient.StartAsync(CreateClientSettings()).ConfigureAwait(false);
                logger.LogInformation("Started HubClient. {started}.", HubClient.Started);
            }
            catch (OperationCanceledException)
            {
                // A cancelled wait or start is only logged; the method then reports
                // HubClient.Started.
                logger.LogInformation(
                    "Error while connecting - Connection timed out. Connection State: {state}",
                    HubClient.ConnectionState);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while connecting. Connection State: {state}", HubClient.ConnectionState);
            }
            finally
            {
                if (semaphoreAcquired)
                {
                    connectSemaphoreSlim.Release();
                }
            }

            // The result is whether the shared client is started, not whether this call started
            // it; since every exception is swallowed, callers see only false on failure.
            return HubClient.Started;
        }

        #endregion

        #region DisconnectAsync
        /// <summary>
        /// Disconnect is part of IClientOperations and needs to be implemented.
        /// Disconnections are to be handled automatically for HubClient by HubClientHost
        /// and this method does nothing for now.
        /// </summary>
        /// <returns>Disconnection status</returns>
        public Task<bool> DisconnectAsync()
        {
            // Disconnect Call on HubClient will tear down the pipe and never reconnect
            logger.LogCritical("Disconnect Received. Ignoring.");
            logger.LogCritical("Connection State: {state} {started}", HubClient.ConnectionState, HubClient.Started);
            // Nothing is torn down here; the result is true whenever the client's state is
            // anything other than Connected.
            return Task.FromResult(!IsHubClientConnected);
        }

        #endregion DisconnectAsync

        /// <summary>
        /// Runs RequisiteAsync only while the flag is false and caches a success. For example, a
        /// first call that gets false returns false and the next call tries again; after a true,
        /// calls return true without running the prerequisite until a disconnect resets the flag.
        /// It is called from ConnectAsync under the semaphore and from the disconnect handler
        /// outside it.
        /// </summary>
        public async Task<bool> HandlePrerequisiteAsync()
        {
            if (prerequisiteAcquired is false)
            {
                // Cancellation of the client's token surfaces as an exception to the caller;
                // ConnectAsync catches it.
                var status = await this.ClientCommunicationPreRequisite.RequisiteAsync(HubClient.Location, HubClient.Cancellation.Token).ConfigureAwait(false);
                prerequisiteAcquired = status;
            }

            return prerequisiteAcquired;
        }

        #region SendMessageAsync

        /// <summary>
        /// Returns default(_Response) both when the connection fails and when publishing throws, so
        /// for a value type a failure looks the same as a genuine default response.
        /// </summary>
        public async Task<_Response> SendMessageAsync<_Request, _Response>(string message, _Request request)
        {
            try
            {
                if (!await ConnectAsync().ConfigureAwait(false))
                {
                    logger.LogCritical("Failed to send message : Unable to connect to Hub Client Communication Service {state}", HubClient.ConnectionState);
                    return default(_Response);
                }

                logger.LogInformation("Sending message");
                return await HubClient.PublishRequestAsync<_Request, _Response>(message, request).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(SendMessageAsync));
                return default(_Response);
            }
        }

        /// <summary>
        /// Same connect-then-publish flow for a HubMessage, with null standing for failure.
        /// </summary>
        public async Task<HubResponse> SendMessageAsync(HubMessage request)
        {
            try
            {
                if (!await ConnectAsync().ConfigureAwait(false))
                {
                    logger.LogCritical("Failed to send message : Unable to connect to Hub Client Communication Service {state}", HubClient.ConnectionState);
                    return null;
                }

                logger.LogInformation("Sending message");
                return await HubClient.PublishRequestAsync(request).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(SendMessageAsync));
                return null;
            }
        }

        /// <summary>
        /// Publishes a request identified only by the type argument, with no payload; failure
        /// yields default(_ContentType).
        /// </summary>
        public async Task<_ContentType> SendMessageAsync<_ContentType>()
        {
            try
            {
                if (!await ConnectAsync().ConfigureAwait(false))
                {
                    logger.LogCritical("Failed to send message : Unable to connect to Hub Client Communication Service {state}", HubClient.ConnectionState);
                    return default(_ContentType);
                }

                logger.LogInformation("Sending message {contentType}", typeof(_ContentType));

                return await HubClient.PublishRequestAsync<_ContentType>().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while SendMessageAsync. {contentType}", typeof(_ContentType));
                return default(_ContentType);
            }
        }

        #endregion SendMessageAsync

        #region PublishEventAsync

        /// <summary>
        /// Sends an event whose HubMessage carries only the given Name; false means the connection
        /// or publish failed.
        /// </summary>
        public async Task<bool> PublishEventAsync(string messageName)
        {
            try
            {
                if (!await ConnectAsync().ConfigureAwait(false))
                {
                    logger.LogCritical("Failed to publish event : Unable to connect to Hub Client Communication Service {state}", HubClient.ConnectionState);
                    return false;
                }

                logger.LogInformation("Publishing message {name}", messageName);
                logger.LogError("Connection state : {state}", HubClient.ConnectionState);
                return await HubClient.PublishEventAsync(new HubMessage { Name = messageName }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(PublishEventAsync));
                return false;
            }
        }

        /// <summary>
        /// Named event carrying typed content; any failure is logged and reported as false.
        /// </summary>
        public async Task<bool> PublishEventAsync<T>(string messageName, T eventContent)
        {
            try
            {
                if (!await ConnectAsync().ConfigureAwait(false))
                {
                    logger.LogCritical("Failed to publish event : Unable to connect to Hub Client Communication Service {state}", HubClient.ConnectionState);
                    return false;
                }

                logger.LogInformation("Publishing message {name}", messageName);
                logger.LogCritical("Connection state : {state}", HubClient.ConnectionState);

                return await HubClient.PublishEventAsync<T>(messageName, eventContent).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(PublishEventAsync));
                return false;
            }
        }

        /// <summary>
        /// For protobuf messages; the null check comes after connecting, so a null content still
        /// triggers a connection attempt before returning false.
        /// </summary>
        public async Task<bool> PublishEventAsync<T>(T eventContent) where T : IMessage<T>
        {
            try
            {
                if (!await ConnectAsync().ConfigureAwait(false))
                {
                    logger.LogCritical("Failed to publish event : Unable to connect to Hub Client Communication Service {state}", HubClient.ConnectionState);
                    return false;
                }
                if (eventContent == null)
                {
                    logger.LogCritical("Failed to publish event : eventContent cannot be published {type}", typeof(T));
                    return false;
                }
                logger.LogInformation("Publishing message");
                return await HubClient.PublishEventAsync<T>(eventContent).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(PublishEventAsync));
                return false;
            }
        }

        #endregion PublishEventAsync

        #region DelegatesMethods

        /// <summary>
        /// default(T) is returned on connection failure or exception, as well as whenever the cache
        /// itself yields default, so callers cannot tell these cases apart from the result alone.
        /// </summary>
        public async Task<T> GetDataAsync<T>(string cacheName, string dataName)
        {
            try
            {
                if (!await ConnectAsync().ConfigureAwait(false))
                {
                    logger.LogCritical("Failed to get data : Unable to connect to Hub Client Communication Service {state}", HubClient.ConnectionState);
                    return default(T);
                }

                logger.LogDebug("Getting Data {cacheName}:{dataName}", cacheName, dataName);
                // Get the data from cache
                var response = await HubClient.GetDataAsync<T>(cacheName, dataName).ConfigureAwait(false);
               
                return response;
                
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetDataAsync));
                return default(T);
            }
        }

        /// <summary>
        /// Returns the string produced by the client's SetDataAsync, or null when connecting or
        /// setting fails.
        /// </summary>
        public async Task<string> SetDataAsync<T>(string cacheName, string dataName, T data)
        {
            try
            {
                if (!await ConnectAsync().ConfigureAwait(false))
                {
                    logger.LogCritical("Failed to get data : Unable to connect to Hub Client Communication Service {state}", HubClient.ConnectionState);
                    return null;
                }

                logger.LogInformation("Getting Data");
                // Set the data in cache
                return await HubClient.SetDataAsync<T>(cacheName, dataName, data).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(SetDataAsync));
                return null;
            }
        }
        #endregion DelegatesMethods

        #region public methods

        /// <summary>
        /// Does not call ConnectAsync. It looks up the entry stored under the subscription name,
        /// awaits it to get the message name, and unregisters the handler for that message name.
        /// The entry stays in HcfSubscriptions, and errors are only logged.
        /// </summary>
        public async Task UnRegisterSubscriptionAsync(string subscriptionName)
        {
            try
            {
                // A blank name or a name with no stored entry is logged and ignored without
                // throwing.
                if (string.IsNullOrWhiteSpace(subscriptionName)
                    || false == HubAppPluginDelegate.Instance.HcfSubscriptions.TryGetValue(subscriptionName,
                    out var sub))
                {
                    logger.LogError("Subscription name is invalid, {SubscriptionName}", subscriptionName);
                    return;
                }

                var messageName = await sub.ConfigureAwait(false);
                var result = await HubClient.UnRegisterHandlerAsync(messageName).ConfigureAwait(false);

                logger.LogDebug("Unregistered {SubscriptionName} {Result}", subscriptionName, result);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(UnRegisterSubscriptionAsync));
            }
        }

        #endregion public methods

        #region Dispose

        /// <summary>
        /// Only managed cleanup happens, and only when disposing is true. Afterwards HubClient is
        /// null, so methods that dereference it must not be called on a disposed instance.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The handler is removed before the reference is cleared; the shared client
                    // keeps running for other users.
                    HubClient.ConnectionChanged -= OnHubClientConnectionChanged;
                    HubClient = null;

                    connectSemaphoreSlim.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion Dispose

        #region HelperMethods

        /// <summary>
        /// Named-pipe settings with admin disabled; a new instance is created on each call.
        /// </summary>
        private ClientSettings CreateClientSettings()
        {
            var settings = new ClientSettings()
            {
                Protocol = new ProtocolSettings()
                {
                    NamedPipes = new NamedPipesProtocolSettings()
                    {
                        PipeName = "EvteTo.Hub.HubHostPipe"
                    }
                },
                Security = new ClientSecurity()
                {
                    DisableAdmin = true
                }
            };

            return settings;
        }
        #endregion HelperMethods
    }
}
