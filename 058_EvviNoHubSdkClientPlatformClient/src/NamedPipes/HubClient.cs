using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Google.Protobuf;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.NamedPipes;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client.NamedPipes
{
    /// <summary>
    /// The client of the hub host for the plugins of type T, over the host's named pipe. It connects
    /// under the location named after T ("IWin32Agent" connects as "Win32Agent"), takes its plugins from
    /// the plugin resolver's container named after T, and starts them once connected.
    /// Every exchange with the host is a <see cref="HubMessageWrapper"/>: the host answers a request of
    /// the client under the request's id, and hands on the messages of other clients as
    /// <see cref="HubMessage"/>s, which the client answers with a <see cref="HubResponse"/> under the
    /// message's id when the publisher waits for one.
    /// </summary>
    /// <typeparam name="T">The plugin type.</typeparam>
    public class HubClient<T> : IClient
        where T : IClientPlugin
    {
        /// <summary>
        /// Name of the request by which the host finds out whether a client runs as an administrator.
        /// </summary>
        public const string AdminChallengeName = "AdminChallenge";

        private const int ConnectTimeoutMilliseconds = 5000;

        private static readonly Lazy<HubClient<T>> instance = new Lazy<HubClient<T>>(() => new HubClient<T>());

        private readonly ConcurrentDictionary<string, TaskCompletionSource<HubMessageWrapper>> pendingRequests = new ConcurrentDictionary<string, TaskCompletionSource<HubMessageWrapper>>();
        private readonly ConcurrentDictionary<string, MessageRegistration<HubRequestHandler>> registrations = new ConcurrentDictionary<string, MessageRegistration<HubRequestHandler>>();
        private readonly List<PluginRecord> plugins = new List<PluginRecord>();
        private readonly SemaphoreSlim startSync = new SemaphoreSlim(1, 1);
        private readonly ManualResetEvent connectedEvent = new ManualResetEvent(false);
        private ClientPipe pipe;

        public HubClient()
        {
            var name = typeof(T).Name;
            Settings = new ClientSettings
            {
                Location = name.Length > 1 && name[0] == 'I' && char.IsUpper(name[1]) ? name.Substring(1) : name,
                PluginContainer = name,
            };
        }

        /// <summary>
        /// The client of the process for plugin type T.
        /// </summary>
        public static HubClient<T> Instance => instance.Value;

        /// <inheritdoc />
        public ClientSettings Settings { get; }

        /// <inheritdoc />
        public string Location
        {
            get => Settings.Location;
            set => Settings.Location = value ?? string.Empty;
        }

        /// <summary>
        /// Id the host gave the connection.
        /// </summary>
        public string ClientId { get; private set; }

        /// <inheritdoc />
        public bool Started { get; private set; }

        /// <inheritdoc />
        public HostConnectionState ConnectionState { get; private set; } = HostConnectionState.Disconnected;

        /// <inheritdoc />
        public CancellationTokenSource Cancellation { get; private set; } = new CancellationTokenSource();

        /// <inheritdoc />
        public WaitHandle ConnectedEvent => connectedEvent;

        /// <inheritdoc />
        public IEnumerable<PluginRecord> Plugins
        {
            get
            {
                lock (plugins)
                    return plugins.ToArray();
            }
        }

        /// <inheritdoc />
        public event ConnectionChangedEvent ConnectionChanged;

        /// <inheritdoc />
        public Task StartAsync(ClientSettings settings)
        {
            if (settings != null)
                Settings.MergeFrom(settings);
            return StartAsync();
        }

        /// <inheritdoc />
        public async Task StartAsync()
        {
            await startSync.WaitAsync().ConfigureAwait(false);
            try
            {
                if (Started)
                    return;

                if (Cancellation.IsCancellationRequested)
                    Cancellation = new CancellationTokenSource();

                var pipeName = Settings.Protocol?.NamedPipes?.PipeName;
                if (pipeName.IsNullOrEmpty())
                {
                    Utils.Logger?.LogError("Client | {clientLocation} | {currentMethod} | No pipe name in the settings.", Location, Utils.GetCurrentMethod());
                    ConnectionState = HostConnectionState.ErrorHostNotValid;
                    return;
                }

                var newPipe = new ClientPipe(pipeName);
                newPipe.DataReceived += OnDataReceived;
                newPipe.PipeClosed += OnPipeClosed;
                try
                {
                    await newPipe.ConnectAsync(ConnectTimeoutMilliseconds, Cancellation.Token).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Utils.Logger?.LogWarning("Client | {clientLocation} | {currentMethod} | Host not reachable on {pipeName}: {reason}", Location, Utils.GetCurrentMethod(), pipeName, ex.Message);
                    newPipe.Dispose();
                    ConnectionState = HostConnectionState.ErrorHostNotReachable;
                    return;
                }

                pipe = newPipe;
                var response = (await SendAsync(new HubMessageWrapper { ConnectRequestMsg = CreateConnectRequest() }).ConfigureAwait(false)).ConnectResponseMsg;
                ConnectionState = response?.ConnectionState ?? HostConnectionState.Error;
                if (ConnectionState != HostConnectionState.Connected)
                {
                    Utils.Logger?.LogWarning("Client | {clientLocation} | {currentMethod} | Connection refused: {connectionState} {errorMessage}", Location, Utils.GetCurrentMethod(), ConnectionState, response?.ErrorMessage);
                    newPipe.PipeClosed -= OnPipeClosed;
                    newPipe.Close(true);
                    return;
                }

                ClientId = response.Id;
                Started = true;
                connectedEvent.Set();
                Utils.Logger?.LogDebug("Client | {clientId} | {clientLocation} | {currentMethod} | Connected.", ClientId, Location, Utils.GetCurrentMethod());

                // Subscriptions made before a reconnect are made again: the host forgets a client's
                // subscriptions with its connection.
                if (!registrations.IsEmpty)
                    await SubscribeAsync(registrations.Values.Select(x => x.Subscription)).ConfigureAwait(false);

                OnConnectionChanged(true);
                Task.Run(StartPluginsAsync).Forget();
            }
            catch (Exception ex)
            {
                Utils.Logger?.LogError(ex, "Client | {clientLocation} | {currentMethod}", Location, Utils.GetCurrentMethod());
                pipe?.Close(true);
            }
            finally
            {
                startSync.Release();
            }
        }

        /// <inheritdoc />
        public Task StopAsync()
        {
            Cancellation.Cancel();
            pipe?.Close(true);
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public async Task<string> RegisterHandlerAsync(MessageRegistration<HubRequestHandler> registration)
        {
            var subscription = registration.Subscription;
            if (subscription.Id.IsNullOrEmpty())
                subscription.Id = ObjectId.GenerateNewId().ToString();

            registrations[subscription.Id] = registration;
            if (!Started)
                return subscription.Id;

            var response = await SubscribeAsync(new[] { subscription }).ConfigureAwait(false);
            if (response == null || response.FailureCount > 0)
            {
                Utils.Logger?.LogWarning("Client | {clientLocation} | {currentMethod} | Subscription refused: {subscriptionName} {errorMessage}", Location, Utils.GetCurrentMethod(), subscription.Name, response?.Subscriptions.FirstOrDefault()?.ErrorMessage);
                registrations.TryRemove(subscription.Id, out _);
                return null;
            }

            return subscription.Id;
        }

        /// <inheritdoc />
        public async Task<bool> UnRegisterHandlerAsync(string subscriptionId)
        {
            if (subscriptionId.IsNullOrEmpty() || !registrations.TryRemove(subscriptionId, out _))
                return false;

            if (Started)
                await SendAsync(new HubMessageWrapper { UnsubscribeRequestMsg = new UnsubscribeRequest { Ids = { subscriptionId } } }).ConfigureAwait(false);
            return true;
        }

        /// <inheritdoc />
        public async Task<HubResponse> PublishRequestAsync(HubMessage message)
        {
            message.Wait = true;
            return (await PublishAsync(message).ConfigureAwait(false)).HubResponseMsg;
        }

        /// <inheritdoc />
        public async Task<bool> PublishEventAsync(HubMessage message)
        {
            message.Wait = false;
            var status = (await PublishAsync(message).ConfigureAwait(false)).HubResponseMsg?.Status;
            return status == MessageStatus.Streaming || status == MessageStatus.Ok;
        }

        private Task<HubMessageWrapper> PublishAsync(HubMessage message)
        {
            if (message.Id.IsNullOrEmpty())
                message.Id = ObjectId.GenerateNewId().ToString();
            message.Source = Location;
            return SendAsync(new HubMessageWrapper { HubMessageMsg = message });
        }

        private async Task<SubscribeRespsonse> SubscribeAsync(IEnumerable<Subscription> subscriptions)
        {
            return (await SendAsync(new HubMessageWrapper { SubscribeRequestMsg = new SubscribeRequest { Subscriptions = { subscriptions } } }).ConfigureAwait(false)).SubscribeResponseMsg;
        }

        private ConnectRequest CreateConnectRequest()
        {
            var security = Settings.Security;
            var request = new ConnectRequest
            {
                Location = Location,
                ClientSecret = security?.ClientSecret ?? string.Empty,
                NewClientSecret = security?.NewClientSecret ?? string.Empty,
            };
            if (security?.Certs != null)
                request.PipeSettings = new PipeConnectSetting { Certs = security.Certs };
            return request;
        }

        /// <summary>
        /// Send a request to the host and wait for its answer; throws when the client is not connected or
        /// loses its connection first.
        /// </summary>
        private async Task<HubMessageWrapper> SendAsync(HubMessageWrapper wrapper)
        {
            var currentPipe = pipe ?? throw new InvalidOperationException("Client not connected.");
            wrapper.Id = ObjectId.GenerateNewId().ToString();
            var answer = new TaskCompletionSource<HubMessageWrapper>(TaskCreationOptions.RunContinuationsAsynchronously);
            pendingRequests[wrapper.Id] = answer;
            try
            {
                using (currentPipe.Cancellation.Token.Register(() => answer.TrySetCanceled()))
                {
                    await currentPipe.WriteBytesAsync(wrapper.ToByteArray()).ConfigureAwait(false);
                    return await answer.Task.ConfigureAwait(false);
                }
            }
            finally
            {
                pendingRequests.TryRemove(wrapper.Id, out _);
            }
        }

        private void OnDataReceived(object sender, PipeEventArgs args)
        {
            try
            {
                var wrapper = HubMessageWrapper.Parser.ParseFrom(args.Data);
                if (wrapper.ValueCase == HubMessageWrapper.ValueOneofCase.HubMessageMsg)
                {
                    // Handled off the reading loop, so that a handler may publish and wait for answers.
                    Task.Run(() => HandleMessageAsync((BasicPipe)sender, wrapper.HubMessageMsg)).Forget();
                }
                else if (pendingRequests.TryGetValue(wrapper.Id, out var answer))
                {
                    answer.TrySetResult(wrapper);
                }
                else
                {
                    Utils.Logger?.LogWarning("Client | {clientId} | {clientLocation} | {currentMethod} | {requestId} | {messageType} | No request waits for this answer.", ClientId, Location, Utils.GetCurrentMethod(), wrapper.Id, wrapper.ValueCase);
                }
            }
            catch (Exception ex)
            {
                Utils.Logger?.LogWarning(ex, "Client | {clientId} | {clientLocation} | {currentMethod}", ClientId, Location, Utils.GetCurrentMethod());
            }
        }

        private async Task HandleMessageAsync(BasicPipe from, HubMessage message)
        {
            HubResponse response;
            try
            {
                if (registrations.TryGetValue(message.SubscriptionId, out var registration))
                    response = await registration.Handler(message).ConfigureAwait(false);
                else if (message.Name == AdminChallengeName)
                    response = AnswerAdminChallenge(message);
                else
                    response = new HubResponse { Status = MessageStatus.NotFound, ErrorMessage = "Subscription not found" };
            }
            catch (Exception ex)
            {
                Utils.Logger?.LogError(ex, "Client | {clientId} | {clientLocation} | {currentMethod} | {messageId} | {messageName}", ClientId, Location, Utils.GetCurrentMethod(), message.Id, message.Name);
                response = new HubResponse { Status = MessageStatus.InternalServerError, ErrorMessage = ex.Message };
            }

            if (!message.Wait)
                return;

            response = response ?? new HubResponse { Status = MessageStatus.NoContent };
            response.Id = message.Id;
            try
            {
                await from.WriteBytesAsync(new HubMessageWrapper { Id = message.Id, HubResponseMsg = response }.ToByteArray()).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Utils.Logger?.LogWarning("Client | {clientId} | {clientLocation} | {currentMethod} | {messageId} | Response not sent: {reason}", ClientId, Location, Utils.GetCurrentMethod(), message.Id, ex.Message);
            }
        }

        /// <summary>
        /// The host asks for the text of a file that only an administrator can read (an empty name when
        /// it does not check); a client whose settings disable admin rights does not answer with it.
        /// </summary>
        private HubResponse AnswerAdminChallenge(HubMessage message)
        {
            if (Settings.Security?.DisableAdmin == true)
                return new HubResponse { Status = MessageStatus.NotSupported };

            var challengeFile = message.Content.ExtractValue<string>(string.Empty);
            try
            {
                var text = challengeFile.IsNullOrEmpty() ? string.Empty : File.ReadAllText(challengeFile);
                return new HubResponse { Status = MessageStatus.Ok, Content = text.ToHubData() };
            }
            catch (Exception ex)
            {
                Utils.Logger?.LogDebug("Client | {clientId} | {clientLocation} | {currentMethod} | Not an administrator: {reason}", ClientId, Location, Utils.GetCurrentMethod(), ex.Message);
                return new HubResponse { Status = MessageStatus.NotFound };
            }
        }

        private void OnPipeClosed(object sender, EventArgs args)
        {
            if (!ReferenceEquals(sender, pipe))
                return;

            var wasStarted = Started;
            Started = false;
            ConnectionState = HostConnectionState.Disconnected;
            connectedEvent.Reset();
            Utils.Logger?.LogDebug("Client | {clientId} | {clientLocation} | {currentMethod} | Disconnected.", ClientId, Location, Utils.GetCurrentMethod());
            if (wasStarted)
                OnConnectionChanged(false);
        }

        private void OnConnectionChanged(bool connected)
        {
            var handlers = ConnectionChanged;
            if (handlers == null)
                return;
            foreach (ConnectionChangedEvent handler in handlers.GetInvocationList())
                Task.Run(() => handler(connected)).Forget();
        }

        /// <summary>
        /// Load the plugins from the plugin resolver (once) and start those not started yet.
        /// </summary>
        private async Task StartPluginsAsync()
        {
            lock (plugins)
            {
                if (plugins.Count == 0)
                {
                    var provider = Utils.PluginResolver?.GetServiceProvider(Settings.PluginContainer);
                    var found = provider?.GetService(typeof(IEnumerable<T>)) as IEnumerable<T>;
                    plugins.AddRange((found ?? Enumerable.Empty<T>()).Select(x => new PluginRecord(x)));
                }
            }

            foreach (var plugin in Plugins.Where(x => !x.Started))
            {
                try
                {
                    await plugin.Plugin.OnStartup(this).ConfigureAwait(false);
                    plugin.Started = true;
                }
                catch (Exception ex)
                {
                    Utils.Logger?.LogError(ex, "Client | {clientId} | {clientLocation} | {currentMethod} | {pluginName}", ClientId, Location, Utils.GetCurrentMethod(), plugin.Name);
                }
            }
        }
    }
}
