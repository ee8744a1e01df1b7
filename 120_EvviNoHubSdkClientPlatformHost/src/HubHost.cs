/*
 * Routes messages between IPC clients that connect through protocol handlers, and serves cache
 * commands itself. A transport passes each connect request to ConnectAsync, which authenticates it
 * and creates a ClientRecord registered by connection id in Clients and by location in
 * ClientLocationMap. StartMessageStreamAsync then runs per-client loops for outgoing requests,
 * incoming responses and queued subscriptions, sends an admin challenge, and calls
 * OnClientDisconnect when the loops end. Publishing finds a matching registration on the
 * destination, posts to its RequestBuffer and, for waiting requests, parks a ResponseRecord in
 * ClientResponseMap until the matching response arrives. Each client's RegistrationsSync semaphore
 * guards its Registrations list, and trace events flow through one buffer to a single publishing
 * loop.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks.Dataflow;
using Google.Protobuf.WellKnownTypes;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using static EvviNo.Hub.Sdk.ClientPlatform.Api.Helpers;
using static EvviNo.Hub.Sdk.ClientPlatform.Api.Constants;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security;
using EvviNo.Hub.Sdk.ClientPlatform.Host.DataCache;
using static EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Utils;
using static EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.StringExtensions;
using static EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.WaitHandleExtensions;
using static EvviNo.Hub.Sdk.ClientPlatform.Api.MessageStatus;

// ReSharper disable All

namespace EvviNo.Hub.Sdk.ClientPlatform.Host;

public class HubHost : IHost, IHostSecurity
{
    /// <summary>
    /// How long a disconnected client record stays before CleanupClientsAsync deletes it: 30
    /// seconds after its DisconnectedTimestamp.
    /// </summary>
    private readonly TimeSpan clientCleanupDelay = new TimeSpan(0, 0, 0, 30);
    /// <summary>
    /// Minimum gap between cleanup passes; CleanupClientsAsync returns at once if the previous pass
    /// ran less than 5 minutes ago.
    /// </summary>
    private readonly TimeSpan clientCleanupInterval = new TimeSpan(0, 0, 5, 0);

    /// <summary>
    /// Characters that make a requested location invalid at connect. '#' is among them, so a client
    /// cannot ask for a location in the "#id" suffixed form that GetNewConnectedClientRecord gives
    /// to a second client at a taken location.
    /// </summary>
    private readonly char[] invalidLocationChars = { ' ', '*', '%', '#', '(', ')', '&', '^', '@', '+' };

    /// <summary>
    /// Backing field for Settings; writes go through the property setter, which refuses changes
    /// while started.
    /// </summary>
    private HostSettings _settings;

    private bool disposedValue;

    /// <summary>
    /// Time of the last cleanup pass; starting at MinValue lets the first call to
    /// CleanupClientsAsync run.
    /// </summary>
    private DateTime _lastCleanup = DateTime.MinValue;

    /// <summary>
    /// Connected and recently disconnected clients keyed by connection id (the ConnectResponse Id).
    /// Records stay here after disconnect until a cleanup pass removes them.
    /// </summary>
    internal ConcurrentDictionary<string, ClientRecord> Clients { get; } = new();

    /// <summary>
    /// Clients keyed by location. Besides each client's own location it holds aliases added by
    /// _Subscribe, so several keys can point at one record. Destination routing and the receive
    /// loops' exit checks look here.
    /// </summary>
    internal ConcurrentDictionary<string, ClientRecord> ClientLocationMap { get; } = new();

    /// <summary>
    /// Pending waits for replies, keyed by the published message Id. The record's ClientId names
    /// the destination client, so DeleteResponses can purge that client's entries.
    /// </summary>
    internal ConcurrentDictionary<string, ResponseRecord> ClientResponseMap { get; } = new();

    /// <summary>
    /// Queue of trace events posted from many methods and drained by HandleTraceEvents, which is
    /// started only when MessageTracing is on.
    /// </summary>
    private BufferBlock<TraceEventWrapper> _traceEventBuffer { get; set; } = new();

    /// <summary>
    /// Sender record for messages the host itself originates, such as admin challenges and cache
    /// change events. Its Location "Host" is the value HandleCacheCommandMessage accepts for "$"
    /// names, and connects asking for "host" in any case are refused, so no client can take it.
    /// </summary>
    private ClientRecord _fakeHostRecord = new()
    {
        Id = string.Empty,
        Location = "Host",
        Cancellation = new CancellationTokenSource()
    };

    /// <summary>
    /// True from early in StartAsync until the end of Stop, so Started together with a cancelled
    /// token means a stop is in progress.
    /// </summary>
    public bool Started { get; private set; }

    /// <summary>
    /// Host-wide token: cancelled first by Stop and replaced with a fresh source by StartAsync.
    /// Most entry points throw "Host shutting down" while it is cancelled.
    /// </summary>
    public CancellationTokenSource Cancellation { get; private set; } = new();

    public CertUtils Certs { get; private set; }

    /// <summary>
    /// Transports started by StartAsync and stopped by Stop; the named-pipe host is the one
    /// registered.
    /// </summary>
    private Dictionary<IpcProtocol, IHostProtocolHandler> _hostProtocolHandlers = new()
    {
        { IpcProtocol.GrpcNamedPipe, new PipeHost() }
    };

    /// <summary>
    /// Raised by ConnectAsync with the transport's context object: true once authentication passes,
    /// false on an unauthorized rejection.
    /// </summary>
    public event ProtocolAuthenticated OnProtocolAuthenticated;

    public HostSettings Settings
    {
        get => _settings;
        // Rejects null and any change once Started is true, so settings stay fixed for a whole
        // run.
        set
        {
            if (Started || value == null) throw new Exception("Unable to set settings once host is started");
            _settings = value;
        }
    }

    public ClientSettingsRequestNeededEvent OnClientSettingsRequestNeeded { get; set; }

    /// <summary>
    /// Shared cache store used by every cache command handler below.
    /// </summary>
    private ICacheManager _cacheManager = CacheManager.Instance;

    public static HubHost Create(HostSettings settings)
    {
        return new HubHost(settings);
    }

    public HubHost(HostSettings settings)
    {
        Logger.LogDebug("Host | {currentMethod}", GetCurrentMethod());

        Certs = CertUtils.Instance;
        Settings = settings;
        if (Settings == null) throw new ArgumentException("HostSettings must be provided");

        // Cache settings default to a new settings object when the caller supplied none.
        if (Settings.CacheSettings == null) Settings.CacheSettings = new CacheManagerSettings();
    }

    /// <summary>
    /// Returns true when this call started the host or it was already started, false on timeout or
    /// failure. Settings must be set first; a missing value throws, is caught and resets Started.
    /// </summary>
    public async Task<bool> StartAsync()
    {
        var started = false;

        try
        {
            // A call arriving while Stop is still running (Started true and token cancelled) waits
            // up to 5 seconds in 500 ms steps for Stop to clear Started.
            if (Started)
            {
                var shutdownWaitTimer = new Stopwatch();
                shutdownWaitTimer.Start();
                while (Started && Cancellation.IsCancellationRequested && shutdownWaitTimer.ElapsedMilliseconds < 5000)
                {
                    Logger.LogDebug("Host | HubHost | {currentMethod} | Waiting for host shutdown to complete before starting.",
                        GetCurrentMethod());
                    await Task.Delay(500).ConfigureAwait(false);
                }

                // Still mid-stop after those 5 seconds: give up rather than start over a
                // half-stopped host.
                if (Started && Cancellation.IsCancellationRequested)
                {
                    Logger.LogDebug("Host | HubHost | {currentMethod} | Timed out waiting for shutdown to complete.",
                        GetCurrentMethod());
                    return false;
                }

                Logger.LogDebug("Host | HubHost | {currentMethod} | Already started.", GetCurrentMethod());
                return true;
            }

            // Set before the first await, so a StartAsync call arriving while this one waits below
            // takes the already-started branch instead of starting the transports twice.
            Started = true;

            if (Settings == null) throw new Exception("Settings not set");

            // Records from an earlier run must be gone before the new token source is created;
            // this polls every 100 ms with no upper limit.
            while (Clients.Count > 0)
            {
                Logger.LogDebug("Host | {currentMethod} | Waiting for previous shutdown to complete.", GetCurrentMethod());
                await Task.Delay(100).ConfigureAwait(false);
            }

            // A fresh source is needed because the previous one stays cancelled after Stop;
            // clients and loops started from here watch the new token.
            Cancellation = new CancellationTokenSource();

            // The single trace consumer. Producers check MessageTracing themselves before posting,
            // so nothing is queued when tracing is off.
            if (Settings.MessageTracing) Task.Run(() => HandleTraceEvents(), Cancellation.Token).Forget();

            // Each transport begins accepting connections with this host as its security callback.
            foreach (var protocol in _hostProtocolHandlers.Values)
            {
                protocol.Start(this);
            }

            started = true;
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {currentMethod}", GetCurrentMethod());
            Started = false;
        }
        finally
        {
            Logger.LogDebug("Host | {currentMethod} | All protocols started: {started}", GetCurrentMethod(),
                Started);
        }

        return started;
    }

    /// <summary>
    /// Shuts down in a fixed order: cancel the host token so entry points reject new work, begin
    /// stopping the transports, cancel every live client and complete its request buffer, wait for
    /// the transports, dispose the handlers, then clear all three maps. Started is set false last,
    /// which StartAsync relies on to detect a stop in progress. Exceptions are logged, not thrown.
    /// </summary>
    public async Task Stop()
    {
        Logger.LogDebug("Host | HubHost | {currentMethod}", GetCurrentMethod());

        try
        {
            if (!Started)
            {
                Logger.LogDebug("Host | HubHost | {currentMethod} | Already stopped.", GetCurrentMethod());
                return;
            }

            Cancellation?.Cancel();

            Logger.LogDebug("Host | HubHost | {currentMethod} | Changed Started to false.", GetCurrentMethod());

            List<Task> tasks = new();

            foreach (var protocol in _hostProtocolHandlers.Values)
            {
                tasks.Add(protocol.Stop());
            }

            foreach (var client in Clients.Values)
            {
                // Records already disposed by their pipe connection or already cancelled are
                // skipped.
                if (!client.Disposed && !client.Cancellation.IsCancellationRequested)
                {
                    client.Cancellation?.Cancel();
                    // Completing the buffer makes later Post calls fail, so _PublishMessage
                    // returns null for this client instead of queuing.
                    client.RequestBuffer?.Complete();
                }
            }

            await Task.WhenAll(tasks).ConfigureAwait(false);
            tasks.Clear();

            foreach (var client in Clients.Values)
            {
                // Handlers are disposed only after the transports have finished stopping.
                client.Handler?.Dispose();
            }

            ClientLocationMap.Clear();
            Clients.Clear();
            ClientResponseMap.Clear();

            Started = false;
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {currentMethod}", GetCurrentMethod());
        }
        finally
        {
            Logger.LogDebug("Host | HubHost | {currentMethod} | Stop completed.", GetCurrentMethod());
        }
    }

    /// <summary>
    /// Decides IsAdmin with a file challenge: a random GUID goes into a new randomly named file
    /// under AdminChallengeFolder, the file path is sent in an AdminChallenge request, and admin is
    /// granted only if the reply is Ok and carries exactly that GUID, which the client can only
    /// give by reading the file. Up to 5 attempts, 100 ms apart, while the client is live.
    /// IsAdminBusyEvent is set on every exit so WaitForInitialized callers resume.
    /// </summary>
    private async Task _ClientIsAdmin(ClientRecord client)
    {
        var disableAdmin = Settings.AdminChallengeFolder.IsNullOrEmpty();

        try
        {
            // A configured but missing folder makes IsAdmin false at once, without contacting the
            // client.
            if (!disableAdmin && !Directory.Exists(Settings.AdminChallengeFolder))
            {
                Logger.LogError("Host | {clientId} | {clientLocation} | {currentMethod} | Challenge data folder not present.",
                    client.Id, client.Location,
                    GetCurrentMethod());
                client.IsAdmin = false;
                return;
            }

            var challengeFile = disableAdmin
                ? string.Empty
                : Path.Combine(Settings.AdminChallengeFolder,
                    Guid.NewGuid() + ".txt");
            try
            {
                Logger.Log(GetLogLevel(), "Host | {clientId} | {clientLocation} | {currentMethod}", client.Id,
                    client.Location,
                    GetCurrentMethod());

                var responseExpected = disableAdmin ? string.Empty : Guid.NewGuid().ToString();
                if (!disableAdmin)
                {
                    File.WriteAllText(challengeFile, responseExpected);
                }

                var attempts = 0;
                // The post-increment allows 5 sends: attempts is 0 to 4 when tested true, and the
                // log shows 1 to 5.
                while (attempts++ < 5 && !client.Cancellation.IsCancellationRequested)
                {
                    Logger.Log(GetLogLevel(),
                        "Host | {clientId} | {clientLocation} | {currentMethod} | Sending AdminChallenge to client. Attempt: {attempts}",
                        client.Id,
                        client.Location,
                        GetCurrentMethod(), attempts);
                    // Sent from the host record. Routing finds a registration because every new
                    // client record is created with an AdminChallenge request subscription already
                    // in Registrations.
                    var response = await _PublishMessage(_fakeHostRecord, client, new HubMessage
                    {
                        Name = "AdminChallenge",
                        Destination = client.Location,
                        Wait = true,
                        Status = MessageStatus.Streaming,
                        Source = "Host",
                        Content = challengeFile.ToHubData()
                    }).ConfigureAwait(false);

                    // Any reply ends the retries, even a failing one, which leaves IsAdmin false
                    // rather than unset.
                    if (response != null)
                    {
                        client.IsAdmin = response.Status == MessageStatus.Ok && response.Content != null &&
                                         response.Content.StringValue == responseExpected;
                        break;
                    }

                    Logger.LogWarning(
                        "Host | {clientId} | {clientLocation} | {currentMethod} | No Response. Resending.",
                        client.Id,
                        client.Location,
                        GetCurrentMethod());

                    await Task.Delay(100).ConfigureAwait(false);
                }

                // Still unset means no attempt got a reply or the client was cancelled, so the
                // client is disconnected.
                if (!client.IsAdmin.HasValue)
                {
                    Logger.LogWarning(
                        "Host | {clientId} | {clientLocation} | {currentMethod} | Client did not respond to AdminChallenge. Disconnecting.",
                        client.Id, client.Location, GetCurrentMethod());
                    client.Cancellation.Cancel();
                }

                Logger.LogDebug(
                    "Host | {clientId} | {clientLocation} | {currentMethod} | {clientIsAdminValue}",
                    client.Id,
                    client.Location,
                    GetCurrentMethod(), client.IsAdmin.Value);
            }
            catch (Exception e)
            {
                Logger.LogWarning(e, "Host | {clientId} | {clientLocation} | {currentMethod}", client.Id,
                    client.Location, GetCurrentMethod());
                // A failure during the challenge disconnects the client as well.
                client.Cancellation.Cancel();
                if (ThrowExceptions) throw;
            }
            finally
            {
                if (!disableAdmin)
                {
                    // The challenge file is deleted whether or not the client answered.
                    await Task.Run(() => File.Delete(challengeFile)).ConfigureAwait(false);
                }
            }
        }
        finally
        {
            // Set even when the client was refused, so Subscribe calls blocked in
            // WaitForInitialized resume.
            client.IsAdminBusyEvent.Set();
        }
    }

    /// <summary>
    /// Only the host sender record is disposed here; client handlers are disposed by Stop.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                _fakeHostRecord?.Dispose();
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Parses a cache command out of the message name and dispatches it. isRequest is true from
    /// PublishRequest and false from PublishEvent; Get, GetHash and Exists are refused as "Wrong
    /// Command Type" without a request, since an event's caller receives only a status. The
    /// response Id copies the message Id, and a command type not in the switch returns the response
    /// with its default status.
    /// </summary>
    private async Task<HubResponse> HandleCacheCommandMessage(ClientRecord client, HubMessage message, bool isRequest)
    {
        Logger.LogDebug(
            "Host | {clientId} | {clientLocation} | {currentMethod} | {messageId} | {messageName} | {messageDestination} | from: {messageSource}",
            client.Id, client.Location, GetCurrentMethod(), message.Id, message.Name, message.Destination,
            message.Source);

        var response = new HubResponse
        {
            Id = message.Id
        };

        // A name that does not parse yields BadRequest "Invalid Arguments".
        var cacheCommand = CacheAction<CacheActionType>.Parse(message.Name);
        if (cacheCommand == null)
        {
            response.Status = MessageStatus.BadRequest;
            response.ErrorMessage = "Invalid Arguments";
            return response;
        }

        // Cache and data names starting with "$" are reserved for the host's own record; any other
        // source gets BadRequest "Not Allowed".
        if (cacheCommand.CacheName.StartsWith("$") || cacheCommand.DataName.StartsWith("$"))
        {
            if (client.Location != "Host")
            {
                response.Status = MessageStatus.BadRequest;
                response.ErrorMessage = "Not Allowed";
                return response;
            }
        }

        switch (cacheCommand.CommandType)
        {
            case CacheActionType.Configure:
                await OnConfigure(message, cacheCommand, response).ConfigureAwait(false);
                break;

            case CacheActionType.Get:
                await OnGet(isRequest, cacheCommand, response).ConfigureAwait(false);
                break;

            case CacheActionType.Set:
                await OnSet(client, message, isRequest, cacheCommand, response).ConfigureAwait(false);
                break;

            case CacheActionType.Delete:
                await OnDelete(client, cacheCommand, response).ConfigureAwait(false);
                break;

            case CacheActionType.GetHash:
                await OnHash(isRequest, cacheCommand, response).ConfigureAwait(false);
                break;

            case CacheActionType.Exists:
                await OnExists(message, isRequest, cacheCommand, response).ConfigureAwait(false);
                break;
        }

        return response;
    }

    /// <summary>
    /// Replaces the named cache's settings with those in the message content, passing the message
    /// source along; Ok is set once the call returns.
    /// </summary>
    private async Task OnConfigure(
        HubMessage message,
        CacheAction<CacheActionType> cacheCommand,
        HubResponse response)
    {
        var newSettings = message.Content.ExtractValue<CacheSettings>();
        await _cacheManager.SetCacheSettingsAsync(cacheCommand.CacheName, newSettings, message.Source).ConfigureAwait(false);
        response.Status = MessageStatus.Ok;
    }

    /// <summary>
    /// Reads the named data item; a null result becomes NotFound, anything else Ok with the data as
    /// content.
    /// </summary>
    private async Task OnGet(bool isRequest, CacheAction<CacheActionType> cacheCommand,
        HubResponse response)
    {
        if (!isRequest)
        {
            response.Status = MessageStatus.BadRequest;
            response.ErrorMessage = "Wrong Command Type";
            return;
        }

        response.Content = await _cacheManager.GetCacheDataAsync<HubData>(cacheCommand.CacheName,
            cacheCommand.DataName).ConfigureAwait(false);
        response.Status = response.Content == null ? MessageStatus.NotFound : MessageStatus.Ok;
    }

    /// <summary>
    /// Stores the message content as a record owned by the message source. With a "hash" property
    /// the store is a conditional update against that hash, otherwise a plain set. A result of 0 or
    /// more is Ok and a request gets the new record hash back; a result above 0 also broadcasts a
    /// change event carrying the new data and hash.
    /// </summary>
    private async Task OnSet(ClientRecord client, HubMessage message, bool isRequest,
        CacheAction<CacheActionType> cacheCommand, HubResponse response)
    {
        // A set needs a data name; a cache name alone is BadRequest.
        if (cacheCommand.DataName.IsNullOrEmpty())
        {
            response.Status = MessageStatus.BadRequest;
            response.ErrorMessage = "Invalid Arguments";
            return;
        }

        CacheRecord newRecord = new()
            { Name = cacheCommand.DataName, Data = message.Content, Owner = message.Source };
        // Prepares the record before storing; newRecord.Hash is read afterwards for the reply and
        // the event.
        newRecord.PrepareRecord();

        var result = -1;
        if (message.Properties.TryGetValue("hash", out string hash))
        {
            result = await _cacheManager.UpdateCacheRecordAsync(cacheCommand.CacheName,
                newRecord, hash).ConfigureAwait(false);
        }
        else
        {
            result = await _cacheManager.SetCacheRecordAsync(cacheCommand.CacheName,
                newRecord).ConfigureAwait(false);
        }

        // Negative results from either store call map to NotFound.
        response.Status = result >= 0 ? MessageStatus.Ok : MessageStatus.NotFound;
        if (result >= 0)
        {
            if (isRequest) response.Content = newRecord.Hash.ToHubData();
            if (result > 0)
            {
                HubMessage updateMessage = new()
                {
                    Name = cacheCommand.ToString(CacheEventType.Update),
                    Status = MessageStatus.Streaming,
                    Content = newRecord.Data,
                };
                if (client.Location != null) updateMessage.Source = client.Location;
                updateMessage.Properties.Add("hash", newRecord.Hash);

                // Published as the host record, so it reaches every other client with a matching
                // registration.
                await _PublishEvent(_fakeHostRecord, updateMessage).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// With no data name the whole cache is dropped, otherwise one item is deleted. Results map to
    /// statuses: -1 ServerError, 0 NotFound, above 0 Ok. Only a positive result publishes a change
    /// event from the host record.
    /// </summary>
    private async Task OnDelete(
        ClientRecord client, CacheAction<CacheActionType> cacheCommand,
        HubResponse response)
    {
        int result = -1;
        if (cacheCommand.DataName.IsNullOrEmpty())
        {
            result = await _cacheManager.DropCacheAsync(cacheCommand.CacheName).ConfigureAwait(false);
        }
        else
        {
            result = await _cacheManager.DeleteCacheDataAsync(cacheCommand.CacheName,
                cacheCommand.DataName).ConfigureAwait(false);
        }

        if (result == -1)
        {
            response.Status = MessageStatus.ServerError;
        }
        else if (result == 0)
        {
            response.Status = MessageStatus.NotFound;
        }
        else
        {
            response.Status = MessageStatus.Ok;
        }

        if (result > 0)
        {
            HubMessage deleteMessage = new()
            {
                Name = cacheCommand.ToString(CacheEventType.Update),
                Status = MessageStatus.Streaming,
                Source = client.Location,
            };

            await _PublishEvent(_fakeHostRecord, deleteMessage).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Returns the stored Hash field of the item; an empty or missing hash counts as NotFound.
    /// </summary>
    private async Task OnHash(bool isRequest, CacheAction<CacheActionType> cacheCommand,
        HubResponse response)
    {
        if (!isRequest)
        {
            response.Status = MessageStatus.BadRequest;
            response.ErrorMessage = "Wrong Command Type";
            return;
        }

        string hash = await _cacheManager.GetCacheRecordFieldAsync<string>(cacheCommand.CacheName,
            cacheCommand.DataName, "Hash").ConfigureAwait(false);
        if (!hash.IsNullOrEmpty())
        {
            response.Status = MessageStatus.Ok;
            response.Content = hash.ToHubData();
        }
        else
        {
            response.Status = MessageStatus.NotFound;
        }
    }

    /// <summary>
    /// Checks whether the item exists; with a "hash" property that hash is passed to the store as
    /// well. The answer is carried only in the status, Ok or NotFound.
    /// </summary>
    private async Task OnExists(HubMessage message, bool isRequest,
        CacheAction<CacheActionType> cacheCommand, HubResponse response)
    {
        if (!isRequest)
        {
            response.Status = MessageStatus.BadRequest;
            response.ErrorMessage = "Wrong Command Type";
            return;
        }

        string hash = null;
        if (message.Properties.ContainsKey("hash"))
        {
            hash = message.Properties["hash"];
        }

        var exists = await _cacheManager.GetCacheDataExistsAsync(cacheCommand.CacheName,
            cacheCommand.DataName, hash).ConfigureAwait(false);
        response.Status = exists ? MessageStatus.Ok : MessageStatus.NotFound;
    }

    /// <summary>
    /// Runs when StartMessageStreamAsync finishes. Stamps the disconnect time, cancels the client
    /// and releases any waiters on IsAdminBusyEvent, then takes the registration lock so no lookup
    /// is mid-scan while the list is cleared. The record stays in Clients until a later cleanup
    /// pass, at least 30 seconds on.
    /// </summary>
    private async Task OnClientDisconnect(ClientRecord client)
    {
        try
        {
            Logger.LogDebug("Host | {clientId} | {currentMethod} | {clientLocation}", client.Id,
                GetCurrentMethod(), client.Location);

            client.DisconnectedTimestamp = DateTime.UtcNow;
            client.Cancellation?.Cancel();
            client.IsAdminBusyEvent.Set();
            await client.RegistrationsSync.WaitAsync().ConfigureAwait(false);
            try
            {
                client.Registrations.Clear();
                client.DisconnectedTimestamp = DateTime.UtcNow;

                // This pass cannot remove the client just disconnected, whose timestamp is moments
                // old; it may remove others that left 30 seconds or more ago, and only if 5
                // minutes have passed since the last pass.
                await CleanupClientsAsync().ConfigureAwait(false);
            }
            finally
            {
                client.RegistrationsSync.Release();

                // Trace clients' own disconnects are not traced, so trace traffic does not produce
                // further trace events.
                if (Settings.MessageTracing && !client.Location.StartsWith("$trace"))
                {
                    TraceEventWrapper traceEvent = new()
                    {
                        Client = client,
                        Name = "$trace.Disconnect",
                        Location = client.Location,
                        Content = new DisconnectTraceEvent { ClientId = client.Id }.ToHubData()
                    };
                    _traceEventBuffer.Post(traceEvent);
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {clientId} | {currentMethod}", client.Id, GetCurrentMethod());
        }
    }

    /// <summary>
    /// Deletes client records whose disconnect is at least 30 seconds old, at most once per 5
    /// minutes. Example: a client that disconnected 20 seconds before a pass is skipped; that pass
    /// sets _lastCleanup, so the record lingers until a call arriving 5 minutes later.
    /// </summary>
    public async Task CleanupClientsAsync()
    {
        if (DateTime.UtcNow < _lastCleanup + clientCleanupInterval) return;
        _lastCleanup = DateTime.UtcNow;

        foreach (var client in Clients.Values)
        {
            try
            {
                // MaxValue marks a connected client; testing it first also keeps the addition on
                // the next line from overflowing.
                if (client.DisconnectedTimestamp == DateTime.MaxValue ||
                    DateTime.UtcNow < client.DisconnectedTimestamp + clientCleanupDelay)
                {
                    continue;
                }

                Logger.LogDebug("Host | {currentMethod} | Deleting connection: {clientId} | {clientLocation}",
                    GetCurrentMethod(),
                    client.Id, client.Location);

                // A failure on one record is logged and the loop goes on to the next.
                await DeleteClientAsync(client.Id).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Host | {clientId} | {currentMethod}", client.Id, GetCurrentMethod());
            }
        }
    }

    /// <summary>
    /// Removes every location entry whose record's own Location equals the client's location, which
    /// covers aliases pointing at the record, then the record itself and every pending response it
    /// was meant to answer. The location is looked up in Clients when not given. It runs
    /// synchronously despite the Task return, and failures are logged.
    /// </summary>
    private Task DeleteClientAsync(string clientId, string location = null)
    {
        try
        {
            if (location.IsNullOrEmpty() && Clients.TryGetValue(clientId, out ClientRecord record))
                location = record.Location;

            Logger.LogDebug("Host | {clientId} | {clientLocation} | {currentMethod}", clientId, location,
                GetCurrentMethod());

            foreach (var kvp in ClientLocationMap)
            {
                if (kvp.Value.Location == location)
                {
                    // With an empty location the matching entries are left in place and only
                    // logged.
                    if (location.IsNullOrEmpty() || !ClientLocationMap.TryRemove(kvp.Key, out _))
                    {
                        Logger.LogWarning("Host | {clientId} | {clientLocation} | {currentMethod} | failed to remove location: {location}",
                            clientId, location,
                            GetCurrentMethod(), location);
                    }
                }
            }

            if (!Clients.TryRemove(clientId, out _))
            {
                Logger.LogWarning(
                    "Host | {clientId} | {clientLocation} | {currentMethod} | failed to remove client: {clientId}",
                    clientId, location,
                    GetCurrentMethod(), clientId);
            }

            DeleteResponses(clientId);
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {clientId} | {clientLocation} | {currentMethod}", clientId, location,
                GetCurrentMethod());
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// True when the client offers a new secret and its certificate is not the default one and
    /// either has no CA value or one different from that secret; ConnectAsync then saves the new
    /// secret as the CA value.
    /// </summary>
    private bool IsHubCertUpdateNeeded(ConnectRequest connectRequest, HubCertificate clientCert)
    {
        return clientCert != Certs.DefaultCert &&
               !connectRequest.NewClientSecret.IsNullOrEmpty() &&
               (clientCert == null || clientCert == null || clientCert.CaCert.IsNullOrEmpty() ||
                !clientCert.CaCert.Equals(connectRequest.NewClientSecret));
    }

    /// <summary>
    /// Runs the host side of a connect for any transport: validates and authenticates, creates the
    /// client record, saves a rotated client secret and reports the outcome in the ConnectResponse.
    /// The record is null when settings are still needed or the connect is rejected. Unauthorized
    /// problems become RejectedNotAuthorized; other failures become Rejected, or ServerShuttingDown
    /// when the host is stopping; both clear the Id.
    /// </summary>
    internal async Task<(ConnectResponse connectResponse, ClientRecord clientRecord)> ConnectAsync(string requestId,
        ConnectRequest connectRequest, IpcProtocol protocol, HubCertificate hubCert,
        AuthenticationStatus authenticationStatus, object protocolContext = null)
    {
        // The connection id is up to the first 20 characters of the location, then "_" and a new
        // object id: location "alpha" gives "alpha_" followed by the id, and a 30-character
        // location keeps only its first 20.
        var connectResponse = new ConnectResponse
        {
            Id =
                $"{connectRequest.Location.Substring(0, Math.Min(20, connectRequest.Location.Length))}_{ObjectId.GenerateNewId()}"
        };
        ClientRecord client = null;

        try
        {
            Logger.LogDebug(
                "Host | {connectResponseId} | {connectRequestLocation} | {currentMethod} | Protocol: {protocol} | RequestId: {requestId}",
                connectResponse.Id, connectRequest.Location, GetCurrentMethod(), protocol, requestId);

            // A false result means ConnectionState is already ClientSettingsNeeded; no record
            // exists yet, so the finally has nothing to release.
            var (ok, clientHubCert) = await ValidateAndAuthenticateConnectAsync(connectRequest, connectResponse,
                    protocol, hubCert, authenticationStatus)
                .ConfigureAwait(false);
            if (!ok) return (connectResponse, null);

            OnProtocolAuthenticated?.Invoke(protocolContext, true);

            Logger.LogDebug(
                "Host | {connectResponseId} | {connectRequestLocation} | {currentMethod} | Protocol: {protocol} | RequestId: {requestId} | Protocol Authenticated.",
                connectResponse.Id, connectRequest.Location, GetCurrentMethod(), protocol, requestId);

            // The record's RegistrationsSync starts taken and is released by the finally below
            // once the connect is complete, so subscription handling and message routing cannot
            // touch its registrations earlier.
            client = await GetNewConnectedClientRecord(connectRequest, connectResponse).ConfigureAwait(false);
            client.Protocol = protocol;

            Logger.LogDebug(
                "Host | {connectResponseId} | {connectRequestLocation} | {currentMethod} | Protocol: {protocol} | RequestId: {requestId} | Client records created/retreived: {clientId}",
                connectResponse.Id, connectRequest.Location, GetCurrentMethod(), protocol, requestId, client.Id);

            if (IsHubCertUpdateNeeded(connectRequest, clientHubCert))
            {
                clientHubCert ??= new HubCertificate();
                clientHubCert.CaCert = connectRequest.NewClientSecret;
                // Saved under the requested location, not the record's location, which may carry a
                // "#id" suffix.
                await Certs.SaveClientCertAsync(connectRequest.Location, clientHubCert).ConfigureAwait(false);

                // Remove possibly defunct setup setting
                if (Settings.Clients.ContainsKey(connectRequest.Location))
                    Settings.Clients[connectRequest.Location] = null;
            }

            SendConnectTraceMessage(client);

            connectResponse.ConnectionState = HostConnectionState.Connected;
        }
        catch (UnauthorizedAccessException e)
        {
            Logger.LogWarning(
                "Host | {connectResponseId} | {connectRequestLocation} | {currentMethod} | Exception: {exception}",
                connectResponse.Id, connectRequest.Location, GetCurrentMethod(), e.Message);
            connectResponse.ConnectionState = HostConnectionState.RejectedNotAuthorized;
            connectResponse.Id = string.Empty;
            connectResponse.ErrorMessage = e.Message;
            OnProtocolAuthenticated?.Invoke(protocolContext, false);
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {connectResponseId} | {connectRequestLocation} | {currentMethod}",
                connectResponse.Id, connectRequest.Location, GetCurrentMethod());
            connectResponse.ConnectionState = HostConnectionState.Rejected;
            if (!Started || Cancellation.IsCancellationRequested)
            {
                connectResponse.ConnectionState = HostConnectionState.ServerShuttingDown;
            }

            connectResponse.Id = string.Empty;
            connectResponse.ErrorMessage = e.Message;
        }
        finally
        {
            // Releases the semaphore created taken in GetNewConnectedClientRecord; a failure after
            // the record exists still releases it, so the record is not left locked.
            client?.RegistrationsSync.Release();
        }

        return (connectResponse, client);
    }

    /// <summary>
    /// Throws InvalidOperationException while the host is stopping, and UnauthorizedAccessException
    /// when the transport denied access or the location is "host" in any case or holds a forbidden
    /// character. A certificate check runs only if the transport passed a certificate or the
    /// request carries a client secret. Without a verified certificate the connect goes on only for
    /// AuthenticatedClient; otherwise the response is marked as needing settings and false is
    /// returned.
    /// </summary>
    private async
        Task<( bool ok,  HubCertificate clientHubCert)>
        ValidateAndAuthenticateConnectAsync(ConnectRequest connectRequest, ConnectResponse connectResponse,
            IpcProtocol protocol,
            HubCertificate hubCert, AuthenticationStatus authenticationStatus)
    {
        if (!Started || Cancellation.IsCancellationRequested) throw new InvalidOperationException("Host shutting down");
        if (authenticationStatus == AuthenticationStatus.AccessDenied)
        {
            throw new UnauthorizedAccessException("Connect rejected by protocol.");
        }

        if (connectRequest.Location.Equals("host", StringComparison.InvariantCultureIgnoreCase) ||
            connectRequest.Location.IndexOfAny(invalidLocationChars) >= 0)
        {
            throw new UnauthorizedAccessException("Location not allowed");
        }

        HubCertificate clientHubCert = hubCert != null || !connectRequest.ClientSecret.IsNullOrEmpty()
            ? await
                Certs.VerifyClientCertAsync(connectRequest, hubCert, authenticationStatus).ConfigureAwait(false)
            : null;
        if (clientHubCert == null && authenticationStatus != AuthenticationStatus.AuthenticatedClient)
        {
            SetPendingSettingsResponse(GetCurrentMethod(), connectRequest, protocol,
                connectResponse);
            return ( false,
                null);
        }

        return ( true,
            clientHubCert);
    }

    /// <summary>
    /// Marks the response ClientSettingsNeeded with the AwaitingSettings text and an empty Id, the
    /// form used when an unauthenticated client has no certificate.
    /// </summary>
    public void SetPendingSettingsResponse(string methodName, ConnectRequest connectRequest,
        IpcProtocol protocol,
        ConnectResponse connectResponse)
    {
        Logger.LogDebug(
            "Host | {connectResponseId} | {connectRequestLocation} | {currentMethod} | Protocol: {protocol} | RequestId: {requestId} | Certs not provided for unauthenticated client.",
            connectResponse.Id, connectRequest.Location, methodName, protocol,
            connectResponse.Id);
        connectResponse.ConnectionState = HostConnectionState.ClientSettingsNeeded;
        connectResponse.Id = string.Empty;
        connectResponse.ErrorMessage = ErrorMessages.AwaitingSettings.ToString();
    }

    /// <summary>
    /// Skipped for "$trace" clients so trace consumers do not receive their own connects.
    /// </summary>
    private void SendConnectTraceMessage(ClientRecord client)
    {
        if (Settings.MessageTracing && !client.Location.StartsWith("$trace"))
        {
            TraceEventWrapper traceEvent = new()
            {
                Client = client,
                Name = "$trace.Connect",
                Location = client.Location,
                Content = new ConnectTraceEvent { ClientId = client.Id }.ToHubData()
            };
            _traceEventBuffer.Post(traceEvent);
        }
    }

    /// <summary>
    /// Resolves a clash with a record already at the requested location, then creates and registers
    /// the new record. A null entry is dropped, an alias belonging to another client is removed,
    /// and a real client there is inspected under its own registration lock and deleted if already
    /// cancelled. If a live client still holds the location, the newcomer gets the location plus
    /// "#" and a new id, e.g. "alpha" becomes "alpha#" followed by the id. A failure while
    /// inspecting becomes UnauthorizedAccessException.
    /// </summary>
    private async Task<ClientRecord> GetNewConnectedClientRecord(ConnectRequest connectRequest,
        ConnectResponse connectResponse)
    {
        Logger.LogDebug(
            "Host | {connectResponseId} | {connectRequestLocation} | Connect | {currentMethod} | Enter.",
            connectResponse.Id, connectRequest.Location, GetCurrentMethod());

        // Check for another client with same location as the client that is trying to connect
        if (ClientLocationMap.TryGetValue(connectRequest.Location, out var existingClient))
        {
            if (existingClient == null)
            {
                ClientLocationMap.TryRemove(connectRequest.Location, out _);
                Logger.LogWarning("Host | {connectResponseId} | {connectRequestLocation} | Connect | Deleting existing empty connection.",
                    connectResponse.Id, connectRequest.Location);
            }
            else if (existingClient.Location != connectRequest.Location)
            {
                // Location is only held as an alias by another client; the connecting client owns it.
                Logger.LogWarning("Host | {connectResponseId} | {connectRequestLocation} | Connect | Removing alias held by: {existingClientId} | {existingClientLocation}",
                    connectResponse.Id, connectRequest.Location, existingClient.Id, existingClient.Location);
                // Removes the pair only if the key still maps to that same record, so a concurrent
                // replacement is left alone.
                ClientLocationMap.TryRemove(
                    new KeyValuePair<string, ClientRecord>(connectRequest.Location, existingClient));
                existingClient = null;
            }
            else
            {
                try
                {
                    Logger.LogWarning("Host | {connectResponseId} | {connectRequestLocation} | Connect | Location already exists. Handling existing client | Existing connection: {existingClientId}",
                        connectResponse.Id, connectRequest.Location,
                        existingClient.Id);
                    // Waiting on the holder's lock lets its in-flight connect or subscription work
                    // finish first; host cancellation ends the wait early and lands in the catch
                    // below.
                    await existingClient.RegistrationsSync.WaitAsync(Cancellation.Token).ConfigureAwait(false);
                    var registrationsSync = existingClient.RegistrationsSync;
                    try
                    {
                        // Read again because the entry may have changed during the wait; a miss
                        // sets existingClient to null, so the newcomer takes the plain location.
                        if (ClientLocationMap.TryGetValue(connectRequest.Location, out existingClient))
                        {
                            if (existingClient.Cancellation.IsCancellationRequested)
                            {
                                Logger.LogDebug(
                                    "Host | {connectResponseId} | {connectRequestLocation} | {currentMethod} | Deleting existing connection: {existingClientId}",
                                    connectResponse.Id, connectRequest.Location, GetCurrentMethod(),
                                    existingClient.Id);
                                // DeleteClientAsync also removes the record from Clients along
                                // with its pending responses.
                                await DeleteClientAsync(existingClient.Id, connectRequest.Location).ConfigureAwait(false);
                                existingClient = null;
                            }
                            else
                            {
                                Logger.LogDebug(
                                    "Host | {connectResponseId} | {connectRequestLocation} | Connect | Existing connected client present: {existingClientId}",
                                    connectResponse.Id, connectRequest.Location, existingClient.Id);
                            }
                        }
                        else
                        {
                            Logger.LogDebug(
                                "Host | {connectResponseId} | {connectRequestLocation} | Connect | Exiting client no longer present.",
                                connectResponse.Id, connectRequest.Location);
                        }
                    }
                    finally
                    {
                        Logger.LogWarning(
                            "Host | {connectResponseId} | {connectRequestLocation} | Connect | Done handling existing client. | {existingClientId}",
                            connectResponse.Id, connectRequest.Location,
                            existingClient?.Id);

                        registrationsSync.Release();
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "Host | {connectRequestLocation} | {connectRequestLocation} | {currentMethod} | Exception dealing with existing client", connectRequest.Location,
                        connectRequest.Location,
                        GetCurrentMethod());
                    throw new UnauthorizedAccessException("Existing Connection Present");
                }
            }
        }

        // New records start with an AdminChallenge request subscription so the challenge can be
        // routed to them, a RegistrationsSync taken from the start (count 0, max 1), an unset
        // IsAdminBusyEvent, and DisconnectedTimestamp MaxValue meaning connected.
        ClientRecord clientRecord = new()
        {
            Id = connectResponse.Id,
            Location = connectRequest.Location,
            Registrations = new List<RegistrationItem>
            {
                new(
                    new Subscription
                    {
                        Id = ObjectId.GenerateNewId().ToString(), Name = "AdminChallenge",
                        MsgType = MessageType.Request
                    })
            },
            Cancellation = new CancellationTokenSource(),
            RequestBuffer = new BufferBlock<HubMessage>(),
            IsAdminBusyEvent = new ManualResetEvent(false),
            RegistrationsSync = new SemaphoreSlim(0, 1),
            DisconnectedTimestamp = DateTime.MaxValue,
            SubscriptionBuffer = new BufferBlock<Subscription>()
        };
        if (existingClient != null)
        {
            clientRecord.Location += $"#{ObjectId.GenerateNewId()}";
            Logger.LogDebug("Host | {currentMethod} | create new {newClientLocationId}", GetCurrentMethod(),
                clientRecord.Location);
        }

        Clients.TryAdd(connectResponse.Id, clientRecord);
        // A failed add means another record took the location meanwhile; the entry at the
        // requested location is removed and the add retried once, and a second failure throws.
        if (!ClientLocationMap.TryAdd(clientRecord.Location, clientRecord))
        {
            Logger.LogWarning("Host | {newClientId} | {newClientLocation} | failed to add location. Trying remove again.",
                clientRecord.Id, clientRecord.Location);

            ClientLocationMap.TryRemove(connectRequest.Location, out _);

            Logger.LogWarning("Host | {connectResponseId} | {connectRequestLocation} | Connect | Deleting existing connection.",
                connectResponse.Id, connectRequest.Location);

            if (!ClientLocationMap.TryAdd(clientRecord.Location, clientRecord))
            {
                Logger.LogError("Host | {newClientId} | {newClientLocation} | failed to add location again.",
                    clientRecord.Id, clientRecord.Location);
                throw new Exception("Internal error. Failed to add location.");
            }
        }
        else
        {
            Logger.LogDebug("Host | {newClientId} | {newClientLocation} | New client record added.", clientRecord.Id,
                clientRecord.Location);
        }

        return clientRecord;
    }

    /// <summary>
    /// Attaches the transport's handler to the record created by ConnectAsync and runs the stream;
    /// throws when stopping or when the id is unknown.
    /// </summary>
    internal Task StartMessageStreamAsync(string clientId, IProtocolHandler protocolHandler)
    {
        if (!Started || Cancellation.IsCancellationRequested) throw new Exception("Host shutting down");
        if (!Clients.TryGetValue(clientId, out ClientRecord client))
        {
            throw new Exception("Client not found: " + clientId);
        }

        client.Handler = protocolHandler;

        return StartMessageStreamAsync(client);
    }

    /// <summary>
    /// Runs the client's three loops, the admin challenge and, for "$trace." clients, the trace
    /// sync, and completes when all loops end. OnClientDisconnect runs on every exit, cancellations
    /// included.
    /// </summary>
    internal async Task StartMessageStreamAsync(ClientRecord client)
    {
        var clientId = client.Id;
        Logger.LogDebug("Host | {clientId} | {currentMethod} | Started: {thisStarted} | Cancellation: {thisCancellationIsCancellationRequested}",
            clientId, GetCurrentMethod(), Started, Cancellation.IsCancellationRequested);
        try
        {
            if (!Started || Cancellation.IsCancellationRequested) throw new Exception("Host shutting down");
            // Each loop cancels the client when it exits, so when one stops the others stop too.
            Task task = Task.WhenAll(
                Task.Run(() => HandleSubscriptions(client), client.Cancellation.Token),
                Task.Run(() => HandleRequestsAsync(client), client.Cancellation.Token),
                Task.Run(() => HandleResponsesAsync(client), client.Cancellation.Token));

            // Must follow the loop start: the challenge waits for a reply that only
            // HandleResponsesAsync delivers.
            await _ClientIsAdmin(client).ConfigureAwait(false);

            if (client.Location.StartsWith("$trace.")) await SyncTrace(client).ConfigureAwait(false);

            await task.ConfigureAwait(false);

            Logger.LogDebug("Host | {clientId} | {currentMethod} | Leaving stream handler.", clientId,
                GetCurrentMethod());
        }
        catch (OperationCanceledException e)
        {
            Logger.LogWarning(e, "Host | {clientId} | {currentMethod}", clientId, GetCurrentMethod());
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {clientId} | {currentMethod}", clientId, GetCurrentMethod());
            if (ThrowExceptions) throw;
        }
        finally
        {
            if (client != null)
            {
                await OnClientDisconnect(client).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Only cancels the client; its loops then end and OnClientDisconnect does the cleanup. While
    /// the host is stopping it does nothing, and it returns an empty result in every case.
    /// </summary>
    public Task<Empty> StopMessageStream(string clientId)
    {
        Logger.LogDebug("Host | {clientId} | {currentMethod}", clientId, GetCurrentMethod());
        if (!Started || Cancellation.IsCancellationRequested)
        {
            Logger.LogDebug("Host | {clientId} | {currentMethod} | Host shutting down.", clientId,
                GetCurrentMethod());
            return Task.FromResult(new Empty());
        }

        try
        {
            if (Clients.TryGetValue(clientId, out ClientRecord client))
            {
                Logger.LogDebug("Host | {clientId} | {currentMethod} | {clientLocation} | Disconnecting", clientId,
                    GetCurrentMethod(), client.Location);
                client.Cancellation?.Cancel();
            }
            else
            {
                Logger.LogWarning("Host | {clientId} | {currentMethod} | Failed to find client by id.", clientId,
                    GetCurrentMethod());
            }
        }
        catch (Exception e)
        {
            Logger.LogWarning(e, "Host | {clientId} | {currentMethod}", clientId, GetCurrentMethod());
        }

        return Task.FromResult(new Empty());
    }

    /// <summary>
    /// Forwards messages queued in the client's RequestBuffer to its handler, one at a time in
    /// queue order. The loop ends when the client is cancelled or its location is gone from
    /// ClientLocationMap because the record was deleted; that check runs between messages, while a
    /// pending receive is ended by the token. On exit it cancels the client so the other loops
    /// stop.
    /// </summary>
    private async Task HandleRequestsAsync(ClientRecord client)
    {
        Logger.Log(GetLogLevel(), "Host | {clientId} | {clientLocation} | {currentMethod}", client.Id,
            client.Location,
            GetCurrentMethod());

        var cancellation = client.Cancellation;
        try
        {
            while (!cancellation.IsCancellationRequested &&
                   ClientLocationMap.TryGetValue(client.Location, out ClientRecord _))
            {
                Logger.Log(GetLogLevel(),
                    "Host | {clientId} | {clientLocation} | {currentMethod} | Waiting for next message.",
                    client.Id, client.Location,
                    GetCurrentMethod());

                var message = await client.RequestBuffer.ReceiveAsync(cancellation.Token)
                    .ConfigureAwait(false);

                Logger.LogDebug(
                    "Host | {clientId} | {clientLocation} | {currentMethod} | {messageId} | {messageName} | Sending | Notify: {messageNotify}, source: {messageSource}",
                    client.Id, client.Location, GetCurrentMethod(),
                    message.Id, message.Name, message.Notify, message.Source);

                // A write failure ends the loop through the catch.
                await client.Handler.WriteMessage(message).ConfigureAwait(false);

                Logger.Log(GetLogLevel(),
                    "Host | {clientId} | {clientLocation} | {currentMethod} | {messageId} | {messageName} | Sent | Notify: {messageNotify}, source: {messageSource}",
                    client.Id, client.Location, GetCurrentMethod(),
                    message.Id, message.Name, message.Notify, message.Source);
            }

            Logger.LogDebug("Host | {clientId} | {clientLocation} | {currentMethod} | {cancelled} | Client removed or cancelled.", client.Id,
                client.Location, GetCurrentMethod(), cancellation.IsCancellationRequested);
        }
        catch (Exception e)
        {
            if (cancellation.IsCancellationRequested)
            {
                Logger.LogWarning("Host | {clientId} | {currentMethod} | Canceled.", client.Id, GetCurrentMethod());
            }
            else
            {
                Logger.LogError(e, "Host | {clientId} | {currentMethod}", client.Id, GetCurrentMethod());
            }
        }

        client.Cancellation?.Cancel();
    }

    /// <summary>
    /// Reads responses from the handler until it returns null (the connection ended), the client is
    /// cancelled or its location is removed, and passes each to BufferResponse. On exit it cancels
    /// the client so the other loops stop.
    /// </summary>
    private async Task HandleResponsesAsync(ClientRecord client)
    {
        var cancellation = client.Cancellation;
        try
        {
            while (!cancellation.IsCancellationRequested &&
                   ClientLocationMap.TryGetValue(client.Location, out ClientRecord _))
            {
                HubResponse response = await client.Handler.GetNextResponse(cancellation.Token).ConfigureAwait(false);
                if (response == null)
                {
                    Logger.LogWarning("Host | {clientId} | {currentMethod} | Client disconnected.", client.Id,
                        GetCurrentMethod());
                    break;
                }

                // Source is overwritten with this connection's own location, so a client cannot
                // make a reply appear to come from elsewhere.
                response.Source = client.Location;

                Logger.Log(GetLogLevel(),
                    "Host | {clientId} | {clientLocation} | {currentMethod} | {responseId} | Response received. Source: {responseSource}, Status: {responseStatus}",
                    client.Id, client.Location,
                    GetCurrentMethod(), response.Id, response.Source, response.Status);

                BufferResponse(client, response);
            }

            Logger.LogWarning("Host | {clientId} | {clientLocation} | {currentMethod} | Client Removed.",
                client.Id,
                client.Location,
                GetCurrentMethod());
        }
        catch (Exception e)
        {
            if (cancellation.IsCancellationRequested)
            {
                Logger.LogWarning("Host | {clientId} | {currentMethod} | Canceled.", client.Id, GetCurrentMethod());
            }
            else
            {
                Logger.LogError(e, "Host | {clientId} | {currentMethod}", client.Id, GetCurrentMethod());
            }
        }

        cancellation?.Cancel();
    }

    /// <summary>
    /// Matches a response to its waiting ResponseRecord by Id, stores it with the time and sets the
    /// event WaitForResponseAsync waits on. A response with no pending record, for example one
    /// arriving after the wait ended, is only logged.
    /// </summary>
    private void BufferResponse(ClientRecord client, HubResponse response)
    {
        try
        {
            if (ClientResponseMap.TryGetValue(response.Id, out ResponseRecord responseRecord))
            {
                responseRecord.ResponseTime = DateTime.UtcNow;
                responseRecord.Response = response;
                responseRecord.ResponseEvent.Set();
            }
            else
            {
                Logger.LogError(
                    "Host | {clientId} | {clientLocation} | {currentMethod} | {responseId} | Record not found",
                    client.Id, client.Location, GetCurrentMethod(), response.Id);
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {clientId} | {clientLocation} | {currentMethod} | {responseId}", client.Id,
                client.Location, GetCurrentMethod(), response.Id);
            if (ThrowExceptions) throw;
        }
    }

    private LogLevel GetLogLevel()
    {
        return Utils.DebugContextToLogLevel(2u);
    }

    /// <summary>
    /// Public entry for a client event: looks up the sender by connection id and returns the
    /// message Id with the status from _PublishEvent.
    /// </summary>
    public async Task<HubResponse> PublishEvent(string clientId, HubMessage message)
    {
        if (!Started || Cancellation.IsCancellationRequested) throw new Exception("Host shutting down");
        if (!Clients.TryGetValue(clientId, out ClientRecord sourceClient))
        {
            throw new Exception("PublishEvent | Client not found: " + clientId);
        }

        var status = await _PublishEvent(sourceClient, message).ConfigureAwait(false);

        return new HubResponse { Id = message.Id, Status = status };
    }

    /// <summary>
    /// Stamps a missing Id and forces Source to the sender's location. Cache commands run with
    /// isRequest false and their status is returned. With a Destination the event goes to the
    /// client at that location or alias; otherwise every other live client gets its own copy.
    /// Returns Streaming whether or not anyone had a matching registration, and ServerError after
    /// an exception.
    /// </summary>
    private async Task<MessageStatus> _PublishEvent(ClientRecord sourceClient, HubMessage message)
    {
        if (!Started || Cancellation.IsCancellationRequested) throw new Exception("Host shutting down");

        try
        {
            if (message.Id.IsNullOrEmpty()) message.Id = ObjectId.GenerateNewId().ToString();
            message.Source = sourceClient.Location;

            if (message.IsCacheMessage())
            {
                var response = await HandleCacheCommandMessage(sourceClient, message, false).ConfigureAwait(false);
                return response.Status;
            }

            if (!string.IsNullOrEmpty(message.Destination))
            {
                await _PublishEvent(sourceClient, message.Destination, message).ConfigureAwait(false);
            }
            else
            {
                var tasks = new List<Task>();
                foreach ((string _, ClientRecord client) in Clients)
                {
                    if (!client.Cancellation.IsCancellationRequested &&
                        client.Id != sourceClient.Id &&
                        client.Registrations != null)
                    {
                        // Each destination gets a clone because _PublishMessageCommonInit writes
                        // Status and SubscriptionId into the message per destination, and these
                        // sends run concurrently.
                        tasks.Add(_PublishMessage(sourceClient, client, message.Clone()));
                    }
                }

                await Task.WhenAll(tasks).ConfigureAwait(false);
            }

            return MessageStatus.Streaming;
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName}",
                sourceClient.Id,
                sourceClient.Location, GetCurrentMethod(), message.Id, message.Name);
        }

        return MessageStatus.ServerError;
    }

    /// <summary>
    /// An unknown destination is logged and the event dropped without error.
    /// </summary>
    private async Task _PublishEvent(ClientRecord sourceClient, string destination, HubMessage message)
    {
        if (ClientLocationMap.TryGetValue(destination, out ClientRecord destinationClient))
        {
            await _PublishMessage(sourceClient, destinationClient, message).ConfigureAwait(false);
        }
        else
        {
            Logger.LogWarning(
                "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Failed to find destination: {destination} | Source: {messageSource}",
                sourceClient.Id,
                sourceClient.Location, GetCurrentMethod(), message.Id, message.Name, destination, message.Source);
        }
    }

    /// <summary>
    /// Returns false, and nothing is sent, when the destination has no matching registration, or
    /// the registration requires an admin publisher and the sender is not known to be admin (unset
    /// counts as not admin). On success it marks the message Streaming, stamps the registration Id
    /// as SubscriptionId and queues a trace event.
    /// </summary>
    private async Task<bool> _PublishMessageCommonInit(ClientRecord sourceClient, ClientRecord destinationClient,
        HubMessage message)
    {
        Logger.Log(GetLogLevel(),
            "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Destination: {destinationClientId} | {destinationClientLocation} | from: {messageSource}",
            sourceClient.Id, sourceClient.Location,
            GetCurrentMethod(), message.Id, message.Name, destinationClient.Id, destinationClient.Location,
            message.Source);

        var registration = await _FindMessageRegistration(sourceClient, destinationClient, message)
            .ConfigureAwait(false);

        if (registration == null)
        {
            // Misses are logged only for host-originated messages such as the admin challenge.
            if (sourceClient.Location == _fakeHostRecord.Location)
            {
                Logger.Log(GetLogLevel(),
                    "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Not sending message. No registration found.",
                    sourceClient.Id, sourceClient.Location,
                    GetCurrentMethod(), message.Id, message.Name);
            }

            return false;
        }

        if (registration.Data.RequiresAdminPublisher)
        {
            if (!sourceClient.IsAdmin.GetValueOrDefault())
            {
                Logger.LogWarning(
                    "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Subscription requires admin sender. Not sending to: {destinationClientLocation} | from: {messageSource}",
                    sourceClient.Id, sourceClient.Location, GetCurrentMethod(),
                    message.Id, message.Name, destinationClient.Location, message.Source);
                return false;
            }
        }

        message.Status = MessageStatus.Streaming;
        message.SubscriptionId = registration.Id;
        SendTraceMessage(sourceClient, destinationClient, message);

        return true;
    }

    /// <summary>
    /// Skipped when sender, receiver or message name is "$trace" traffic, so trace delivery does
    /// not trace itself. Requests (Wait set) and events get different trace names.
    /// </summary>
    private void SendTraceMessage(ClientRecord sourceClient, ClientRecord destinationClient, HubMessage message)
    {
        if (!sourceClient.Location.StartsWith("$trace") &&
            !destinationClient.Location.StartsWith("$trace") &&
            !message.Name.StartsWith("$trace") && Settings.MessageTracing)
        {
            TraceEventWrapper traceEvent = new()
            {
                Client = sourceClient,
                Name = message.Wait ? "$trace.RequestMessage" : "$trace.EventMessage",
                Location = sourceClient.Location,
                Content = new MessageTraceEvent
                    {
                        ClientId = sourceClient.Id,
                        Id = message.Id,
                        Name = message.Name,
                        Status = message.Status,
                        Destination = destinationClient.Location,
                        DestinationClientId = destinationClient.Id,
                        Notify = message.Notify
                    }
                    .ToHubData()
            };

            _traceEventBuffer.Post(traceEvent);
        }
    }

    /// <summary>
    /// Public entry for a client request: looks up the sender by connection id and delegates;
    /// stopping or an unknown id throws.
    /// </summary>
    public Task<HubResponse> PublishRequest(string clientId, HubMessage message)
    {
        if (!Started || Cancellation.IsCancellationRequested) throw new Exception("Host shutting down");
        if (!Clients.TryGetValue(clientId, out ClientRecord sourceClient))
        {
            throw new Exception("PublishEvent | Client not found: " + clientId);
        }

        return PublishRequest(sourceClient, message);
    }

    /// <summary>
    /// Like _PublishEvent but returns an answer. Cache commands run with isRequest true and return
    /// their response. With a Destination the request goes to that client; without one the other
    /// live clients are tried in turn with the same message object, and the first response whose
    /// Status is at least Ok by enum order is returned. No answer gives Status None "Message Not
    /// Handled"; an exception gives ServerError "Handler Exceptioned".
    /// </summary>
    private async Task<HubResponse> PublishRequest(ClientRecord sourceClient, HubMessage message)
    {
        if (!Started || Cancellation.IsCancellationRequested) throw new Exception("Host shutting down");

        try
        {
            if (message.Id.IsNullOrEmpty()) message.Id = ObjectId.GenerateNewId().ToString();
            message.Source = sourceClient.Location;

            if (message.IsCacheMessage())
            {
                return await HandleCacheCommandMessage(sourceClient, message, true).ConfigureAwait(false);
            }

            if (!string.IsNullOrEmpty(message.Destination))
            {
                var response = await _PublishRequest(sourceClient, message.Destination, message).ConfigureAwait(false);
                // A null here (no registration, failed queue or unknown destination) falls through
                // to "Message Not Handled".
                if (response != null)
                {
                    return response;
                }
            }
            else
            {
                // The loop returns at the first response that qualifies, so clients after it never
                // see the request.
                foreach ((string _, ClientRecord client) in Clients)
                {
                    if (!client.Cancellation.IsCancellationRequested &&
                        client.Id != sourceClient.Id &&
                        client.Registrations != null)
                    {
                        var response = await _PublishMessage(sourceClient, client, message).ConfigureAwait(false);
                        if (response != null && response.Status >= MessageStatus.Ok)
                        {
                            return response;
                        }
                    }
                }
            }

            return new HubResponse
                { Status = MessageStatus.None, ErrorMessage = "Message Not Handled" };
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId}",
                sourceClient.Id,
                sourceClient.Location, GetCurrentMethod(), message.Id);
        }

        return new HubResponse { Status = MessageStatus.ServerError, ErrorMessage = "Handler Exceptioned" };
    }

    /// <summary>
    /// Waits on the record's event until it is set or the destination client is cancelled. A false
    /// wait result gives NoContent, a stored response is returned as is, a cancelled wait or an
    /// empty record gives None, and other exceptions give ServerError with their message. The
    /// record is removed from ClientResponseMap in every case.
    /// </summary>
    private async Task<HubResponse> WaitForResponseAsync(ClientRecord sourceClient, ClientRecord destinationClient,
        HubMessage message, ResponseRecord responseRecord)
    {
        try
        {
            Logger.Log(GetLogLevel(),
                "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Waiting for response. Destination | {destinationClientId} | {destinationClientLocation}",
                sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name,
                destinationClient.Id, destinationClient.Location);

            if (responseRecord != null)
            {
                bool success = await responseRecord.ResponseEvent.WaitOneAsync(destinationClient.Cancellation.Token)
                    .ConfigureAwait(false);
                if (!success)
                {
                    Logger.LogWarning(
                        "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Timed out waiting for response. Destination | {destinationClientId} | {destinationClientLocation}",
                        sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name,
                        destinationClient.Id, destinationClient.Location);
                    return new HubResponse { Status = MessageStatus.NoContent, Id = message.Id };
                }

                if (responseRecord.Response != null)
                {
                    return responseRecord.Response;
                }
            }
        }
        catch (TaskCanceledException)
        {
            Logger.LogWarning(
                "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Wait cancelled. Host is stopping.",
                sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name);
        }
        catch (Exception e)
        {
            Logger.LogWarning(e,
                "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Exception while waiting for response. Destination | {destinationClientId} | {destinationClientLocation}",
                sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name,
                destinationClient.Id, destinationClient.Location);
            return new HubResponse { Status=MessageStatus.ServerError, ErrorMessage = e.Message, Id = message.Id};
        }
        finally
        {
            await RemoveResponse(sourceClient, message).ConfigureAwait(false);
        }

        return new HubResponse { Status = MessageStatus.None, Id = message.Id };
    }

    /// <summary>
    /// Removes the pending record, which may already be gone when DeleteResponses purged the
    /// destination's entries. A failed removal is quiet if the source is cancelled; otherwise it is
    /// logged with whether the Id is still present and every pending key.
    /// </summary>
    private Task RemoveResponse(ClientRecord sourceClient, HubMessage message)
    {
        try
        {
            bool responseRemoved = ClientResponseMap.TryRemove(message.Id, out ResponseRecord _);
            if (!responseRemoved && !sourceClient.Cancellation.IsCancellationRequested)
            {
                Logger.LogWarning(
                    "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Failed to remove response.",
                    sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name);
            }
            else
            {
                Logger.Log(GetLogLevel(),
                    "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Removed response.",
                    sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name);
                return Task.CompletedTask;
            }

            if (ClientResponseMap.IsEmpty || !ClientResponseMap.ContainsKey(message.Id))
            {
                Logger.LogWarning(
                    "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Response not in map.",
                    sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name);
            }

            foreach (string key in ClientResponseMap.Keys)
            {
                Logger.LogWarning(
                    "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Pending response: {key}",
                    sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name, key);
            }
        }
        catch (Exception e)
        {
            Logger.LogWarning(e,
                "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | failed to remove response: {messageId}, ",
                sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name, message.Id);
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Delivers one message to one destination: runs the registration and admin checks, registers a
    /// response record when Wait is set, queues the message on the destination's RequestBuffer and,
    /// for Wait, returns the reply from WaitForResponseAsync. Returns null when the checks refuse
    /// it, queuing fails or anything throws, and null for every event.
    /// </summary>
    private async Task<HubResponse> _PublishMessage(ClientRecord sourceClient, ClientRecord destinationClient,
        HubMessage message)
    {
        try
        {
            if (!await _PublishMessageCommonInit(sourceClient, destinationClient, message).ConfigureAwait(false))
                return null;

            ResponseRecord responseRecord = null;

            if (message.Wait)
            {
                if (message.Id.IsNullOrEmpty()) message.Id = ObjectId.GenerateNewId().ToString();

                // The record is added before the message is queued, so a fast reply already finds
                // it in BufferResponse. ClientId is the destination, so deleting that client drops
                // the record.
                responseRecord = new ResponseRecord
                {
                    ClientId = destinationClient.Id
                };
                // A second pending request with the same Id cannot share the entry; this throws
                // and the catch turns it into null.
                if (!ClientResponseMap.TryAdd(message.Id, responseRecord))
                {
                    Logger.LogWarning(
                        "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | failed to add response. Destination | {destinationClientId} | {destinationClientLocation}",
                        sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id,
                        message.Name, destinationClient.Id, destinationClient.Location);
                    throw new Exception("Failed to add response record");
                }

                Logger.LogDebug(
                    "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Added pending response. Destination | {destinationClientId} | {destinationClientLocation}",
                    sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name,
                    destinationClient.Id, destinationClient.Location);
            }

            Logger.Log(GetLogLevel(),
                "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Subscription: {messageSubscriptionId} | Queuing to: {destinationClientLocation} | from: {messageSource}",
                sourceClient.Id, sourceClient.Location, GetCurrentMethod(),
                message.Id, message.Name, message.SubscriptionId, destinationClient.Location, message.Source);
            // Post fails once Stop has completed the destination's buffer.
            if (!destinationClient.RequestBuffer.Post(message))
            {
                Logger.LogWarning(
                    "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Subscription: {messageSubscriptionId} | Queue failed.",
                    sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name,
                    message.SubscriptionId);
                return null;
            }

            return message.Wait
                ? await WaitForResponseAsync(sourceClient, destinationClient, message, responseRecord)
                    .ConfigureAwait(false)
                : null;
        }
        catch (Exception e)
        {
            Logger.LogError(e,
                "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Destination | {destinationClientId} | {destinationClientLocation}",
                sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name,
                destinationClient.Id, destinationClient.Location);
        }

        return null;
    }

    /// <summary>
    /// Resolves a location or alias to its client and delegates; an unknown destination returns
    /// null.
    /// </summary>
    private async Task<HubResponse> _PublishRequest(ClientRecord sourceClient, string destination, HubMessage message)
    {
        Logger.Log(GetLogLevel(),
            "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | {messageNotify}",
            sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name, message.Notify);

        if (ClientLocationMap.TryGetValue(destination, out ClientRecord destinationClient))
        {
            return await _PublishMessage(sourceClient, destinationClient, message).ConfigureAwait(false);
        }

        Logger.LogWarning(
            "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Failed to find destination: {destination} | Source: {messageSource}",
            sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name, destination, message.Source);
        return null;
    }

    /// <summary>
    /// Collects the Ids of records awaiting this client first and removes them afterwards, rather
    /// than removing while enumerating the map.
    /// </summary>
    private void DeleteResponses(string clientId)
    {
        var responsesToDelete = new List<string>();

        foreach ((string requestId, ResponseRecord responseRecord) in ClientResponseMap)
        {
            if (responseRecord.ClientId == clientId) responsesToDelete.Add(requestId);
        }

        Logger.Log(GetLogLevel(),
            "Host | {clientId} | {currentMethod} | {clientId} | Removing responses: {deleteList}",
            clientId, GetCurrentMethod(), clientId, string.Join(", ", responsesToDelete));

        foreach (var id in responsesToDelete)
        {
            if (!ClientResponseMap.TryRemove(id, out ResponseRecord _))
            {
                Logger.LogWarning("Host | {clientId} | {currentMethod} | {responseId} | Failed to remove response.",
                    clientId,
                    GetCurrentMethod(),
                    id);
            }
            else
            {
                Logger.Log(GetLogLevel(), "Host | {clientId} | {currentMethod} | {responseId} | Removed response.",
                    clientId, GetCurrentMethod(),
                    id);
            }
        }
    }

    /// <summary>
    /// Treats the text after the last "_" as a Unix time in seconds and reports expiry once that
    /// moment is past. A secret with no "_" or with an unparsable tail returns validate, which
    /// defaults to true. Example: "abc_0" gives the Unix epoch, so it is expired; "abc" gives true
    /// under the default.
    /// </summary>
    public static bool ClientSecretExpired(string clientSecret, bool validate = true)
    {
        try
        {
            string[] sp = clientSecret.Split('_');

            if (sp.Length < 2)
                return validate;
            var ts = DateTimeOffset.FromUnixTimeSeconds(Convert.ToInt64(sp[sp.Length - 1]));
            return DateTimeOffset.Now > ts;
        }
        catch (Exception e)
        {
            Logger.LogTrace(e, "Problem parsing single use client secret.");
        }

        return validate;
    }

    public HubCertificate GetClientCert(string location)
    {
        Logger.LogDebug("Host | {currentMethod} | {clientLocation} | Retrieving certs from cache.", GetCurrentMethod(), location);
        return Certs.GetClientCert(location);
    }

    public Task<HubCertificate> GetClientCertAsync(string location)
    {
        Logger.LogDebug("Host | {currentMethod} | {clientLocation} | Retrieving certs from cache.", GetCurrentMethod(), location);
        return Certs.GetClientCertAsync(location);
    }

    /// <summary>
    /// Rejects an empty location or "*". Removes the client's setup entry and stored certificate;
    /// with immediate set it also cancels the client found at that location or alias, whose loops
    /// then end. Without immediate the live connection is left running.
    /// </summary>
    public async Task RevokeCertificateAsync(string location, bool immediate)
    {
        Logger.LogDebug("Host | {currentMethod} | {clientLocation} | Revoking client certificate.", GetCurrentMethod(), location);

        if (location.IsNullOrEmpty() || location == "*")
        {
            Logger.LogError("Host | {currentMethod} | {clientLocation} | Invalid location.", GetCurrentMethod(), location);
            return;
        }

        if (!Settings.Clients.Remove(location))
        {
            Logger.LogWarning("Host | {currentMethod} | {clientLocation} | Setup for client not found.", GetCurrentMethod(), location);
        }

        Logger.LogDebug("Host | {currentMethod} | {clientLocation} | Removing client cert from cache.", GetCurrentMethod(), location);
        await Certs.RemoveClientCertAsync(location).ConfigureAwait(false);

        if (immediate)
        {
            if (!ClientLocationMap.TryGetValue(location, out ClientRecord client))
            {
                Logger.LogWarning("Host | {currentMethod} | {clientLocation} | Location entry for client not found.", GetCurrentMethod(), location);
                return;
            }

            Logger.LogDebug("Host | {currentMethod} | {clientLocation} | Stopping client.", GetCurrentMethod(), location);
            client.Cancellation.Cancel();
        }
    }

    /// <summary>
    /// Checks a connect against a client setup entry. NotAuthenticated when the request has no
    /// secret, the setup has neither secret, the stored secret is empty or the token is cancelled;
    /// AccessDenied when the stored secret has expired or does not match. On a match the stored
    /// secret is cleared so it works once, NewClientSecret is taken from the request and the entry
    /// is written back under the request location, giving AuthenticatedClient.
    /// </summary>
    public AuthenticationStatus HandleClientSecret(string connectionId, IpcProtocol protocol, ConnectRequest connectRequest,
        ClientSecurity clientSecurity, CancellationToken cancellation)
    {
        if (connectRequest == null ||
            clientSecurity == null ||
            connectRequest.ClientSecret.IsNullOrEmpty() ||
            clientSecurity.ClientSecret.IsNullOrEmpty() && clientSecurity.NewClientSecret.IsNullOrEmpty())
        {
            return AuthenticationStatus.NotAuthenticated;
        }

        // Expiry is checked before the comparison, so even a correct secret is refused once its
        // time has passed.
        if (!clientSecurity.ClientSecret.IsNullOrEmpty() && ClientSecretExpired(clientSecurity.ClientSecret))
        {
            Logger.LogWarning(
                "Host | {pipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | One time token expired or setup not valid",
                connectionId, protocol, connectRequest.Location, GetCurrentMethod());
            return AuthenticationStatus.AccessDenied;
        }

        var rv = AuthenticationStatus.NotAuthenticated;
        if (!cancellation.IsCancellationRequested && !clientSecurity.ClientSecret.IsNullOrEmpty())
        {
            if (!connectRequest.ClientSecret.IsNullOrEmpty() &&
                connectRequest.ClientSecret.Equals(clientSecurity.ClientSecret))
            {
                rv = AuthenticationStatus.AuthenticatedClient;
                clientSecurity.ClientSecret = string.Empty;
                clientSecurity.NewClientSecret = connectRequest.NewClientSecret;
                Settings.Clients[connectRequest.Location] = clientSecurity;
            }
            else
            {
                rv = AuthenticationStatus.AccessDenied;
            }
        }

        return rv;
    }

    /// <summary>
    /// Handles each requested subscription separately, reporting a status for each and counting
    /// failures. Cache commands cannot be subscribed to; names starting "$trace" are forced to
    /// require an admin handler, and such subscriptions first wait for the admin challenge to
    /// finish. A request with exactly one subscription, or a cache event, is registered at once
    /// under the lock; otherwise the subscription is queued for HandleSubscriptions and reported
    /// subscribed as soon as queuing succeeds. Example: three queued subscriptions give three
    /// Subscribed statuses and FailureCount 0 even if one is refused later.
    /// </summary>
    public async Task<SubscribeRespsonse> Subscribe(string clientId, SubscribeRequest request)
    {
        if (!Started || Cancellation.IsCancellationRequested) throw new Exception("Host shutting down");

        var result = new SubscribeRespsonse();
        if (!Clients.TryGetValue(clientId, out var client))
            throw new Exception(GetCurrentMethod() + " | Client not found: " + clientId);

        Logger.Log(GetLogLevel(), "Host | {clientId} | {clientLocation} | Subscribe", client.Id,
            client.Location);

        foreach (var subscription in request.Subscriptions)
        {
            SubscriptionStatus status = new()
            {
                Id = !subscription.Id.IsNullOrEmpty() ? subscription.Id : ObjectId.GenerateNewId().ToString()
            };
            try
            {
                if (subscription.IsCacheMessage())
                {
                    throw new Exception("Not able to subscribe to this type of message");
                }

                if (subscription.Name.StartsWith("$trace"))
                {
                    subscription.RequiresAdminHandler = true;
                }

                if (subscription.RequiresAdminHandler)
                {
                    // Unset IsAdmin means the challenge is still running; waiting keeps an admin
                    // client from being refused too early.
                    if (!client.IsAdmin.HasValue)
                    {
                        await WaitForInitialized(client, subscription).ConfigureAwait(false);
                    }
                }

                if (subscription.RequiresAdminHandler && (!client.IsAdmin.HasValue || !client.IsAdmin.Value))
                {
                    throw new Exception("Not Authorized");
                }

                if (subscription.IsCacheEvent() || request.Subscriptions.Count == 1)
                {
                    // For a new record this can wait until ConnectAsync releases the lock the
                    // record was created holding.
                    await client.RegistrationsSync.WaitAsync(client.Cancellation.Token).ConfigureAwait(false);
                    try
                    {
                        status = _Subscribe(client, subscription);
                    }
                    finally
                    {
                        client.RegistrationsSync.Release();
                    }
                }
                else
                {
                    Logger.Log(GetLogLevel(),
                        "Host | {clientId} | {clientLocation} | {currentMethod} | Queuing | {subscriptionName} | {subscriptionNotify} | {subscriptionId}",
                        clientId, client.Location, GetCurrentMethod(), subscription.Name, subscription.Notify,
                        subscription.Id);

                    if (client.SubscriptionBuffer.Post(subscription))
                    {
                        status.Subscribed = true;
                    }
                    else
                    {
                        Logger.LogDebug(
                            "Host | {clientId} | {clientLocation} | {currentMethod} | Failed to queue subscription. | {subscriptionName} | {subscriptionNotify} | {subscriptionId}",
                            clientId, client.Location, GetCurrentMethod(), subscription.Name, subscription.Notify,
                            subscription.Id);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning(e, "Host | {clientId} | {clientLocation} | {currentMethod} | {subscriptionId} | {subscriptionNotify}", clientId,
                    client.Location,
                    GetCurrentMethod(), subscription.Id, subscription.Notify);

                status.ErrorMessage = e.Message;
            }

            // _Subscribe returns null on failure; such an entry counts as a failure and is left
            // out of the list.
            if (status?.Subscribed != true)
            {
                result.FailureCount++;
            }

            if (status != null) result.Subscriptions.Add(status);
        }

        return result;
    }

    /// <summary>
    /// Adds or updates one registration; the caller must hold the client's RegistrationsSync. A
    /// subscription with a known Id is merged into the existing registration. A Location other than
    /// the client's own adds an alias in ClientLocationMap, unless that location has a client setup
    /// entry, which is refused. Data conditions are stored as hashes. Returns null when refused or
    /// on error.
    /// </summary>
    private SubscriptionStatus _Subscribe(ClientRecord client, Subscription subscription)
    {
        Logger.Log(GetLogLevel(), "Host | {clientId} | {clientLocation} | {currentMethod} | Subscribing to | {subscriptionName} | {subscriptionNotify} | {subscriptionId}",
            client.Id, client.Location, GetCurrentMethod(), subscription.Name, subscription.Notify,
            subscription.Id);

        var status = new SubscriptionStatus();

        RegistrationItem originalRegistration = null;
        if (!subscription.Id.IsNullOrEmpty())
        {
            originalRegistration = client.Registrations.Find(x => x.Id == subscription.Id);
            status.Id = subscription.Id;
        }
        else
        {
            status.Id = ObjectId.GenerateNewId().ToString();
        }

        try
        {
            if (subscription.RequiresAdminHandler && !(client.IsAdmin ?? false))
            {
                throw new Exception("Not Authorized");
            }

            if (subscription.Location != client.Location && !subscription.Location.IsNullOrEmpty())
            {
                if (Settings.Clients.ContainsKey(subscription.Location))
                {
                    throw new Exception("Not Authorized");
                }

                Logger.LogDebug(
                    "Host | {clientId} | {clientLocation} | {currentMethod} | {subscriptionName} | {subscriptionNotify} | Adding alias | {subscriptionLocation}",
                    client.Id,
                    client.Location, GetCurrentMethod(), subscription.Name, subscription.Notify,
                    subscription.Location);
                // TryAdd leaves an alias already held by another client unchanged, without error.
                ClientLocationMap.TryAdd(subscription.Location, client);
            }

            var registration = originalRegistration ?? new RegistrationItem(subscription);
            if (originalRegistration != null) registration.MergeFrom(subscription);

            if (subscription.Condition != null)
            {
                // Only DataMatch and DataNotMatch are stored; any other case leaves the
                // registration's Condition as it was.
                switch (subscription.Condition.ValueCase)
                {
                    case DataCondition.ValueOneofCase.DataMatch:
                        registration.Condition =
                            new DataConditionRecord
                                { DataMatchHash = Api.Helpers.CreateHash(subscription.Condition.DataMatch) };
                        break;
                    case DataCondition.ValueOneofCase.DataNotMatch:
                        registration.Condition =
                            new DataConditionRecord
                                { DataNotMatchHash = Api.Helpers.CreateHash(subscription.Condition.DataNotMatch) };
                        break;
                }

                status.ConditionRecord = registration.Condition;
            }

            if (originalRegistration == null)
            {
                switch (subscription.Notify)
                {
                    case NotifyType.Admin:
                    case NotifyType.AdminEvents:
                        // Admin and AdminEvents registrations go first, so the first-match lookup
                        // in _FindMessageRegistration prefers them over ordinary ones.
                        client.Registrations.Insert(0, registration);
                        break;
                    default:
                        client.Registrations.Add(registration);
                        break;
                }
            }

            status.Subscribed = true;
            Logger.LogDebug("Host | {clientId} | {clientLocation} | {currentMethod} | Subscribed | {subscriptionName} | {subscriptionNotify} | {subscriptionId}",
                client.Id, client.Location, GetCurrentMethod(), subscription.Name, subscription.Notify,
                subscription.Id);

            SendTraceMessage(client, subscription);

            return status;
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {clientId} | {clientLocation} | {currentMethod}", client.Id,
                client.Location, GetCurrentMethod());
        }

        return null;
    }

    private void SendTraceMessage(ClientRecord client, Subscription subscription)
    {
        if (!client.Location.StartsWith("$trace") &&
            !subscription.Name.StartsWith("$trace") && Settings.MessageTracing)
        {
            TraceEventWrapper traceEvent = new()
            {
                Client = client,
                Name = "$trace.Subscribe",
                Location = client.Location,
                Content = new SubscribeTraceEvent
                    {
                        ClientId = client.Id,
                        Id = subscription.Id,
                        MsgType = subscription.MsgType,
                        Name = subscription.Name,
                        Notify = subscription.Notify
                    }
                    .ToHubData()
            };

            _traceEventBuffer.Post(traceEvent);
        }
    }

    /// <summary>
    /// Waits in 1-second slices for IsAdminBusyEvent, logging each miss, and returns early if the
    /// host is cancelled; a cancelled client ends the wait through the exception. No result is
    /// returned, so the caller checks IsAdmin afterwards.
    /// </summary>
    private async Task WaitForInitialized(ClientRecord client, Subscription subscription)
    {
        try
        {
            while (!await client.IsAdminBusyEvent.WaitOneAsync(1000, client.Cancellation.Token).ConfigureAwait(false))
            {
                if (Cancellation.IsCancellationRequested)
                {
                    Logger.LogWarning("Host | {clientId} | {clientLocation} | {currentMethod} | Host Canceled.",
                        client.Id, client.Location, GetCurrentMethod());
                    return;
                }

                Logger.LogWarning(
                    "Host | {clientId} | {clientLocation} | Subscribe | Waiting for client be initialized | {subscriptionName} | {subscriptionNotify} | {subscriptionId} ",
                    client.Id,
                    client.Location, subscription.Name, subscription.Notify, subscription.Id);
            }
        }
        catch (Exception e)
        {
            if (client.Cancellation.IsCancellationRequested)
            {
                Logger.LogWarning("Host | {clientId} | {clientLocation} | {currentMethod} | Client Canceled.",
                    client.Id, client.Location, GetCurrentMethod());
            }
            else
            {
                Logger.LogError(e, "Host | {clientId} | {clientLocation} | {currentMethod}", client.Id,
                    client.Location, GetCurrentMethod());
            }
        }

        Logger.LogWarning(
            "Host | {clientId} | {clientLocation} | Subscribe | Initialized | {subscriptionName} | {subscriptionNotify} | {subscriptionId}",
            client.Id,
            client.Location, subscription.Name, subscription.Notify, subscription.Id);
    }

    /// <summary>
    /// Applies queued subscriptions one lock hold at a time. Failures from _Subscribe are only
    /// logged there. On exit it cancels the client.
    /// </summary>
    private async Task HandleSubscriptions(ClientRecord client)
    {
        try
        {
            while (!client.Cancellation.IsCancellationRequested)
            {
                Subscription subscription = await client.SubscriptionBuffer.ReceiveAsync(client.Cancellation.Token)
                    .ConfigureAwait(false);
                Logger.LogDebug(
                    "Host | {clientId} | {clientLocation} | {currentMethod} | {subscriptionId} | {subscriptionName} | {subscriptionNotify} | Received",
                    client.Id, client.Location, GetCurrentMethod(), subscription.Id, subscription.Name,
                    subscription.Notify);

                await client.RegistrationsSync.WaitAsync(client.Cancellation.Token).ConfigureAwait(false);
                try
                {
                    _Subscribe(client, subscription);

                    // Drains everything already queued in one call and applies it within the same
                    // lock hold, so a burst costs one lock cycle.
                    if (client.SubscriptionBuffer.Count > 0 &&
                        client.SubscriptionBuffer.TryReceiveAll(out var subscriptions))
                    {
                        Logger.LogDebug(
                            "Host | {clientId} | {clientLocation} | {currentMethod} | {subscriptionId} | {subscriptionName} | {subscriptionNotify} | Received multiple ({subscriptionsCount})",
                            client.Id, client.Location, GetCurrentMethod(), subscription.Id, subscription.Name,
                            subscription.Notify, subscriptions.Count);

                        foreach (var subscriptionTmp in subscriptions)
                        {
                            _Subscribe(client, subscriptionTmp);
                        }
                    }
                }
                finally
                {
                    client.RegistrationsSync.Release();
                }
            }
        }
        catch (Exception e)
        {
            if (client.Cancellation.IsCancellationRequested)
            {
                Logger.LogWarning("Host | {clientId} | {clientLocation} | {currentMethod} | Client Canceled.",
                    client.Id, client.Location, GetCurrentMethod());
            }
            else
            {
                Logger.LogError(e, "Host | {clientId} | {clientLocation} | {currentMethod}", client.Id,
                    client.Location, GetCurrentMethod());
            }
        }

        client.Cancellation.Cancel();
    }

    /// <summary>
    /// Returns the first registration in list order that matches the message, read under the
    /// destination's lock; null for no match, a cancelled destination or an error.
    /// </summary>
    private async Task<RegistrationItem> _FindMessageRegistration(ClientRecord sourceClient,
        ClientRecord destinationClient, HubMessage message)
    {
        try
        {
            await destinationClient.RegistrationsSync.WaitAsync(destinationClient.Cancellation.Token).ConfigureAwait(false);
            try
            {
                return destinationClient.Registrations.FirstOrDefault(x => x.Matches(message, true, true));
            }
            catch (Exception e)
            {
                if (destinationClient.Registrations.Any(x => x == null))
                {
                    Logger.LogError("{sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | a registration is null",
                        sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id,
                        message.Name);
                }
                else
                {
                    Logger.LogWarning(e, "{sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName}",
                        sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id,
                        message.Name);
                }
            }
            finally
            {
                destinationClient.RegistrationsSync.Release();
            }
        }
        catch (OperationCanceledException e)
        {
            Logger.LogWarning("Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName} | Exception: {exception}",
                sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name,
                e.Message);
        }
        catch (Exception e)
        {
            Logger.LogWarning(e,
                "Host | {sourceClientId} | {sourceClientLocation} | {currentMethod} | {messageId} | {messageName}",
                sourceClient.Id, sourceClient.Location, GetCurrentMethod(), message.Id, message.Name);
        }

        return null;
    }

    /// <summary>
    /// Removes and returns the registration with the given Id under the client's lock, or null when
    /// absent, cancelled or failing.
    /// </summary>
    private async Task<RegistrationItem> _RemoveMessageRegistration(ClientRecord client, string subscriptionId)
    {
        try
        {
            await client.RegistrationsSync.WaitAsync(client.Cancellation.Token).ConfigureAwait(false);
            try
            {
                RegistrationItem registration = client.Registrations.FirstOrDefault(x => x.Id == subscriptionId);
                if (registration != null) client.Registrations.Remove(registration);
                return registration;
            }
            catch (Exception e)
            {
                Logger.LogWarning(e, "{clientId} | {clientLocation} | {currentMethod} | {subscriptionId}",
                    client.Id, client.Location, GetCurrentMethod(), subscriptionId);
            }
            finally
            {
                client.RegistrationsSync.Release();
            }
        }
        catch (OperationCanceledException)
        {
            Logger.LogWarning("Host | {clientId} | {clientLocation} | {currentMethod} | {subscriptionId} | Wait canceled.",
                client.Id,
                client.Location, GetCurrentMethod(), subscriptionId);
        }
        catch (Exception e)
        {
            Logger.LogWarning(e,
                "Host | {clientId} | {clientLocation} | {currentMethod} | {subscriptionId}",
                client.Id, client.Location, GetCurrentMethod(), subscriptionId);
        }

        return null;
    }

    /// <summary>
    /// Answers whether some other live client would accept the message: the named destination when
    /// there is one, otherwise any client, checked in turn until the first match.
    /// </summary>
    public async Task<bool> IsMessageRegistered(string clientId, HubMessage message)
    {
        if (!Started || Cancellation.IsCancellationRequested) throw new Exception("Host shutting down");

        try
        {
            if (Clients == null) throw new Exception("IsMessageRegistered clients is null");

            if (!string.IsNullOrEmpty(message.Destination))
            {
                if (ClientLocationMap.TryGetValue(message.Destination, out ClientRecord destinationClient))
                {
                    return await _IsMessageRegistered(clientId, destinationClient, message).ConfigureAwait(false);
                }

                Logger.LogWarning(
                    "Host | {clientId} | {currentMethod} | {messageId} | {messageName} | Failed to find destination: {messageDestination} | Source: {messageSource}",
                    clientId, GetCurrentMethod(), message.Id, message.Name, message.Destination, message.Source);
                return false;
            }

            foreach ((string _, ClientRecord client) in Clients)
            {
                bool foundIt = await _IsMessageRegistered(clientId, client, message).ConfigureAwait(false);
                if (foundIt) return true;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {clientId} | {currentMethod}", clientId, GetCurrentMethod());
            if (ThrowExceptions) throw;
        }

        return false;
    }

    /// <summary>
    /// The sender never counts as a receiver of its own message, and cancelled clients are skipped.
    /// </summary>
    private async Task<bool> _IsMessageRegistered(string sourceClientId, ClientRecord destinationClient,
        HubMessage message)
    {
        if (destinationClient.Cancellation.IsCancellationRequested || destinationClient.Registrations == null ||
            destinationClient.Id == sourceClientId)
        {
            return false;
        }

        await destinationClient.RegistrationsSync.WaitAsync(destinationClient.Cancellation.Token).ConfigureAwait(false);
        try
        {
            if (destinationClient.Registrations.Any(x => x == null))
            {
                Logger.LogError(
                    "Host | {destinationClientId} | {messageId} | {currentMethod} | {messageName} | a registration is null",
                    destinationClient.Id, message.Id, GetCurrentMethod(), message.Name);
            }

            var retVal = destinationClient.Id != sourceClientId && destinationClient.Registrations != null &&
                         destinationClient.Registrations.Exists(x => x.Matches(message, true, true));

            Logger.LogDebug(
                "Host | {sourceClientId} | {currentMethod} | {messageId} | {messageName} | Destination: {destinationClientId} | {destinationClientLocation} | from: {messageSource} | Registered: {retVal}",
                sourceClientId, GetCurrentMethod(), message.Id, message.Name, destinationClient.Id,
                destinationClient.Location, message.Source, retVal);

            return retVal;
        }
        finally
        {
            destinationClient.RegistrationsSync.Release();
        }
    }

    /// <summary>
    /// ORs the notify kinds of all matching registrations across clients into a bit mask. Only
    /// Started is checked, so it still answers while a stop is under way. Returns 0 when stopped,
    /// for an unknown destination or no match.
    /// </summary>
    public async Task<uint> GetMessageRegistrationMask(string clientId, HubMessage message)
    {
        if (!Started)
        {
            Logger.LogWarning("Host | {clientId} | {currentMethod} | {messageId} | {messageName} | Host not started or shutting down.",
                clientId, GetCurrentMethod(), message.Id, message.Name);
            return 0;
        }

        uint regMask = 0;

        try
        {
            if (Clients == null)
            {
                Logger.LogError("Host | {clientId} | {currentMethod} | {messageId} | {messageName} | Clients is null",
                    clientId, GetCurrentMethod(), message.Id, message.Name);
                return 0;
            }

            if (!string.IsNullOrEmpty(message.Destination))
            {
                if (ClientLocationMap.TryGetValue(message.Destination, out ClientRecord destinationClient))
                {
                    var mask = await _GetMessageRegistrationMask(clientId, destinationClient, message)
                        .ConfigureAwait(false);
                    return mask;
                }

                Logger.LogWarning(
                    "Host | {clientId} | {currentMethod} | {messageId} | {messageName} | Failed to find destination: {messageDestination} | Source: {messageSource}",
                    clientId, GetCurrentMethod(), message.Id, message.Name, message.Destination, message.Source);
                return 0;
            }

            foreach ((string _, ClientRecord client) in Clients)
            {
                regMask |= await _GetMessageRegistrationMask(clientId, client, message).ConfigureAwait(false);
                // The scan stops once bits 0, 1 and 2 are all set, returning the mask so far.
                if ((regMask & 7) == 7) return regMask;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {clientId} | {currentMethod} | {messageId} | {messageName}",
                clientId, GetCurrentMethod(), message.Id, message.Name);
            if (ThrowExceptions) throw;
        }

        return regMask;
    }

    private async Task<uint> _GetMessageRegistrationMask(string sourceClientId, ClientRecord destinationClient, HubMessage message)
    {
        if (destinationClient.Cancellation.IsCancellationRequested || destinationClient.Registrations == null ||
            destinationClient.Id == sourceClientId)
        {
            return 0;
        }

        await destinationClient.RegistrationsSync.WaitAsync(destinationClient.Cancellation.Token).ConfigureAwait(false);
        try
        {
            if (destinationClient.Id == sourceClientId || destinationClient.Registrations == null)
            {
                return 0;
            }

            var retVal = 0;
            foreach (RegistrationItem registration in destinationClient.Registrations.Where(x =>
                         x.Matches(message, false, true)))
            {
                // Each match sets bit Notify+1: a registration whose Notify value is 0 sets 2,
                // value 1 sets 4, and both together give 6.
                retVal |= (1 << ((int)registration.Notify + 1));
            }

            return (uint)retVal;
        }
        finally
        {
            destinationClient.RegistrationsSync.Release();
        }
    }

    /// <summary>
    /// Runs for "$trace." clients. Polls every 500 ms until the client has more than the one
    /// pre-seeded AdminChallenge registration, then queues a Connect trace event for each non-trace
    /// client already present, so a newly attached trace client receives the connections made
    /// before it.
    /// </summary>
    private async Task SyncTrace(ClientRecord client)
    {
        Logger.LogDebug("Host | {clientId} | {currentMethod}", client.Id, GetCurrentMethod());

        // Wait for registrations
        do
        {
            Logger.LogDebug("Host | {clientId} | {currentMethod} | Waiting for registrations", client.Id,
                GetCurrentMethod());
            await Task.Delay(500).ConfigureAwait(false);
        } while (client.Registrations.Count <= 1 && !client.Cancellation.IsCancellationRequested);

        // Send trace sync for connected clients
        try
        {
            foreach ((string _, ClientRecord connectedClient) in Clients)
            {
                if (!connectedClient.Location.StartsWith("$trace"))
                {
                    TraceEventWrapper traceEvent = new()
                    {
                        Client = connectedClient,
                        Name = "$trace.Connect",
                        Location = connectedClient.Location,
                        Content = new ConnectTraceEvent { ClientId = connectedClient.Id }.ToHubData()
                    };
                    _traceEventBuffer.Post(traceEvent);
                }
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {clientId} | {currentMethod}", client.Id, GetCurrentMethod());
        }
    }

    /// <summary>
    /// Consumer of the trace buffer: republishes each queued event as a broadcast from the client
    /// it describes, with a new Id. Runs until the host token is cancelled, which ends the pending
    /// receive with an exception.
    /// </summary>
    private async Task HandleTraceEvents()
    {
        while (!Cancellation.IsCancellationRequested)
        {
            TraceEventWrapper traceWrapper =
                await _traceEventBuffer.ReceiveAsync(Cancellation.Token).ConfigureAwait(false);
            try
            {
                Logger.LogDebug(
                    "Host | {traceWrapperClientId} | {traceWrapperClientLocation} | {currentMethod} | {traceWrapperName} | {traceWrapperLocation}",
                    traceWrapper.Client.Id, traceWrapper.Client.Location, GetCurrentMethod(), traceWrapper.Name,
                    traceWrapper.Location);
                await _PublishEvent(traceWrapper.Client, new HubMessage
                {
                    Id = ObjectId.GenerateNewId().ToString(),
                    Name = traceWrapper.Name,
                    Source = traceWrapper.Location,
                    Status = MessageStatus.Streaming,
                    Content = traceWrapper.Content
                }).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Host | {traceWrapperClient} | {currentMethod}",
                    traceWrapper.Client, GetCurrentMethod());
                if (ThrowExceptions) throw;
            }
        }
    }

    /// <summary>
    /// Removes each listed subscription Id under the client's lock and reports every Id with
    /// Subscribed false, whether or not it existed; only removed ones are traced.
    /// </summary>
    public async Task<SubscribeRespsonse> Unsubscribe(string clientId, UnsubscribeRequest request)
    {
        if (!Started || Cancellation.IsCancellationRequested) throw new Exception("Host shutting down");

        var result = new SubscribeRespsonse();
        if (!Clients.TryGetValue(clientId, out var client)) throw new Exception(GetCurrentMethod() + " | Client not found: " + clientId);

        Logger.LogDebug("Host | {clientId} | {clientLocation} | Subscribe", client.Id,
            client.Location);
        try
        {
            foreach (var subscriptionId in request.Ids)
            {
                SubscriptionStatus status = new()
                {
                    Id = subscriptionId
                };

                RegistrationItem registration = await _RemoveMessageRegistration(client, subscriptionId)
                    .ConfigureAwait(false);
                if (registration != null)
                {
                    Logger.LogDebug(
                        "Host | {clientId} | {clientLocation} | {currentMethod} | Removed | {removedRegistrationName} |{removedRegistrationNotify} | {removedRegistrationId} ",
                        client.Id, client.Location, GetCurrentMethod(),
                        registration.Name,
                        registration.Notify, registration.Id);

                    SendUnSubscribeTraceMessage(client, registration);
                }
                else
                {
                    Logger.LogWarning(
                        "Host | {clientId} | {clientLocation} | {currentMethod} | Subscription Not Found | {subscriptionId} ",
                        client.Id, client.Location, GetCurrentMethod(), subscriptionId);
                }

                status.Subscribed = false;
                result.Subscriptions.Add(status);
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Host | {clientId} | {clientLocation} | {currentMethod}", clientId,
                client.Location, GetCurrentMethod());
        }

        return result;
    }

    private void SendUnSubscribeTraceMessage(ClientRecord client, RegistrationItem registration)
    {
        if (!client.Location.StartsWith("$trace") &&
            !registration.Name.StartsWith("$trace") && Settings.MessageTracing)
        {
            TraceEventWrapper traceEvent = new()
            {
                Client = client,
                Name = "$trace.Unsubscribe",
                Location = client.Location,
                Content = new SubscribeTraceEvent
                    {
                        ClientId = client.Id,
                        Id = registration.Id,
                        MsgType = registration.MsgType,
                        Name = registration.Name,
                        Notify = registration.Notify
                    }
                    .ToHubData()
            };

            _traceEventBuffer.Post(traceEvent);
        }
    }
}
