/*
 * Wraps a hub client so a machine-wide named mutex and a shared "HubConnectionOwner" flag pick one
 * settings-request owner, while other callers start the client from settings already stored.
 * StartAsync returns at once when connected. Otherwise, under a local semaphore, it either
 * launches a background ClientConnectionHelper as owner or starts the client itself, then waits up
 * to ten seconds for the connection and records success or failure flags. The helper drives the
 * settings exchange through callbacks: OnClientSettingsRequestNeededAsync records a request id and
 * sends a request, SetSettings accepts only a response with that id and stores it, and
 * OnGetClientSettingsResponse and OnLoadExistingSettings read stored data back. Each time the
 * client reaches the Connected state, its data caches are made persistent.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Sdk.ClientPlatform.Client.Core;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using static EvviNo.Hub.SfdAgent.Diagnostics.Logger;
using HubApi = EvviNo.Hub.HubApi;

namespace EvviNo.Hub.SfdAgent.Hub
{
    using Utils = EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Utils;
    public class SfdHubClient
    {
        /// <summary>
        /// Set on the live client and on every ClientSettings built in SetSettings, so stored
        /// settings carry the same location as the client.
        /// </summary>
        private const string HubClientLocation = "SfdAgent";
        /// <summary>
        /// Bounds how long StartAsync waits for ConnectedEvent; once it passes, the method logs the
        /// failure and returns the client still unconnected.
        /// </summary>
        private static readonly TimeSpan DefaultConnectionTimeout = TimeSpan.FromSeconds(10);

        private readonly ISfdFlags sfdFlags;
        private readonly ISettings settings;
        /// <summary>
        /// A count of one lets only one StartAsync at a time run the owner decision and client
        /// start; the wait for the connection happens after release.
        /// </summary>
        private readonly SemaphoreSlim initializingSync = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Replaced on every StartAsync and cancelled by StopAsync; its token is the one the
        /// connection helper runs under.
        /// </summary>
        private CancellationTokenSource cancellation;
        /// <summary>
        /// Opened lazily by InitializeGlobalMutex and kept for the life of this object; the Global
        /// prefix makes it one mutex shared by processes in all sessions.
        /// </summary>
        private Mutex requestSettingsOwnerMutex;
        /// <summary>
        /// Non-null while a retry helper runs; StartRetryHandlerAsync sets it back to null when the
        /// helper ends, which lets a later StartAsync create a new one.
        /// </summary>
        private ClientConnectionHelper connectionHelper;

        /// <summary>
        /// Subscribes to ConnectionChanged before any start, so the cache-persistence handler also
        /// sees the first connection.
        /// </summary>
        public SfdHubClient(IClient hubClient, ISfdFlags sfdFlags, FeatureFlags featureFlags, ISettings settings)
        {
            this.sfdFlags = sfdFlags;
            this.settings = settings;

            Client = hubClient;
            Client.Location = HubClientLocation;
            Client.ConnectionChanged += OnHubClientConnectionChangedAsync;
        }

        public IClient Client { get; private set; }
        public bool Started { get; private set; }

        /// <summary>
        /// Starts a new settings exchange: the pending flag and any stored response are removed so
        /// an older response cannot match the new id, then the id is stored, or deleted when
        /// requestId is null or empty. The result is the store's own, so false means the write or
        /// delete failed.
        /// </summary>
        public bool SetRequestId(string requestId)
        {
            sfdFlags.ClearFlag("HubRequestSettingsPending");
            settings.DeleteValue("Hub.Client.Settings.Response");
            if (!string.IsNullOrEmpty(requestId))
            {
                TraceSource.Information($"{Utils.GetCurrentMethod(nameof(SetRequestId))} | Settings | {requestId}");
                return settings.SetValue("HubSettingsRequestId", requestId);
            }

            TraceSource.Information($"{Utils.GetCurrentMethod(nameof(SetRequestId))} | Clearing | {requestId}");
            return settings.DeleteValue("HubSettingsRequestId");
        }

        /// <summary>
        /// Accepts a response only when an id is pending and equals the response's RequestId; for
        /// example a pending "a" with a response "b" logs a warning and returns false with nothing
        /// stored. A null response or any exception also gives false.
        /// </summary>
        public bool SetSettings(ClientSettingsResponse settingsResponse)
        {
            try
            {
                if (settingsResponse == null)
                {
                    return false;
                }

                if (!settings.GetValue("HubSettingsRequestId", out string currentRequestId))
                {
                    TraceSource.Warning($"{Utils.GetCurrentMethod(nameof(SetSettings))} | Clearing | No current pending request for incomming response id: {settingsResponse.RequestId}");
                    return false;
                }

                if (currentRequestId != settingsResponse.RequestId)
                {
                    TraceSource.Warning($@"{Utils.GetCurrentMethod(nameof(SetSettings))} | Clearing | Incomming request id '{settingsResponse.RequestId} does not match expected id '{currentRequestId}'");
                    return false;
                }

                // Built from the response's protocol; Security is added only when HasClientCert is
                // true, and the secret only when it is non-empty.
                var clientSettings = new ClientSettings()
                {
                    Location = HubClientLocation,
                    Protocol = settingsResponse.Protocol
                };

                if (settingsResponse.HasClientCert())
                {
                    clientSettings.Security = new ClientSecurity()
                    {
                        Certs = settingsResponse.Certs
                    };

                    if (!settingsResponse.ClientSecret.IsNullOrEmpty())
                    {
                        clientSettings.Security.ClientSecret = settingsResponse.ClientSecret;
                    }
                }

                // save the response separately so that we can re-apply a settings update response even if the client is stopped
                if (!this.settings.SetValue("Hub.Client.Settings.Response", settingsResponse.ToByteArray()) ||
                    !this.settings.SetValue("Hub.Client.Settings", clientSettings.ToByteArray()))
                {
                    // Either write failing clears the last-updated flag so it does not vouch for
                    // settings that were not fully saved; the response may already be written if
                    // only the second write failed.
                    sfdFlags.ClearFlag("HubSettingsLastUpdated");
                    return false;
                }

                // Update flag for last time settings was updated explicitly (not by client)
                sfdFlags.SetFlag("HubSettingsLastUpdated", false);
                // The pending id is removed last, so a repeat of the same response is rejected by
                // the id check above.
                settings.DeleteValue("HubSettingsRequestId");
                return true;
            }
            catch (Exception e)
            {
                TraceSource.Error($"Exception: {e}");
            }

            return false;
        }

        /// <summary>
        /// Removes only the stored client settings; the stored response and any pending request id
        /// stay in place.
        /// </summary>
        public void ClearSettings()
        {
            TraceSource.Information($"{Utils.GetCurrentMethod(nameof(ClearSettings))} | Clearing stored client settings.");
            settings.DeleteValue("Hub.Client.Settings");
            sfdFlags.ClearFlag("HubSettingsLastUpdated");
        }

        /// <summary>
        /// Cancels the helper's token before stopping the client, so a running helper is asked to
        /// end; Started turns false only after the client's stop completes.
        /// </summary>
        public async Task StopAsync()
        {
            cancellation?.Cancel();
            await Client.StopAsync().ConfigureAwait(false);
            Started = false;
        }

        /// <summary>
        /// Started is set true up front, even if the connection later fails. The previous token
        /// source is disposed after being replaced, not cancelled.
        /// </summary>
        public async Task<IClient> StartAsync()
        {
            this.Started = true;
            var previousCancellation = this.cancellation;
            this.cancellation = new CancellationTokenSource();
            previousCancellation?.Dispose();

            var sw = System.Diagnostics.Stopwatch.StartNew();
            TraceSource.Information($"{Utils.GetCurrentMethod(nameof(StartAsync))} | {nameof(Client.Started)}: {Client.Started}, {nameof(Client.ConnectionState)}: {Client.ConnectionState}, Connection Helper Started: {connectionHelper != null}");
            // Already connected: returns without touching the semaphore, the mutex or any flag.
            if (Client.ConnectionState == HostConnectionState.Connected)
            {
                return Client;
            }

            sw.Restart();
            bool createdNew = false;
            try
            {
                // Read before taking the semaphore; it reflects an earlier attempt whose launcher
                // timed out.
                var hubConnectionFailure = sfdFlags.GetFlag("HubConnectionFailure", out _);
                await initializingSync.WaitAsync().ConfigureAwait(false);
                // Captured under the semaphore and combined with hubConnectionFailure to detect a
                // restart after a failed connection.
                var isDisconnected = Client.ConnectionState == HostConnectionState.Disconnected;
                var getSettingsRequestOwner = false;
                try
                {
                    // Avoid concurrent settings request
                    getSettingsRequestOwner = InitializeGlobalMutex();
                    TraceSource.Information($"SettingsRequestOwner: {getSettingsRequestOwner}, connectionHelper: {connectionHelper != null}, Hub client started: {Client.Started}");
                    // An owner whose helper is already running does nothing more here and just
                    // waits below; a non-owner starts the client itself, but only if it is not
                    // started yet.
                    if (getSettingsRequestOwner)
                    {
                        if (connectionHelper == null)
                        {
                            // Marks that this call launched the helper, so only this call sets
                            // HubConnectionFailure when the wait times out.
                            createdNew = true;

                            // See if we are recovering from a powered off state where stored settings don't match
                            // backend and HubIgnoreHostOffline is configured.
                            if (isDisconnected && hubConnectionFailure)
                            {
                                // Clear stored settings so we don't mismatch with the backend
                                TraceSource.Information("HubIgnoreHostOffine Clearing stored settings.");
                                // With the stored settings gone, OnLoadExistingSettings reports
                                // none to the new helper.
                                settings.DeleteValue("Hub.Client.Settings");
                            }

                            // start connection retry handler
                            StartRetryHandlerAsync().Forget();
                        }
                    }
                    else if (!Client.Started)
                    {
                        // Non-owner path: connects only with settings an owner already stored;
                        // with none stored the client stays stopped and the wait below times out.
                        await StartHubClientAsync().ConfigureAwait(false);
                    }
                }
                finally
                {
                    // Released before the ten-second wait so other StartAsync calls are not held
                    // up while this one waits.
                    initializingSync.Release();
                }

                // Returns false after DefaultConnectionTimeout; an exception here reaches the
                // catch below, which logs it and still returns Client.
                var connected = await Client.ConnectedEvent.WaitOneAsync(DefaultConnectionTimeout, Client.Cancellation.Token).ConfigureAwait(false);
                sw.Stop();

                if (connected)
                {
                    TraceSource.Information($"Connected to hub in {sw.Elapsed.TotalSeconds} seconds");
                    sfdFlags.SetFlag("HubConnectionSucceeded", true);
                }
                else
                {
                    // Only the call that launched the helper records the failure; the next
                    // StartAsync reads it and, if the client is disconnected, clears stored
                    // settings before launching a new helper.
                    if (createdNew)
                    {
                        sfdFlags.SetFlag("HubConnectionFailure", true);
                    }

                    TraceSource.Information($"Failed to connect to hub in {sw.Elapsed.TotalSeconds} seconds. Connection State: {Client.ConnectionState}");
                }
            }
            catch (Exception e)
            {
                TraceSource.Error($"Exception: {e}");
            }
            finally
            {
                TraceSource.Information($"{Utils.GetCurrentMethod(nameof(StartAsync))} | {nameof(Client.Started)}: {Client.Started}, {nameof(Client.ConnectionState)}: {Client.ConnectionState}");
            }

            return Client;
        }

        /// <summary>
        /// Acts only when the client's state is Connected; the connected argument is just logged.
        /// It then clears the failure flag, sets the success flag and requests persistent caches.
        /// </summary>
        private async Task OnHubClientConnectionChangedAsync(bool connected)
        {
            TraceSource.Information($"{Utils.GetCurrentMethod(nameof(OnHubClientConnectionChangedAsync))} | {nameof(connected)}: {connected}, {nameof(Client.ConnectionState)}: {Client.ConnectionState}");
            try
            {
                if (Client.ConnectionState == HostConnectionState.Connected)
                {
                    sfdFlags.ClearFlag("HubConnectionFailure");
                    sfdFlags.SetFlag("HubConnectionSucceeded", true);

                    var cacheSettings = new CacheSettings()
                    {
                        Persistent = true
                    };

                    // The && chain short-circuits: if "Apps" returns false, "AppOperations" and
                    // "AppsV2" are never requested.
                    var setOfflineCachePersistent = (
                        await Client.SetDataCacheSettingsAsync("Apps", cacheSettings)
                            .SuppressContextFlow()) &&
                        (await Client.SetDataCacheSettingsAsync("AppOperations", cacheSettings)
                            .SuppressContextFlow()) &&
                        (await Client.SetDataCacheSettingsAsync("AppsV2", cacheSettings)
                            .SuppressContextFlow());

                    if (!setOfflineCachePersistent)
                    {
                        // A false result while the client is being cancelled is logged as a
                        // warning instead of an error.
                        if (Client.Cancellation.IsCancellationRequested)
                        {
                            TraceSource.Warning("Client canceled.");
                            return;
                        }

                        TraceSource.Error("Failed to set cache to persistent.");
                    }
                }
            }
            catch (Exception e)
            {
                TraceSource.Error($"Exception: {e}");
            }
        }

        /// <summary>
        /// Opens or creates the named mutex once per instance, then lets TryGetSettingsRequestOwner
        /// decide ownership. createdNew is true only on the call that created the mutex, meaning no
        /// other process had it open.
        /// </summary>
        private bool InitializeGlobalMutex()
        {
            bool createdNew = false;
            if (requestSettingsOwnerMutex == null)
            {
                TraceSource.Information("Creating request settings mutex.");
                requestSettingsOwnerMutex = new Mutex(false, @"Global\SfdHubSettingsRequestOwner", out createdNew);
                if (createdNew)
                {
                    // NOTE: mutex with null security descriptor has weird issues (see "Remarks" section at https://msdn.microsoft.com/en-us/library/system.threading.mutex.aspx)
                    // so use an acl with world access as the security
                    try
                    {
                        // Gives everyone full control so processes under other accounts can open
                        // and wait on the same mutex; if this fails the error is logged and the
                        // mutex keeps its default security.
                        var worldRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
                        var acl = new MutexSecurity();
                        acl.AddAccessRule(worldRule);
                        requestSettingsOwnerMutex.SetAccessControl(acl);
                    }
                    catch (Exception e)
                    {
                        TraceSource.Error($"Exception: {e}");
                    }
                }
            }

            return TryGetSettingsRequestOwner(createdNew);
        }

        /// <summary>
        /// Checks and claims the owner flag while holding the mutex, so two callers cannot both
        /// find it free and both claim it. When this process created the mutex, no other holder
        /// exists, so a leftover flag is cleared first. Returns true and sets the flag only when
        /// CheckFlag (with 300 and true) reports it not held.
        /// </summary>
        private bool TryGetSettingsRequestOwner(bool createdNew)
        {
            TraceSource.Information("Waiting for request settings mutex.");
            // Blocks with no timeout, and the caller holds initializingSync meanwhile, so a long
            // hold elsewhere stalls every StartAsync in this instance.
            var gotMutex = requestSettingsOwnerMutex.WaitOne();
            TraceSource.Information($"Obtained request settings mutex: {gotMutex}");

            try
            {
                if (createdNew)
                {
                    sfdFlags.ClearFlag("HubConnectionOwner");
                }

                if (!sfdFlags.CheckFlag("HubConnectionOwner", 300, true))
                {
                    sfdFlags.SetFlag("HubConnectionOwner", false);
                    return true;
                }
            }
            finally
            {
                try
                {
                    // Runs on every path, including the early return true.
                    requestSettingsOwnerMutex.ReleaseMutex();
                }
                catch (Exception e)
                {
                    TraceSource.Warning($"Exception (ignore probably): {e}");
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the stored protocol and, when present, security onto the client's existing
        /// Settings and starts it; nothing starts when storage is empty or Client.Settings is null.
        /// A blob that fails to parse throws into StartAsync's catch.
        /// </summary>
        private async Task StartHubClientAsync()
        {
            if (settings.GetValue("Hub.Client.Settings", out byte[] storedSettings) && !storedSettings.IsNullOrEmpty())
            {
                var clientSettings = ClientSettings.Parser.ParseFrom(storedSettings);
                if (clientSettings != null && Client.Settings != null)
                {
                    TraceSource.Information("Started Hub client with existing settings.");
                    Client.Settings.Protocol = clientSettings.Protocol;
                    if (clientSettings.Security != null)
                    {
                        Client.Settings.Security = clientSettings.Security;
                    }

                    await Client.StartAsync().ConfigureAwait(false);
                }
                else
                {
                    TraceSource.Information("Failed to load existing settings.");
                }
            }
            else
            {
                TraceSource.Information("Existing settings not found.");
            }
        }

        /// <summary>
        /// StartAsync calls this without awaiting it, so it runs in the background until the helper
        /// completes or the token is cancelled.
        /// </summary>
        private async Task StartRetryHandlerAsync()
        {
            if (connectionHelper != null)
            {
                TraceSource.Warning("Connection helper should be null.");
            }

            try
            {
                // Assigned before the await, so a concurrent StartAsync finds a helper already
                // running and does not launch another.
                connectionHelper = CreateClientConnectionHelper();

                TraceSource.Information("Starting Client Connection Helper as Setting Request Owner");
                await connectionHelper.StartAsync(cancellation.Token).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                TraceSource.Error($"Exception: {e}");
            }
            finally
            {
                TraceSource.Information("Connection helper completed.");

                // NOTE: this causes the connection retry logic to stop but requires
                // some semblance of progress to be made before it will retry connecting.
                connectionHelper = null;
                // Dropping the owner flag lets another process, or a later call here, win
                // TryGetSettingsRequestOwner.
                sfdFlags.ClearFlag("HubConnectionOwner");
            }
        }

        /// <summary>
        /// Fixes the protocol to named pipes and routes each helper event to the matching method of
        /// this class.
        /// </summary>
        private ClientConnectionHelper CreateClientConnectionHelper()
        {
            var protocol = IpcProtocol.NamedPipes;
            TraceSource.Information($"{Utils.GetCurrentMethod(nameof(CreateClientConnectionHelper))} | Creating CreateClientConnectionHelper, Protocol: {protocol}");

            return new ClientConnectionHelper(Client, protocol)
            {
                OnClientSettingsRequestNeeded = OnClientSettingsRequestNeededAsync,
                OnGetClientSettingsResponse = OnGetClientSettingsResponse,
                OnClientSettingsAvailable = OnSaveClientSettings,
                OnLoadStoredClientSettingsEvent = OnLoadExistingSettings,
                OnClearStoredSettingsEvent = OnClearStoredSettings,
            };
        }

        /// <summary>
        /// Makes up to two attempts 500 ms apart. Each stores the request id first so SetSettings
        /// can match the reply. An exception resets the id and retries, while a false from
        /// RequestSettingsAsync is returned at once without retry; for example, an exception then a
        /// success returns true after about 500 ms.
        /// </summary>
        private async Task<bool> OnClientSettingsRequestNeededAsync(ClientSettingsRequest settingsRequest)
        {
            TraceSource.Information(Utils.GetCurrentMethod(nameof(OnClientSettingsRequestNeededAsync)) ?? "");

            var attempt = 0;
            while (attempt < 2)
            {
                try
                {
                    if (!SetRequestId(settingsRequest.RequestId))
                    {
                        throw new InvalidOperationException($"Failed to set settings request id: {settingsRequest.RequestId}");
                    }

                    // This test flag forces the exception path on both attempts, so the method
                    // returns false.
                    if (sfdFlags.HasFlag("HubTestHost.SettingsRequestFailure"))
                    {
                        throw new InvalidOperationException("Faking settings request failure");
                    }

                    // Converts to the HubApi request type by serializing and re-parsing, which
                    // relies on both types sharing one wire format.
                    var newSettingsRequest = HubApi.ClientSettingsRequest.Parser.ParseFrom(settingsRequest.ToByteArray());
                    var success = await HubSettings.RequestSettingsAsync(newSettingsRequest, Client.Cancellation.Token).SuppressContextFlow();
                    if (!success)
                    {
                        TraceSource.Error($"Failed to send settings request. RequestId: {newSettingsRequest.RequestId}");
                    }

                    return success;
                }
                catch (Exception e)
                {
                    TraceSource.Error($"Exception sending settings request: {e}");
                    SetRequestId(null);
                }

                await Task.Delay(500).ConfigureAwait(false);
                ++attempt;
            }

            return false;
        }

        /// <summary>
        /// Lets the helper reapply a response saved by SetSettings, including one saved while the
        /// client was stopped; the response is returned only when its RequestId equals the
        /// request's, otherwise null.
        /// </summary>
        private Task<ClientSettingsResponse> OnGetClientSettingsResponse(ClientSettingsRequest settingsRequest)
        {
            TraceSource.Information(Utils.GetCurrentMethod(nameof(OnGetClientSettingsResponse)) ?? "");
            try
            {
                if (settings.GetValue("Hub.Client.Settings.Response", out byte[] response) && !response.IsNullOrEmpty())
                {
                    var clientSettingsResponse = ClientSettingsResponse.Parser.ParseFrom(response);
                    TraceSource.Information($"{Utils.GetCurrentMethod(nameof(OnGetClientSettingsResponse))} | Response found | Request id {settingsRequest?.RequestId}. Response id {clientSettingsResponse?.RequestId}");
                    if (settingsRequest?.RequestId == clientSettingsResponse?.RequestId)
                    {
                        return Task.FromResult(clientSettingsResponse);
                    }

                    TraceSource.Warning($"{Utils.GetCurrentMethod(nameof(OnGetClientSettingsResponse))} | Response does not match");
                }
                else
                {
                    TraceSource.Information($"{Utils.GetCurrentMethod(nameof(OnGetClientSettingsResponse))} | Response not found | Request id {settingsRequest?.RequestId}");
                }
            }
            catch (Exception e)
            {
                TraceSource.Error($"Exception: {e}");
            }

            return Task.FromResult((ClientSettingsResponse)null);
        }

        /// <summary>
        /// Yields null when nothing is stored or parsing throws.
        /// </summary>
        private Task<ClientSettings> OnLoadExistingSettings()
        {
            TraceSource.Information(Utils.GetCurrentMethod(nameof(OnLoadExistingSettings)) ?? "");

            ClientSettings result = null;
            try
            {
                if (settings.GetValue("Hub.Client.Settings", out byte[] value) && !value.IsNullOrEmpty())
                {
                    result = ClientSettings.Parser.ParseFrom(value);
                    TraceSource.Information("Found existing settings.");
                }
                else
                {
                    TraceSource.Information("Existing settings not found.");
                }
            }
            catch (Exception e)
            {
                TraceSource.Error($"Exception: {e}");
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Only records the update in the last-updated flag; the settings passed in are not written
        /// here.
        /// </summary>
        private Task OnSaveClientSettings(ClientSettings settings)
        {
            TraceSource.Information($"{Utils.GetCurrentMethod(nameof(OnSaveClientSettings))} | Hub Client Settings Available.");
            sfdFlags.SetFlag("HubSettingsLastUpdated", false);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Adapts ClearSettings to the helper's task-returning callback.
        /// </summary>
        private Task OnClearStoredSettings()
        {
            ClearSettings();
            return Task.CompletedTask;
        }
    }
}
