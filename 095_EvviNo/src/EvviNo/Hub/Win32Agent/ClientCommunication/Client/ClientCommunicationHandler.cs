/*
 * Wraps a hub client of type T behind a lazy, retrying start, so each publish, event and data call
 * first makes sure the connection is up. StartAsync runs under a one-slot semaphore. It picks the
 * client, waits for the hub agent to report Active, starts the client over named pipes, then polls
 * the client's plugins until all report started. Each public call goes through WaitForStartAsync,
 * which reruns StartAsync when the client is not both started and initialized. Publish and data
 * failures are logged and turned into default results (default value, null or empty string)
 * instead of being thrown.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Sdk.ClientPlatform.Client.NamedPipes;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Client
{
    /// <summary>
    /// T picks which HubClient&lt;T&gt; instance is used, and its type name prefixes every log
    /// line.
    /// </summary>
    public sealed class ClientCommunicationHandler<T> : IHandleCommunication, IAsyncDisposable where T : IClientPlugin
    {
        private const string HubClientSendFailureMessage = "{ClientType} Failed to send message on Hub Client Communication";
        private readonly ILogger<ClientCommunicationHandler<T>> logger;
        private readonly IProcessWrapper processWrapper;
        private readonly IHubAgentStatus hubAgentStatus;

        /// <summary>
        /// One-slot semaphore, so only one caller at a time runs the start sequence; concurrent
        /// callers wait here and then see the finished state.
        /// </summary>
        private readonly SemaphoreSlim tryConnectSync = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        private IClient hubClient;
        /// <summary>
        /// True only after every plugin reported started; set back to false when a start step fails
        /// or throws, so the next call retries.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Token from the latest StartAsync that got past the lock, reused by the retry and delay
        /// loops. Until then it is None, so a start set off by a publish call cannot be cancelled.
        /// </summary>
        private CancellationToken cancellation = CancellationToken.None;

        public ClientCommunicationHandler(IProcessWrapper processWrapper, IHubAgentStatus hubAgentStatus, ILogger<ClientCommunicationHandler<T>> logger)
        {
            Enforce.NotNull(processWrapper, nameof(processWrapper));
            Enforce.NotNull(hubAgentStatus, nameof(hubAgentStatus));
            Enforce.NotNull(logger, nameof(logger));
            this.processWrapper = processWrapper;
            this.hubAgentStatus = hubAgentStatus;
            this.logger = logger;
        }

        public async Task StartAsync(CancellationToken cancellation)
        {
            if (cancellation.IsCancellationRequested)
            {
                this.logger.LogInformation("{clientType} Not starting. Cancellation has been requested.", typeof(T).Name);
                return;
            }

            // Fast path without the lock; the same check is repeated after the lock because
            // another caller may have finished starting while this one waited.
            if ((this.hubClient?.Started ?? false) && this.initialized)
            {
                return;
            }

            var obtainedLock = false;

            try
            {
                this.logger.LogInformation("{clientType} Starting hubclient. Waiting for initialization lock.", typeof(T).Name);

                // If the token is cancelled while waiting, WaitAsync throws; the catch logs it and
                // obtainedLock stays false, so the finally does not release a slot that was never
                // taken.
                await this.tryConnectSync.WaitAsync(cancellation).ConfigureAwait(false);

                obtainedLock = true;

                if (cancellation.IsCancellationRequested || ((this.hubClient?.Started ?? false) && this.initialized))
                {
                    return;
                }

                this.cancellation = cancellation;

                this.logger.LogInformation("{clientType} Starting hubclient.", typeof(T).Name);
                this.CreateClient();

                // Waits for the hub agent before connecting; a cancellation during its delay
                // throws into the catch below and leaves initialized false.
                await this.HostStartedAsync().ConfigureAwait(false);

                // StartClientAsync has already logged the failure and cleared initialized, so
                // returning here lets the next WaitForStartAsync try again.
                if (!await this.StartClientAsync().ConfigureAwait(false))
                {
                    return;
                }

                this.initialized = await this.StartPluginsAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "{clientType} Failed to start client. ConnectionState: {connectionState}", typeof(T).Name, this.hubClient?.ConnectionState);
                this.initialized = false;
            }
            finally
            {
                if (obtainedLock)
                {
                    this.tryConnectSync.Release();
                }
            }
        }

        /// <summary>
        /// Every publish overload follows one pattern: log, ensure start, forward to the hub
        /// client, and return default(TResponse) when the start fails or the call throws, so a
        /// failure looks the same as a default response.
        /// </summary>
        public async Task<TResponse> PublishRequestAsync<TRequest, TResponse>(string message, TRequest request)
        {
            var response = default(TResponse);

            try
            {
                this.logger.LogDebug("{clientType} Sending request with name: {message} type: {requestType}",
                    typeof(T).Name, message, typeof(TRequest).Name);

                if (!(await WaitForStartAsync("Failed to send \"" + typeof(TRequest).Name + "\" message").ConfigureAwait(false)))
                {
                    return response;
                }

                response = await this.hubClient.PublishRequestAsync<TRequest, TResponse>(message, request).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "{clientType} Failed to send message on Hub Client Communication", typeof(T).Name);
            }

            return response;
        }

        public async Task<TResponse> PublishRequestAsync<TRequest, TResponse>(TRequest request) where TRequest : IMessage
        {
            var response = default(TResponse);
            try
            {
                this.logger.LogDebug("{clientType} Sending request with type: {requestType}",
                    typeof(T).Name, typeof(TRequest).Name);

                if (!(await WaitForStartAsync("Failed to send \"" + typeof(TRequest).Name + "\" message").ConfigureAwait(false)))
                {
                    return response;
                }

                response = await this.hubClient.PublishRequestAsync<TRequest, TResponse>(request).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "{clientType} Failed to send message on Hub Client Communication", typeof(T).Name);
            }

            return response;
        }

        public async Task<TResponse> PublishRequestAsync<TRequest, TResponse>(TRequest request, string correlationId)
            where TRequest : IMessage
        {
            var response = default(TResponse);
            try
            {
                this.logger.LogDebug("{ClientType} Sending request with type: {RequestType}",
                    typeof(T).Name, typeof(TRequest).Name);

                if (!(await this.WaitForStartAsync($"Failed to send \"{typeof(TRequest).Name}\" message").ConfigureAwait(false)))
                {
                    return response;
                }

                // The raw string is wrapped in a CorrelationId for the hub client's overload.
                response = await this.hubClient.PublishRequestAsync<TRequest, TResponse>(request, new CorrelationId(correlationId)).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, HubClientSendFailureMessage, typeof(T).Name);
            }

            return response;
        }

        public async Task<HubResponse> PublishRequestAsync(HubMessage request)
        {
            // Stays null when the client cannot be started or the call throws.
            HubResponse response = null;

            try
            {
                this.logger.LogDebug("{clientType} Sending request with type: {requestType}",
                    typeof(T).Name, nameof(HubMessage));

                if (!(await WaitForStartAsync($"Failed to send {nameof(HubMessage)}").ConfigureAwait(false)))
                {
                    return response;
                }

                response = await this.hubClient.PublishRequestAsync(request).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "{clientType} Failed to send message on Hub Client Communication", typeof(T).Name);
            }

            return response;
        }

        public async Task PublishEventAsync(string message)
        {
            try
            {
                this.logger.LogDebug("{clientType} Publishing event on Client Communication channel : {message}", typeof(T).Name, message);

                if (!(await WaitForStartAsync("Failed to send \"" + message + "\" event").ConfigureAwait(false)))
                {
                    return;
                }

                await this.hubClient.PublishEventAsync(message).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "{clientType} Failed to send event on Hub Client Communication", typeof(T).Name);
            }
        }

        public async Task PublishEventAsync<TContentType>(string message, TContentType content)
        {
            try
            {
                this.logger.LogDebug("{clientType} Sending event with name: {message} type: {requestType}",
                    typeof(T).Name, message, typeof(TContentType).Name);

                if (!(await WaitForStartAsync("Failed to send \"" + message + "\" event").ConfigureAwait(false)))
                {
                    return;
                }

                await this.hubClient.PublishEventAsync(message, content).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "{clientType} Failed to send event on Hub Client Communication", typeof(T).Name);
            }
        }

        public async Task PublishEventAsync<TContentType>(TContentType content) where TContentType : IMessage
        {
            try
            {
                this.logger.LogDebug("{clientType} Publishing {contentType} event on Client Communication channel", typeof(T).Name, typeof(TContentType));

                if (!(await WaitForStartAsync($"Failed to send event type \"{typeof(TContentType)}\"").ConfigureAwait(false)))
                {
                    return;
                }

                await this.hubClient.PublishEventAsync(content).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "{clientType} Failed to send event on Hub Client Communication", typeof(T).Name);
            }
        }

        /// <summary>
        /// Returns default(T_DataType) both when the client cannot start and when the hub call
        /// throws.
        /// </summary>
        public async Task<T_DataType> GetDataAsync<T_DataType>(string cacheName, string dataName)
        {
            try
            {

                if (!(await WaitForStartAsync("Failed to get \"" + dataName + "\" data").ConfigureAwait(false)))
                {
                    return default;
                }

                this.logger.LogInformation("{clientType} Getting Data {CacheName} {DataName}", typeof(T).Name, cacheName, dataName);
                return await this.hubClient.GetDataAsync<T_DataType>(cacheName, dataName).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "{clientType} Error while GetDataAsync. Exception details", typeof(T).Name);
                return default;
            }
        }

        /// <summary>
        /// Returns string.Empty, not null, when the client cannot start or the call throws;
        /// otherwise it returns whatever the hub client's SetDataAsync returns.
        /// </summary>
        public async Task<string> SetDataAsync<T_DataType>(string cacheName, string dataName, T_DataType data)
        {
            try
            {

                if (!(await WaitForStartAsync("Failed to set \"" + dataName + "\" data").ConfigureAwait(false)))
                {
                    return string.Empty;
                }

                return await this.hubClient.SetDataAsync<T_DataType>(cacheName, dataName, data).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "{clientType} Error while GetDataAsync.", typeof(T).Name);
                return string.Empty;
            }
        }

        /// <summary>
        /// Stops the client only if one was set, then disposes the semaphore. A later StartAsync
        /// would get ObjectDisposedException from WaitAsync, which its catch logs.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            if (this.hubClient != null)
            {
                await this.hubClient.StopAsync().ConfigureAwait(false);
            }

            this.tryConnectSync?.Dispose();
        }

        /// <summary>
        /// Lets a client be injected before starting; CreateClient keeps it because it only fills
        /// hubClient when it is null.
        /// </summary>
        internal void SetClient(IClient client) => this.hubClient = client;

        /// <summary>
        /// The pipe name is fixed, so every handler, whatever T is, connects to the same pipe.
        /// </summary>
        private ClientSettings CreateClientSettings()
        {
            this.logger.LogInformation("{clientType} Creating named pipes client protocol settings", typeof(T).Name);

            return new ClientSettings
            {
                Protocol = new ProtocolSettings
                {
                    NamedPipes = new NamedPipesProtocolSettings
                    {
                        PipeName = "EvteTo.Hub.HubHostPipe"
                    }
                }
            };
        }

        /// <summary>
        /// Returns true at once when already started and initialized. Otherwise it runs the full
        /// StartAsync, waiting on the lock if another start is running, and reports whether that
        /// succeeded. failureMessage only feeds the error log.
        /// </summary>
        private async Task<bool> WaitForStartAsync(string failureMessage)
        {
            if ((this.hubClient?.Started ?? false) && this.initialized)
            {
                return true;
            }

            this.logger.LogDebug("{clientType} Hub Client Communication not started, waiting to start", typeof(T).Name);

            await this.StartAsync(this.cancellation).ConfigureAwait(false);

            if ((this.hubClient?.Started ?? false) && this.initialized)
            {
                this.logger.LogDebug("{clientType} Hub Client Communication started", typeof(T).Name);
                return true;
            }

            this.logger.LogError(
                "{clientType} {message} Unable to start Hub Client Communication",
                typeof(T).Name, failureMessage);

            return false;
        }

        private void CreateClient()
        {
            var assemblyResolver = Utils.PluginResolver;

            if (this.hubClient == null)
            {
                // Used only when no client was set through SetClient or an earlier start attempt.
                this.hubClient = HubClient<T>.Instance;
            }

            // Runs on every start attempt, not only the first.
            Utils.GetTypesFromAssemblies<T>(new ConcurrentBag<(string, object)>(), true);
        }

        private async Task HostStartedAsync()
        {
            // Skips the wait when the current process is named TaskScheduler (case-insensitive),
            // so the client start goes ahead without checking agent status.
            if ("TaskScheduler".Equals(this.processWrapper.GetCurrentProcess().ProcessName, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            var statusTime = default(DateTimeOffset);
            var isHostReadyForClientCommunication = this.hubAgentStatus.GetStatus(out statusTime) == HubAgentStatusType.Active;

            var retryInterval = TimeSpan.FromSeconds(30);
            // maxWaitTime is the time the loop starts, so polling stops once now passes that time
            // plus 30 seconds. If polling starts at t, the last check happens at or before t+30s.
            var maxWaitTime = DateTime.UtcNow;

            while (!isHostReadyForClientCommunication && DateTime.UtcNow <= maxWaitTime.Add(retryInterval) && !this.cancellation.IsCancellationRequested)
            {
                isHostReadyForClientCommunication = this.hubAgentStatus.GetStatus(out statusTime) == HubAgentStatusType.Active;
                // The method reports no timeout; StartAsync goes on to StartClientAsync whether or
                // not the agent became Active. Task.Delay throws on cancellation, and that reaches
                // StartAsync's catch.
                await Task.Delay(1000, this.cancellation).ConfigureAwait(false);
            }
        }

        private async Task<bool> StartClientAsync()
        {
            var settings = this.CreateClientSettings();
            await this.hubClient.StartAsync(settings).ConfigureAwait(false);

            // The != true comparison also covers a null client.
            if (this.hubClient?.Started != true)
            {
                logger.LogError(
                    "{clientType} Failed to start client. ConnectionState: {connectionState}",
                    typeof(T).Name, this.hubClient?.ConnectionState);

                this.initialized = false;
                return false;
            }

            return true;
        }

        private async Task<bool> StartPluginsAsync()
        {
            var pluginsStarted = false;

            var retries = 30;

            while (!this.cancellation.IsCancellationRequested)
            {
                // Where is lazy, so the log join and the Any() check below each read the plugins'
                // current Started flags.
                var unstartedPlugins = this.hubClient.Plugins.Where(x => !x.Started);

                this.logger.LogInformation(
                    "{clientType} TryConnect waiting for all plugins to start. Not started: {unstartedPlugins}",
                    typeof(T).Name,
                    string.Join(", ", unstartedPlugins.Select(x => x.Name)));

                pluginsStarted = !unstartedPlugins.Any();

                // Post-decrement compares before subtracting (30, 29, … 0), so the loop makes 31
                // checks with 30 one-second delays between them before giving up.
                if (pluginsStarted || retries-- == 0 /*This will disable hubclient after ~30 seconds (retries * delay)*/)
                {
                    this.logger.LogInformation(
                        "{clientType} TryConnect done waiting for all plugins to start. Result: {allStarted}",
                        typeof(T).Name, pluginsStarted);

                    break;
                }

                // A cancellation here throws into StartAsync's catch; a token already cancelled
                // before the loop makes the method return false without checking.
                await Task.Delay(1000, this.cancellation).ConfigureAwait(false);
            }

            if (pluginsStarted)
            {
                this.logger.LogInformation(
                    "{clientType} TryConnect succeeded. Plugins started: {pluginsStarted}",
                    typeof(T).Name, pluginsStarted);
            }

            return pluginsStarted;
        }
    }
}
