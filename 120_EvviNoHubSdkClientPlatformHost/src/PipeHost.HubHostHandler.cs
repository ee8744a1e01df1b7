/*
 * Accepts named-pipe client connections for the hub host, keeping up to five listening server
 * pipes open at a time and routing each received protobuf message to the matching host operation.
 * Start reads the named-pipe settings, prepares certificates and launches a background loop. Gated
 * by a semaphore, that loop keeps the pendingConnections slots filled with listening pipes. Each
 * pipe's Connected, DataReceived and PipeClosed events come back into this class. A connect starts
 * a one-second polling timer that closes pipes which never send a connect message. Data is parsed
 * into a HubMessageWrapper and dispatched by its message case, and a close stops the client's
 * message streams. A permit is returned when a slot is freed by a connect request, a settings
 * request not answered Authenticated, or the timeout; host cancellation closes all pending pipes
 * and refills the semaphore.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.NamedPipes;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security;
using EvviNo.Hub.Sdk.ClientPlatform.Host.Protocols.NamedPipes;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host;

/// <summary>
///     Host protocol handler for named pipes.
/// </summary>
public class PipeHost : IHostProtocolHandler, IDisposable
{
    /// <summary>
    /// Upper bound on pipes holding a listener slot. It sizes both the semaphore and the
    /// pendingConnections array, and the two must stay equal so each acquired permit can find an
    /// empty slot; AddServerPipe throws, and returns null through its catch, when none is free.
    /// </summary>
    private const int MaxAvailableConnections = 5;
    /// <summary>
    /// Seconds a connected pipe may go without sending a connect message. With the one-second
    /// polling in OnWaitForConnectTimer, the pipe is closed on the first check that finds more than
    /// this many seconds since ConnectedTimestamp.
    /// </summary>
    private const int ConnectionTimeoutSeconds = 5;

    /// <summary>
    /// Counts free listener slots. It starts at 5 with a maximum of 5. AvailableConnectionHandler
    /// takes one permit per new pipe, and RemovePendingConnection or that loop's finally block
    /// gives it back. Releasing past the maximum makes SemaphoreSlim.Release throw
    /// SemaphoreFullException, so each permit must be returned exactly once.
    /// </summary>
    private readonly SemaphoreSlim availableConnectionsSync = new(PipeHost.MaxAvailableConnections, PipeHost.MaxAvailableConnections);
    /// <summary>
    /// Pipes that are listening, or connected but not yet claimed by a connect or settings request;
    /// a null entry is a free slot. Removal matches entries by ConnectionId, not by reference.
    /// </summary>
    private readonly ServerPipe[] pendingConnections = new ServerPipe[PipeHost.MaxAvailableConnections];
    /// <summary>
    /// Task running AvailableConnectionHandler. Stop awaits it, and it finishes only once the
    /// host's cancellation token has ended the loop and the shutdown cleanup has run.
    /// </summary>
    private Task availableConnectionsTask;

    /// <summary>
    /// Named-pipe settings found during Start. It stays null when none are configured, and then no
    /// listener loop is started. AddServerPipe and settings replies read the pipe name from here.
    /// </summary>
    private NamedPipesHostProtocolSettings _protocolSettings;

    /// <summary>
    /// Most recent pipe created by the listener loop, reset to null at the top of each iteration.
    /// The loop's finally block uses it to decide whether the permit must be returned, and Dispose
    /// disposes whatever it holds last.
    /// </summary>
    private ServerPipe serverPipeInstance;

    /// <summary>
    /// Host given to Start; it supplies settings, certificates, the client table, cancellation and
    /// every message operation this class forwards to.
    /// </summary>
    private HubHost host;

    private bool disposedValue;

    /// <summary>
    /// Set after settings and certificates are prepared in Start and just before the listener task
    /// is launched; Stop checks it before unhooking the authentication callback.
    /// </summary>
    public bool Started { get; private set; }

    public IpcProtocol Protocol => IpcProtocol.NamedPipes;

    /// <summary>
    ///     Constructor
    /// </summary>
    public PipeHost()
    {
    }

    /// <summary>
    ///     Start the host protocol handler.
    /// </summary>
    /// <param name="host">Host.</param>
    public void Start(HubHost host)
    {
        // Times Start for the completion log in the finally block, which runs on every path: the
        // early return, success and a rethrown exception.
        var timer = new Stopwatch();
        timer.Start();

        this.host = host;

        // Hooked before the settings lookup, so it is attached even when Start returns early
        // because named pipes are not configured; Stop unhooks it only when Started is true.
        host.OnProtocolAuthenticated += OnProtocolAuthenticated;

        // ReSharper disable once ExceptionNotDocumented
        try
        {
            // Takes the first protocol entry of type NamedPipes. The cast expects that entry to be
            // a NamedPipesHostProtocolSettings; any other type throws InvalidCastException, which
            // the catch below logs and rethrows.
            _protocolSettings = (NamedPipesHostProtocolSettings)host.Settings.Protocols.FirstOrDefault(x => x.ProtocolType == IpcProtocol.NamedPipes);

            if (_protocolSettings == null)
            {
                Utils.Logger.LogDebug("Host | {currentMethod} | {protocol}Host | {currentMethod} | Named Pipes not configured.", Utils.GetCurrentMethod(), Protocol, Utils.GetCurrentMethod());
                // Returning here leaves Started false and launches no listener task, so this
                // handler accepts no connections.
                return;
            }

            Utils.Logger.LogDebug("Host | {protocol}Host | {currentMethod} | Address: {pipeName}", Protocol, Utils.GetCurrentMethod(), _protocolSettings.PipeName);

            // A null or empty pipe name is replaced with a fixed default. The name is written back
            // into the shared settings object, so AddServerPipe and the named-pipe settings reply
            // use the same name.
            if (_protocolSettings.PipeName.IsNullOrEmpty())
                _protocolSettings.PipeName = "EvteToHubHostMessagePipe";

            // A cached CA certificate with its key is loaded into the host's certificate store
            // before the client certificates are initialized on the next step.
            if (host.Settings.CaCertPlusKeyExists)
            {
                Utils.Logger.LogDebug("Host | {protocol}Host | {currentMethod} | Loading CaCert from cache", Protocol, Utils.GetCurrentMethod());
                host.Certs.LoadCaCert(host.Settings.CaCertPlusKey);
            }

            // Prepare our certs for outgoing communication.
            Utils.Logger.LogDebug("Host | {protocol}Host | {currentMethod} | Initializing client certs", Protocol, Utils.GetCurrentMethod());
            // Initializes certificates for all clients in the host settings, using
            // CertUtils.DefaultExpires as the expiry.
            this.host.Certs.InitializeClientCerts(host.Settings.Clients, false, CertUtils.DefaultExpires);

            Started = true;

            // The listener loop runs on the thread pool. The token passed to Task.Run only stops
            // the task from starting if the host is already cancelled; after that the loop itself
            // polls the token.
            availableConnectionsTask = Task.Run(() => AvailableConnectionHandler(), host.Cancellation.Token);
        }
        catch (Exception ex)
        {
            // The exception is logged and rethrown unchanged, so the caller of Start still sees
            // the original failure.
            Utils.Logger.LogWarning(ex, "Host | {protocol}Host | {currentMethod}", Protocol, Utils.GetCurrentMethod());
            throw;
        }
        finally
        {
            Utils.Logger.LogDebug("Host | {protocol}Host | {currentMethod} | Completed in {elapsed}ms.", Protocol, Utils.GetCurrentMethod(), timer.ElapsedMilliseconds);
        }
    }

    /// <summary>
    /// Host callback that records an authentication outcome on the pipe given as context: true
    /// becomes AuthenticatedClient and false becomes AccessDenied. Contexts that are not ServerPipe
    /// instances are ignored. For a pipe whose own token is cancelled, it throws
    /// OperationCanceledException back to whoever raised the event instead of changing the status.
    /// </summary>
    private void OnProtocolAuthenticated(object protocolContext, bool authenticated)
    {
        if (protocolContext is not ServerPipe serverPipe)
            return;

        if (serverPipe.Cancellation.IsCancellationRequested)
            throw new OperationCanceledException("Connection cancelled.");

        if (authenticated)
            serverPipe.Status = AuthenticationStatus.AuthenticatedClient;
        else
            serverPipe.Status = AuthenticationStatus.AccessDenied;
    }

    /// <summary>
    ///     Stop the pipe host.
    /// </summary>
    public async Task Stop()
    {
        var timer = new Stopwatch();
        timer.Start();

        // Unhooks the callback only if Start got as far as setting Started.
        if (Started)
        {
            host.OnProtocolAuthenticated -= OnProtocolAuthenticated;
        }

        Started = false;

        // Stop cancels nothing itself. Awaiting the listener task returns only after the host's
        // cancellation token has ended the loop and its cleanup has closed the pending pipes.
        if (availableConnectionsTask is { IsCompleted: false })
            await availableConnectionsTask.ConfigureAwait(false);
    }

    /// <summary>
    /// Keeps the pendingConnections slots filled. Each iteration waits for a free permit, then
    /// creates and starts one listening pipe, which keeps that permit while it occupies a slot.
    /// Permits come back through RemovePendingConnection or through the finally block below. After
    /// the host token is cancelled, the loop closes every pending pipe and refills the semaphore to
    /// its maximum.
    /// </summary>
    private async Task AvailableConnectionHandler()
    {
        Utils.Logger.Log(GetLogLevel(), "Host | {stringEmpty} | {protocol}Host | {currentMethod} | Entering", string.Empty, Protocol, Utils.GetCurrentMethod());

        while (!host.Cancellation.IsCancellationRequested)
        {
            // Cleared so the finally block can tell whether this iteration produced a pipe.
            serverPipeInstance = default;

            try
            {
                // Waits while all five permits are held. It throws OperationCanceledException when
                // the host token is cancelled, which is caught below, and the while condition then
                // ends the loop.
                await availableConnectionsSync.WaitAsync(host.Cancellation.Token).ConfigureAwait(false);

                // AddServerPipe returns null on failure. The property access on the next line then
                // throws, the general catch logs it, and the finally block returns the permit.
                serverPipeInstance = AddServerPipe();

                // A pipe whose own token is already cancelled is not kept. A pipe built during
                // host shutdown was never put in a slot, and continue still runs the finally
                // block, which releases its permit.
                if (serverPipeInstance.Cancellation.IsCancellationRequested)
                {
                    Utils.Logger.LogWarning("Host | {stringEmpty} | {protocol}Host | {currentMethod} | Not adding canceled pipe.", string.Empty, Protocol, Utils.GetCurrentMethod());
                    continue;
                }
            }
            catch (OperationCanceledException ex)
            {
                Utils.Logger.LogDebug("Host | {stringEmpty} | {protocol}Host | {currentMethod} | Host cancelled. {exception}", string.Empty, Protocol, Utils.GetCurrentMethod(), ex.Message);
            }
            catch (Exception ex)
            {
                Utils.Logger.LogWarning(ex, "Host | {stringEmpty} | {protocol}Host | {currentMethod} | Ignoring ", string.Empty, Protocol, Utils.GetCurrentMethod());
            }
            finally
            {
                // For some reason we screwed up and couldn't release the pipe at the time.
                // The semaphore needs to be released or we lose the connection forever.
                if (serverPipeInstance == default || serverPipeInstance.Cancellation.IsCancellationRequested)
                {
                    Utils.Logger.LogDebug("Host | {stringEmpty} | {protocol}Host | {currentMethod} | Releasing: single cancelled connection.", string.Empty, Protocol, Utils.GetCurrentMethod());

                    availableConnectionsSync.Release();
                }
            }
        }

        Utils.Logger.LogWarning("Host | {stringEmpty} | {protocol}Host | {currentMethod} | Host stopping. Closing pending connections.", string.Empty, Protocol, Utils.GetCurrentMethod());

        // Shutdown pass. Each occupied slot is cleared before its pipe is closed, and closed
        // counts them for the final log.
        var closed = 0;

        for (var i = 0; i < pendingConnections.Length; i++)
        {
            if (pendingConnections[i] == default)
                continue;

            var serverPipe = pendingConnections[i];
            pendingConnections[i] = default;
            closed++;

            Utils.Logger.LogWarning("Host | {pendingConnectionConnectionId} | {protocol}Host | {currentMethod} | Host stopping. Closing.", serverPipe?.ConnectionId, Protocol, Utils.GetCurrentMethod());
            serverPipe?.Close();
        }

        // Releases one permit at a time until the count is back at the maximum, so permits held by
        // the pipes just closed are not lost and any waiter can proceed. Example: with 2 permits
        // free, three releases run and return prior counts 2, 3 and 4.
        while (availableConnectionsSync.CurrentCount < PipeHost.MaxAvailableConnections)
        {
            Utils.Logger.LogDebug("Host | {stringEmpty} | {protocol}Host | {currentMethod} | Releasing next connection. Available count: {availableConnectionsSyncCurrentCount}", string.Empty, Protocol, Utils.GetCurrentMethod(), availableConnectionsSync.CurrentCount);
            var prior = availableConnectionsSync.Release();
            Utils.Logger.LogDebug("Host | {stringEmpty} | {protocol}Host | {currentMethod} | Previous available connections sync count: {previousCount}", string.Empty, Protocol, Utils.GetCurrentMethod(), prior);
        }

        Utils.Logger.LogDebug("Host | {stringEmpty} | {protocol}Host | {currentMethod} | Leaving | Closed count: {closedCount}", string.Empty, Protocol, Utils.GetCurrentMethod(), closed);
    }

    /// <summary>
    /// Creates one listening pipe, wires its events to this class, places it in the first empty
    /// slot and starts it in the background. It returns the pipe, already closed and not slotted
    /// when the host is cancelled, or null when anything throws, including when no slot is free.
    /// </summary>
    private ServerPipe AddServerPipe()
    {
        // The settings may supply their own pipe through CreatePipe; a null result falls back to a
        // ServerPipe on the configured name, which Start has filled in if it was empty.
        var newPipe = _protocolSettings.CreatePipe() ?? new ServerPipe(_protocolSettings.PipeName!);

        Utils.Logger.Log(GetLogLevel(), "Host | {newPipeConnectionId} | {protocol}Host | {currentMethod} | Calling AddServerPipe", newPipe.ConnectionId, Protocol, Utils.GetCurrentMethod());

        // ReSharper disable once ExceptionNotDocumented

        try
        {
            // All three handlers are attached before StartAsync is scheduled below, so events
            // raised once the pipe starts reach this class.
            newPipe.DataReceived += (sender, args) =>
            {
                OnDataReceived(sender, args);
            };

            newPipe.Connected += (sender, args) =>
            {
                OnPipeConnected(sender, args);
            };

            newPipe.PipeClosed += (sender, args) =>
            {
                OnPipeClosed(sender, args);
            };

            // Checked after the handlers are attached but before a slot is taken, so a pipe made
            // during shutdown never occupies pendingConnections. The caller then checks the pipe's
            // cancellation and, if it is set, releases the permit.
            if (host.Cancellation.IsCancellationRequested)
            {
                Utils.Logger.LogDebug("Host | {newPipeConnectionId} | {protocol}Host | {currentMethod} | Creating closed pipe due to host cancellation.", newPipe.ConnectionId, Protocol, Utils.GetCurrentMethod());
                newPipe.Close();
                return newPipe;
            }

            var added = false;

            // First-fit scan for a null slot. The pipe occupies the slot from here until
            // RemovePendingConnection or the shutdown pass clears it.
            for (var i = 0; i < pendingConnections.Length; i++)
            {
                if (pendingConnections[i] != default)
                    continue;

                pendingConnections[i] = newPipe;
                added = true;
                break;
            }

            if (!added)
                throw new Exception("Failed to find slot for new pipe.");

            // StartAsync runs detached, and its task goes to Forget rather than being awaited, so
            // the loop can go straight back to waiting on the semaphore.
            Task.Run(() => newPipe.StartAsync()).Forget();

            Utils.Logger.Log(GetLogLevel(), "Host | {newPipeConnectionId} | {protocol}Host | {currentMethod} | Pipe Created. Starting listener. Active listeners: {pendingConnectionsCount}", newPipe.ConnectionId, Protocol, Utils.GetCurrentMethod(), pendingConnections.Count(x => x != default));

            return newPipe;
        }
        catch (Exception ex)
        {
            // Every exception in this method, including the no-slot case, is logged here and
            // becomes a null return.
            Utils.Logger.LogWarning(ex, "Host | {newPipeConnectionId} | {currentMethod}", newPipe?.ConnectionId, Utils.GetCurrentMethod());
        }

        return default;
    }

    /// <summary>
    /// Frees every slot whose pipe has the same ConnectionId and returns one permit per freed slot;
    /// for a pipe no longer in a slot it changes nothing. messageWrapper is used only for logging
    /// and may be null. It is called for connect requests, for settings requests not answered
    /// Authenticated, and on the connect timeout.
    /// </summary>
    private void RemovePendingConnection(ServerPipe serverPipe, HubMessageWrapper? messageWrapper)
    {
        // Matching uses ConnectionId, which connect handling later replaces with the host's id.
        // OnConnectionRequestMessage therefore calls this method while the pipe still has the id
        // it had when it was slotted.
        var strClientId = serverPipe.ConnectionId;

        // ReSharper disable ExceptionNotDocumented
        try
        {
            Utils.Logger.Log(GetLogLevel(), "Host | {clientId} | {protocol}Host | {location} | {currentMethod} | {requestId}", strClientId, Protocol, messageWrapper?.ConnectRequestMsg.Location, Utils.GetCurrentMethod(), messageWrapper?.Id);

            // prior stays -1 when nothing matched; otherwise it holds the count returned by the
            // last release, for the log.
            var prior = -1;
            var removed = false;

            for (var i = 0; i < pendingConnections.Length; i++)
            {
                if (pendingConnections[i] != default && pendingConnections[i].ConnectionId == serverPipe.ConnectionId)
                {
                    removed = true;
                    pendingConnections[i] = default;
                    prior = availableConnectionsSync.Release();
                }
            }

            Utils.Logger.LogDebug("Host | {clientId} | {protocol}Host | {location} | {currentMethod} | {requestId} | Pending connection found: {pendingConnectionRemoved}, Active listeners: count/sync/syncprev: {pendingConnectionsCount} / {availableConnectionsSyncCurrentCount} / {availableConnectionsSyncPrevCount}", strClientId, Protocol, messageWrapper?.ConnectRequestMsg?.Location, Utils.GetCurrentMethod(), messageWrapper?.Id, removed, pendingConnections.Count(x => x != default), availableConnectionsSync.CurrentCount, prior);
        }
        catch (Exception ex)
        {
            Utils.Logger.LogWarning(ex, "Host | {clientId} | {currentMethod}", strClientId, Utils.GetCurrentMethod());
        }

        // ReSharper restore ExceptionNotDocumented
    }

    /// <summary>
    /// async void event handler for a connected pipe. OnConnected catches its own exceptions, so
    /// failures there do not reach the code that raised the event.
    /// </summary>
    private async void OnPipeConnected(object sender, EventArgs args)
    {
        var serverPipe = (ServerPipe)sender;

        Utils.Logger.LogDebug("Host | {serverPipeConnectionId} | {protocol}Host | {currentMethod} | Active listeners: {pendingConnectionsCount}", serverPipe.ConnectionId, Protocol, Utils.GetCurrentMethod(), pendingConnections.Count(x => x != default));

        await OnConnected(serverPipe).ConfigureAwait(false);
    }

    /// <summary>
    /// Closes pipes that connect while the host is stopping or while their own token is cancelled.
    /// Otherwise it arms a one-shot timer, one second out, that enforces the connect-message
    /// deadline. The timer is stored on the pipe so the callback can re-arm it.
    /// </summary>
    private async Task OnConnected(ServerPipe serverPipe)
    {
        try
        {
            if (host.Cancellation.IsCancellationRequested)
            {
                Utils.Logger.LogWarning("Host | {serverPipeConnectionId} | {protocol}Host | {currentMethod} | Host stopping. Ignoring new connection.", serverPipe.ConnectionId, Protocol, Utils.GetCurrentMethod());
                await serverPipe.CloseAsync(true).ConfigureAwait(false);
                return;
            }

            if (serverPipe.Cancellation.IsCancellationRequested)
            {
                Utils.Logger.LogWarning("Host | {serverPipeConnectionId} | {protocol}Host | {currentMethod} | Client pipe canceling. Ignoring new connection.", serverPipe.ConnectionId, Protocol, Utils.GetCurrentMethod());
                await serverPipe.CloseAsync(true).ConfigureAwait(false);
                return;
            }

            // A due time of 1000 ms with an infinite period fires once; OnWaitForConnectTimer
            // re-arms it with Change for each further check.
            serverPipe.ConnectionTimer = new Timer(OnWaitForConnectTimer, serverPipe, 1000, Timeout.Infinite);
        }
        catch (Exception ex)
        {
            Utils.Logger.LogWarning(ex, "Host | {serverPipeConnectionId} | {protocol}Host | {currentMethod}", serverPipe.ConnectionId, Protocol, Utils.GetCurrentMethod());
        }
    }

    /// <summary>
    /// Runs about once a second after a pipe connects. If the ConnectionId contains an underscore,
    /// it does nothing and does not re-arm. Otherwise it closes the pipe and frees its slot once
    /// more than ConnectionTimeoutSeconds have passed since ConnectedTimestamp or the pipe's token
    /// is cancelled, and re-arms for another second if not. Example: an elapsed 3.2 s re-arms the
    /// timer, and an elapsed 5.1 s closes the pipe and returns its permit.
    /// </summary>
    private void OnWaitForConnectTimer(object state)
    {
        var serverPipe = (ServerPipe)state;
        if (!serverPipe.ConnectionId.Contains('_'))
        {
            var timeDifference = DateTime.UtcNow - serverPipe.ConnectedTimestamp;
            if (timeDifference > TimeSpan.FromSeconds(ConnectionTimeoutSeconds) || serverPipe.Cancellation.IsCancellationRequested)
            {
                Utils.Logger.LogWarning("Host | {serverPipeConnectionId} | {protocol}Host | {currentMethod} | Connect message not received. Closing pipe. | Initial connection: {serverPipeInitialConnectionId} | Cancelling: {cancelling}", serverPipe.ConnectionId, Protocol, Utils.GetCurrentMethod(), serverPipe.InitialConnectionId, serverPipe?.Cancellation.IsCancellationRequested);
                // The slot and permit are freed after the close. If a request already removed this
                // pipe, RemovePendingConnection finds no match and releases nothing.
                serverPipe.Close(true);
                RemovePendingConnection(serverPipe, default);
            }
            else
            {
                Utils.Logger.LogWarning("Host | {serverPipeConnectionId} | {protocol}Host | {currentMethod} | Connect message not received yet. {timeDiffTotalSeconds:0.000#} seconds since started. | Initial connection: {serverPipeInitialConnectionId}", serverPipe.ConnectionId, Protocol, Utils.GetCurrentMethod(), timeDifference.TotalSeconds, serverPipe.InitialConnectionId);
                serverPipe.ConnectionTimer.Change(1000, Timeout.Infinite);
            }
        }
    }

    /// <summary>
    /// Resets the closed pipe to NotAuthenticated. It then asks the host to stop the message
    /// streams for its ConnectionId in a detached task whose errors are only logged. The slot in
    /// pendingConnections is not touched here.
    /// </summary>
    private void OnPipeClosed(object sender, EventArgs args)
    {
        var serverPipe = (ServerPipe)sender;

        Utils.Logger.LogDebug("Host | {serverPipeConnectionId} | {protocol}Host | {currentMethod} | Active listeners: {pendingConnectionsCount}", serverPipe.ConnectionId, Protocol, Utils.GetCurrentMethod(), pendingConnections.Count(x => x != default));

        serverPipe.Status = AuthenticationStatus.NotAuthenticated;

        // Stop all streams related to this connection.
        // We don't care about the task, we just ignore errors.
        Task.Run(async () =>
        {
            try
            {
                await host.StopMessageStream(serverPipe.ConnectionId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Utils.Logger.LogWarning(ex, "Host | {serverPipeConnectionId} | {protocol}Host | {currentMethod}", serverPipe.ConnectionId, Protocol, Utils.GetCurrentMethod());
            }
        }).Forget();
    }

    /// <summary>
    /// async void entry point for every incoming frame. It parses the bytes as a HubMessageWrapper,
    /// drops the message if the host or the pipe is cancelling, and otherwise awaits HandleData.
    /// ParseFrom throws on malformed bytes, and the catch logs that, so parse errors do not leave
    /// the event handler.
    /// </summary>
    private async void OnDataReceived(object sender, PipeEventArgs args)
    {
        var serverPipe = sender as ServerPipe;

        if (serverPipe == default)
        {
            Utils.Logger.LogError("Host | {stringEmpty} | {protocol}Host | {currentMethod} | Server Pipe is null", string.Empty, Protocol, Utils.GetCurrentMethod());
            return;
        }

        HubMessageWrapper? messageWrapper = default;

        try
        {
            // ReSharper disable once ExceptionNotDocumentedOptional
            messageWrapper = HubMessageWrapper.Parser.ParseFrom(args.Data);

            if (messageWrapper == default)
            {
                Utils.Logger.LogError("Host | {serverPipeConnectionId} | {protocol}Host | {currentMethod} | Problem parsing message", serverPipe.ConnectionId, Protocol, Utils.GetCurrentMethod());
                return;
            }

            Utils.Logger.Log(GetLogLevel(), "Host | {serverPipeConnectionId} | {protocol}Host | {currentMethod} | {requestId} | {messageType}", serverPipe.ConnectionId, Protocol, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase);

            // Checked after parsing so the dropped message's Id and case can still be logged.
            if (host.Cancellation.IsCancellationRequested || serverPipe.Cancellation.IsCancellationRequested)
            {
                Utils.Logger.LogWarning("Host | {serverPipeConnectionId} | {protocol}Host | {currentMethod} | {requestId} | {messageType} | Host or pipe stopping. Ignoring.", serverPipe.ConnectionId, Protocol, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase);
                return;
            }

            await HandleData((ServerPipe)sender, messageWrapper).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Utils.Logger.LogWarning(ex, "Host | {serverPipeConnectionId} | {protocol}Host | {currentMethod} | {requestId} | {messageType} | Parse Message ", serverPipe.ConnectionId, Protocol, Utils.GetCurrentMethod(), messageWrapper?.Id, messageWrapper?.ValueCase);
        }
    }

    /// <summary>
    /// Dispatches one message by its oneof case and, for most cases, writes back a reply wrapper
    /// carrying the request's Id on the same pipe. HubResponseMsg and ConnectRequestMsg return
    /// without that shared write: responses are forwarded to the client's handler, and connect
    /// requests write their own replies. An exception inside a case is logged, and the partly
    /// filled reply, possibly holding only the Id, is still sent.
    /// </summary>
    private async Task HandleData(ServerPipe serverPipe, HubMessageWrapper messageWrapper)
    {
        // Task.Yield lets the async void OnDataReceived return to the pipe's event-raising code
        // before any dispatch work is done.
        await Task.Yield();

        string clientId = serverPipe.ConnectionId;

        // Messages are tied to clients by ConnectionId, so a pipe with no id is dropped without
        // any reply.
        if (clientId.IsNullOrEmpty())
        {
            Utils.Logger.LogError("Host | {clientId} | {protocol}Host | {currentMethod} | No client id.", clientId, Protocol, Utils.GetCurrentMethod());
            return;
        }

        var timer = new Stopwatch();
        timer.Start();

        // ReSharper disable once ExceptionNotDocumented
        try
        {
            Utils.Logger.Log(GetLogLevel(), "Host | {clientId} | {protocol}Host | {currentMethod} | {requestId} | {messageType} | Received", clientId, Protocol, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase);

            // Every reply written for this message carries the request's Id.
            HubMessageWrapper responseWrapper = new() { Id = messageWrapper.Id };

            try
            {
                switch (messageWrapper.ValueCase)
                {
                    case HubMessageWrapper.ValueOneofCase.HubMessageMsg:

                        // An unauthenticated publish is answered with a 500 status and an error
                        // text rather than dropped, keeping the original message's Id and Source.
                        if (!serverPipe.IsAuthenticated)
                        {
                            Utils.Logger.LogWarning("Host | {clientId} | {protocol}Host | {currentMethod} | Pipe not verified.", clientId, Protocol, Utils.GetCurrentMethod());
                            responseWrapper.HubResponseMsg = new HubResponse() { Id = messageWrapper.HubMessageMsg.Id, Source = messageWrapper.HubMessageMsg.Source, Status = MessageStatus.A500InternalServerError, ErrorMessage = "Unauthorized Client" };
                        }
                        else
                            responseWrapper.HubResponseMsg = messageWrapper.HubMessageMsg.Wait ? await host.PublishRequest(clientId, messageWrapper.HubMessageMsg).ConfigureAwait(false) : await host.PublishEvent(clientId, messageWrapper.HubMessageMsg).ConfigureAwait(false);

                        break;

                    case HubMessageWrapper.ValueOneofCase.HubResponseMsg:

                        if (!serverPipe.IsAuthenticated)
                        {
                            Utils.Logger.LogWarning("Host | {clientId} | {protocol}Host | {currentMethod} | Pipe not authorized.", clientId, Protocol, Utils.GetCurrentMethod());
                            return;
                        }

                        // Client responses are routed to the host's client record keyed by this
                        // pipe's ConnectionId. After a successful connect, that id is the one the
                        // host assigned; on a write pipe it is the id copied from the read pipe.
                        if (!host.Clients.TryGetValue(clientId, out var connection))
                        {
                            Utils.Logger.LogError("Host | {clientId} | {protocol}Host | {currentMethod} | {requestId} | {messageType} | Failed to find client by id.", clientId, Protocol, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase);
                            return;
                        }

                        var handler = (PipeProtocolHandler)connection.Handler;

                        if (handler == default)
                        {
                            Utils.Logger.LogError("Host | {clientId} | {protocol}Host | {currentMethod} | {requestId} | {messageType} | Handler is null", clientId, Protocol, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase);
                            return;
                        }

                        // Post offers the response to the handler's dataflow buffer without
                        // blocking; a false return means the block declined it and is only logged.
                        if (!handler.ResponseBuffer.Post(messageWrapper.HubResponseMsg))
                            Utils.Logger.LogError("Host | {clientId} | {protocol}Host | {currentMethod} | {requestId} | {messageType} | Failed to post response.", clientId, Protocol, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase);

                        return;

                    case HubMessageWrapper.ValueOneofCase.SettingsRequest:

                        // Fills the settings reply into responseWrapper, which the shared write
                        // after the switch sends.
                        await OnSettingsRequestMessage(serverPipe, messageWrapper, responseWrapper).ConfigureAwait(false);
                        break;

                    case HubMessageWrapper.ValueOneofCase.ConnectRequestMsg:

                        // Connect handling writes its own replies, some of them from background
                        // tasks, so the shared write after the switch is skipped.
                        await OnConnectionRequestMessage(serverPipe, messageWrapper, responseWrapper).ConfigureAwait(false);
                        return;

                    case HubMessageWrapper.ValueOneofCase.SubscribeRequestMsg:

                        if (!serverPipe.IsAuthenticated)
                        {
                            Utils.Logger.LogWarning("Host | {clientId} | {protocol}Host | {currentMethod} | Pipe not authorized.", clientId, Protocol, Utils.GetCurrentMethod());
                            // An unauthenticated subscribe reports every requested item as failed;
                            // for example, three subscriptions give a FailureCount of 3.
                            responseWrapper.SubscribeResponseMsg = new SubscribeRespsonse { FailureCount = messageWrapper.SubscribeRequestMsg.Subscriptions.Count };
                            break;
                        }

                        responseWrapper.SubscribeResponseMsg = await host.Subscribe(clientId, messageWrapper.SubscribeRequestMsg).ConfigureAwait(false);
                        break;

                    case HubMessageWrapper.ValueOneofCase.UnsubscribeRequestMsg:

                        if (!serverPipe.IsAuthenticated)
                        {
                            Utils.Logger.LogWarning("Host | {clientId} | {protocol}Host | {currentMethod} | Pipe not authorized.", clientId, Protocol, Utils.GetCurrentMethod());
                            // Unsubscribe failures are counted from the Ids list and returned in
                            // the same SubscribeResponseMsg field that subscribe uses.
                            responseWrapper.SubscribeResponseMsg = new SubscribeRespsonse { FailureCount = messageWrapper.UnsubscribeRequestMsg.Ids.Count };
                            break;
                        }

                        responseWrapper.SubscribeResponseMsg = await host.Unsubscribe(clientId, messageWrapper.UnsubscribeRequestMsg).ConfigureAwait(false);
                        break;

                    case HubMessageWrapper.ValueOneofCase.IsSubscribedMsg:

                        if (!serverPipe.IsAuthenticated)
                        {
                            Utils.Logger.LogWarning("Host | {clientId} | {protocol}Host | {currentMethod} | Pipe not authorized.", clientId, Protocol, Utils.GetCurrentMethod());
                            // Unauthenticated queries get neutral answers: false for the
                            // subscription check and 0 for the mask below.
                            responseWrapper.HubDataMsg = new HubData { BoolValue = false };
                            break;
                        }

                        responseWrapper.HubDataMsg = (await host.IsMessageRegistered(clientId, messageWrapper.IsSubscribedMsg).ConfigureAwait(false)).ToHubData();
                        break;

                    case HubMessageWrapper.ValueOneofCase.GetSubscriptionMaskMsg:

                        if (!serverPipe.IsAuthenticated)
                        {
                            Utils.Logger.LogWarning("Host | {clientId} | {protocol}Host | {currentMethod} | Pipe not authorized.", clientId, Protocol, Utils.GetCurrentMethod());
                            responseWrapper.HubDataMsg = new HubData { Uint32Value = 0 };
                            break;
                        }

                        responseWrapper.HubDataMsg = (await host.GetMessageRegistrationMask(clientId, messageWrapper.GetSubscriptionMaskMsg).ConfigureAwait(false)).ToHubData();
                        break;

                    default:
                        // Unknown cases are logged and still answered with a wrapper that holds
                        // only the Id.
                        Utils.Logger.LogError("Host | {clientId} | {protocol}Host | {currentMethod} | {requestId} | {messageType} | Unrecognized message | {messageType}", clientId, Protocol, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase, messageWrapper.ValueCase);
                        break;
                }
            }
            catch (Exception ex)
            {
                Utils.Logger.LogError(ex, "Host | {clientId} | {protocol}Host | {currentMethod} | {requestId} | {messageType}", clientId, Protocol, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase);
            }

            // Runs for every case that breaks out of the switch, including after an exception
            // logged inside it.
            await serverPipe.WriteBytesAsync(responseWrapper.ToByteArray()).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Utils.Logger.LogWarning(ex, "Host | {clientId} | {protocol}Host | {currentMethod} | {requestId} | {messageType}", clientId, Protocol, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase);
        }
        finally
        {
            Utils.Logger.Log(GetLogLevel(), "Host | {clientId} | {protocol}Host | {currentMethod} | {requestId} | {messageType} | Completed in {elapsed}ms.", clientId, Protocol, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase, timer.ElapsedMilliseconds);
        }
    }

    /// <summary>
    /// Attaches this pipe as the separate write pipe of an existing client found by
    /// ParentConnectionId. An unauthenticated pipe must first pass client certificate verification.
    /// On success, the pipe takes the read pipe's ConnectionId, both pipes are marked Authorized,
    /// and WritePipeConnectedEvent is set to wake the connect task waiting for it. On failure, it
    /// fills a Failure or Error ConnectResponse, returns false and leaves the write to the caller.
    /// </summary>
    private async Task<bool> ConnectExistingAsync(ServerPipe serverPipe, HubMessageWrapper messageWrapper, HubMessageWrapper responseWrapper)
    {
        var strependingConnectionId = messageWrapper.ConnectRequestMsg.PipeSettings.ParentConnectionId;
        var connectRequest = messageWrapper.ConnectRequestMsg;

        Utils.Logger.LogDebug("Host | {serverPipeConnectionId} | {protocol}Host | {connectRequestLocation} | {currentMethod} | {requestId} | Connecting alternate write pipe. | Parent connection: {parentPipeId}, pipe status: {serverPipeStatus}", serverPipe.ConnectionId, Protocol, connectRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id, strependingConnectionId, serverPipe.Status);

        // We got this message on a "WRITE" thread from the client, so we apply the message to the "read" pipe.
        if (host.Clients.TryGetValue(strependingConnectionId, out var client))
        {
            var clientCert = connectRequest.PipeSettings?.Certs;

            if (!serverPipe.IsAuthenticated)
            {
                Utils.Logger.LogDebug("Host | {serverPipeConnectionId} | {protocol}Host | {connectRequestLocation} | {currentMethod} | {requestId} | Connecting alternate write pipe. | Authenticating via cert.", serverPipe.ConnectionId, Protocol, connectRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);

                // A null result means verification failed. A non-null certificate is not stored;
                // it only lets the attach go ahead.
                var verifiedClientCert = await host.Certs.VerifyClientCertAsync(connectRequest, clientCert, AuthenticationStatus.NotAuthenticated).ConfigureAwait(false);

                if (verifiedClientCert == default)
                {
                    responseWrapper.ConnectResponseMsg = new ConnectResponse { ConnectionState = HostConnectionState.Failure, ErrorMessage = "Client certificate verification failed for write pipe." };
                    return false;
                }
            }

            var readPipe = (PipeProtocolHandler)client.Handler;

            // Sharing the read pipe's id lets HandleData find the same client record for messages
            // arriving on either pipe.
            serverPipe.ConnectionId = readPipe.ConnectionId;
            serverPipe.Authorized = true;

            readPipe.Pipe.Authorized = true;
            readPipe.Pipe.WritePipe = serverPipe;
            readPipe.Pipe.WritePipe.ConnectionId = readPipe.ConnectionId;

            // Wakes the wait loop in the connect task of OnConnectionRequestMessage, which holds
            // off starting the message stream until WritePipe is set.
            readPipe.WritePipeConnectedEvent.Set();

            return true;
        }

        Utils.Logger.LogWarning("Host | {serverPipeConnectionId} | {protocol}Host | {connectRequestLocation} | {currentMethod} | {requestId} | Failed to find existing client. | Parent connection: {parentPipeId}", serverPipe.ConnectionId, Protocol, connectRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id, strependingConnectionId);

        responseWrapper.ConnectResponseMsg = new ConnectResponse { ConnectionState = HostConnectionState.Error, ErrorMessage = "Internal Error" };

        return false;
    }

    /// <summary>
    /// Handles a connect request. It frees the pipe's pending slot and authenticates the pipe if
    /// needed. It then rejects the pipe, answers with a pending settings response, or goes on to
    /// connect it. Connecting attaches a separate write pipe to its parent where one is named, then
    /// starts a background task that connects the pipe to the host. That task sends the
    /// ConnectResponse, waits for a requested write pipe, and starts the client's message stream.
    /// </summary>
    private async Task OnConnectionRequestMessage(ServerPipe serverPipe, HubMessageWrapper messageWrapper, HubMessageWrapper responseWrapper)
    {
        // Clear out the pending connection.
        var clientId = serverPipe.ConnectionId;

        var connectRequest = messageWrapper.ConnectRequestMsg;

        // Runs first, while ConnectionId still matches the slot and before any early return, so
        // the permit comes back whatever the outcome.
        RemovePendingConnection(serverPipe, messageWrapper);

        Utils.Logger.LogDebug("Host | {clientId} | {protocol}Host | {connectRequestLocation} | {currentMethod} | {requestId} | Connect | Server pipe status: {serverPipeStatus} | Parent connection: {parentConnectionId}", clientId, Protocol, connectRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id, serverPipe.Status, connectRequest.PipeSettings?.ParentConnectionId);

        // True only when the request carries pipe settings that ask for a separate write pipe.
        var separateWritePipe = connectRequest.ProtocolSettingsCase == ConnectRequest.ProtocolSettingsOneofCase.PipeSettings && connectRequest.PipeSettings.SeparateWritePipe;

        // Skips authentication for pipes that are already AccessDenied or already report
        // IsAuthenticated, for example after the host's OnProtocolAuthenticated callback.
        if (serverPipe.Status != AuthenticationStatus.AccessDenied && !serverPipe.IsAuthenticated)
        {
            AuthenticateClient(serverPipe, messageWrapper);

            Utils.Logger.LogDebug("Host | {clientId} | {protocol}Host | {connectRequestLocation} | {currentMethod} | {requestId} | Connect | Server pipe status: {serverPipeStatus} | After authentication.", clientId, Protocol, connectRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id, serverPipe.Status);
        }

        // Only AccessDenied and the default case can end here; both authenticated states continue
        // to the connect steps below.
        switch (serverPipe.Status)
        {
            case AuthenticationStatus.AuthenticatedClient:

                Utils.Logger.LogDebug("Host | {clientId} | {protocol}Host | {currentMethod} | Client pipe authenticated.", clientId, Protocol, Utils.GetCurrentMethod());

                break;

            case AuthenticationStatus.AuthenticatedHost:

                Utils.Logger.LogDebug("Host | {clientId} | {protocol}Host | {currentMethod} | Client pipe connected.", clientId, Protocol, Utils.GetCurrentMethod());
                break;

            case AuthenticationStatus.AccessDenied:

                Utils.Logger.LogWarning("Host | {clientId} | {protocol}Host | {currentMethod} | Pipe not verified.", clientId, Protocol, Utils.GetCurrentMethod());
                responseWrapper.ConnectResponseMsg = new ConnectResponse { ConnectionState = HostConnectionState.Failure, ErrorMessage = "Internal Error" };

                // The denial is written here because HandleData skips its shared write for connect
                // requests.
                await serverPipe.WriteBytesAsync(responseWrapper.ToByteArray()).ConfigureAwait(false);

                return;

            default:

                // Any other status continues only if the request carries a client certificate or a
                // client secret. Otherwise an empty ConnectResponse is registered with the host as
                // a pending settings response and sent back.
                var clientToken = connectRequest?.PipeSettings?.Certs?.ClientCert;

                if (!clientToken.IsNullOrEmpty())
                    break;

                // Allow the client to attempt to use a client secret to connect after we've tried.
                if (!connectRequest.ClientSecret.IsNullOrEmpty())
                {
                    Utils.Logger.LogInformation("Host | {clientId} | {protocol}Host | {currentMethod} | Client secret used for authentication.", clientId, Protocol, Utils.GetCurrentMethod());
                    break;
                }

                responseWrapper.ConnectResponseMsg = new ConnectResponse { };

                // The response is registered with the host before it is serialized and written, so
                // the host has it on record before the client receives it.
                host.SetPendingSettingsResponse(Utils.GetCurrentMethod(), connectRequest, Protocol, responseWrapper.ConnectResponseMsg);

                await serverPipe.WriteBytesAsync(responseWrapper.ToByteArray()).ConfigureAwait(false);

                return;
        }

        // A pipe that asks for a separate write pipe and names a parent connection is attached to
        // that client. If the attach fails, the failure reply is written from a detached task and
        // the method returns. If it succeeds, the pipe continues into the connect steps below.
        if (separateWritePipe && !connectRequest.PipeSettings.ParentConnectionId.IsNullOrEmpty())
        {
            if (!await ConnectExistingAsync(serverPipe, messageWrapper, responseWrapper).ConfigureAwait(false))
            {
                CommonUtilities.WaitHandleExtensions.Forget(Task.Run(async () =>
                {
                    try
                    {
                        await serverPipe.WriteBytesAsync(responseWrapper.ToByteArray()).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        Utils.Logger.LogWarning(ex, "Host | {clientId} | {protocol}Host | {currentMethod} | Write exception.", clientId, Protocol, Utils.GetCurrentMethod());
                    }
                }));
                return;
            }
        }

        // One handler is created per connecting pipe. It is set on the client record only when
        // ConnectAsync returns one, and from then on HandleData can route client responses to it.
        var protocolHandler = new PipeProtocolHandler(serverPipe);

        // The connect runs as a background task stored on the handler, so HandleData returns at
        // once; the host token only stops the task from starting if it is already cancelled.
        protocolHandler.MessageStreamTask = Task.Run(async () =>
        {
            await Task.Yield();

            // ReSharper disable once MethodSupportsCancellation
            try
            {
                var certs = connectRequest.PipeSettings?.Certs;
                var timer = new Stopwatch();
                timer.Start();

                // The client is presented to the host as AuthenticatedClient when the pipe reports
                // IsAuthenticated and as NotAuthenticated otherwise, together with any
                // certificates from the request.
                var ret = await host.ConnectAsync(serverPipe.ConnectionId, connectRequest, IpcProtocol.NamedPipes, certs, serverPipe.IsAuthenticated ? AuthenticationStatus.AuthenticatedClient : AuthenticationStatus.NotAuthenticated, serverPipe).ConfigureAwait(false);

                var response = ret.Item1;
                var clientRecord = ret.Item2;

                // A missing record with a present response keeps that response; only a null
                // response is replaced with an Error one. Example: a Failure response with no
                // client record is sent unchanged.
                if (response == default || clientRecord == default)
                    response ??= new ConnectResponse { ConnectionState = HostConnectionState.Error, ErrorMessage = "Internal Error" };

                responseWrapper.ConnectResponseMsg = response;

                timer.Stop();

                if (clientRecord != default)
                    clientRecord.Handler = protocolHandler;

                Utils.Logger.LogDebug("Host | {clientId} | {protocol}Host | {connectRequestLocation} | {currentMethod} | {requestId} | Connect returned in {elapsed}ms. State: {responseConnectionState}.", clientId, Protocol, connectRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id, timer.ElapsedMilliseconds, response.ConnectionState);

                // Later log lines use the id the host returned, which may be empty when the
                // connect failed.
                clientId = response.Id;

                Task writeTask = null;

                // It is possible we éstablished a connection.
                // It is also possible this was a pipe connecting to an existing host. We only need to call WaitOne.
                if (response.ConnectionState == HostConnectionState.Setup && !response.Id.IsNullOrEmpty())
                {
                    // Replacing the id ties later messages on this pipe to the host's client
                    // record, while InitialConnectionId keeps the original id for logs.
                    serverPipe.ConnectionId = response.Id;
                    Utils.Logger.LogDebug("Host | {clientId} | {protocol}Host | {connectRequestLocation} | {currentMethod} | {requestId} | {messageType} | Replaced pending pipe connection id: {serverPipeInitialConnectionId} with: {serverPipeConnectionId}. Sending connect response.", clientId, Protocol, connectRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase, serverPipe.InitialConnectionId, serverPipe.ConnectionId);

                    // With a separate write pipe, Authorized is left to ConnectExistingAsync,
                    // which sets it on the read handler's pipe when the write pipe attaches.
                    if (!separateWritePipe)
                        serverPipe.Authorized = true;

                    // The response is written on its own task so the wait for the write pipe can
                    // begin right away; the task is awaited after the message stream has started.
                    writeTask = Task.Run(() => serverPipe.WriteBytesAsync(responseWrapper.ToByteArray()));

                    // Rechecks WritePipe after each signal and polls the event in one-second
                    // waits, logging each miss. Without a separate write pipe the loop body never
                    // runs.
                    while (separateWritePipe && protocolHandler.Pipe.WritePipe == null)
                    {
                        while (!await protocolHandler.WritePipeConnectedEvent.WaitOneAsync(1000, serverPipe.Cancellation.Token).ConfigureAwait(false))
                            Utils.Logger.LogDebug("Host | {clientId} | {protocol}Host | {connectRequestLocation} | {currentMethod} | {requestId} | {messageType} | Waiting for write pipe to connect | server pipe: {serverPipeConnectionId}", clientId, Protocol, connectRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase, serverPipe.ConnectionId);

                        Utils.Logger.Log(GetLogLevel(), "Host | {clientId} | {protocol}Host | {connectRequestLocation} | {currentMethod} | {requestId} | {messageType} | Write pipe connected for server pipe: {serverPipeConnectionId}, write pipe: {protocolHandlerPipeWritePipeInitialConnectionId}", clientId, Protocol, connectRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase, serverPipe.ConnectionId, protocolHandler.Pipe.WritePipe.InitialConnectionId);
                    }

                    // The message stream starts only after any required write pipe has attached.
                    await host.StartMessageStreamAsync(clientRecord).ConfigureAwait(false);
                }
                else
                {
                    Utils.Logger.LogDebug("Host | {clientId} | {protocol}Host | {connectRequestLocation} | {currentMethod} | {requestId} | Sending failure response.", clientId, Protocol, connectRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);

                    writeTask = Task.Run(() => serverPipe.WriteBytesAsync(responseWrapper.ToByteArray()));
                }

                // Awaiting the write here means a failed send surfaces in the catch below instead
                // of going unobserved.
                await writeTask.ConfigureAwait(false);

                timer = null;
                clientRecord = null;
                writeTask = null;
            }
            catch (Exception ex)
            {
                Utils.Logger.LogWarning(ex, "Host | {clientId} | {protocol}Host | {connectRequestLocation}", clientId, Protocol, connectRequest.Location);
            }
            finally
            {
                Utils.Logger.LogDebug("Host | {clientId} | {protocol}Host | {connectRequestLocation} | {currentMethod} | {requestId} | {messageType} | Message stream handler done.", clientId, Protocol, connectRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id, messageWrapper.ValueCase);
            }
        }, host.Cancellation.Token);
    }

    // ReSharper disable once CyclomaticComplexity
    private async Task OnSettingsRequestMessage(ServerPipe serverPipe, HubMessageWrapper messageWrapper, HubMessageWrapper responseWrapper)
    {
        // Fills responseWrapper.SettingsResponse for a settings request; HandleData writes it
        // afterwards. It authenticates the pipe and lets the host's OnClientSettingsRequestNeeded
        // callback supply or refuse the settings. It may add client certificates for gRPC
        // requests, fills in protocol details when none were given, and frees the pending slot
        // unless the final status is Authenticated. Any exception becomes a Failure response
        // carrying the request's RequestId.
        if (responseWrapper == default)
        {
            Utils.Logger.LogError("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | responseWrapper is null.", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);
            return;
        }

        if (messageWrapper.SettingsRequest == default)
        {
            Utils.Logger.LogError("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | Invalid Arguments.", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);
            responseWrapper.SettingsResponse = new ClientSettingsResponse { Status = ClientSettingsStatus.Failure, RequestId = messageWrapper.SettingsRequest.RequestId };
            return;
        }

        try
        {
            // Runs on every settings request; pipes already at AuthenticatedClient or above return
            // early inside AuthenticateClient.
            AuthenticateClient(serverPipe, messageWrapper);

            // The callback is skipped for denied pipes and when the host has set none.
            if (serverPipe.Status != AuthenticationStatus.AccessDenied && host.OnClientSettingsRequestNeeded != null)
            {
                Utils.Logger.LogDebug("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | Authenticate by callback.", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);

                try
                {
                    if (responseWrapper.SettingsResponse != default)
                    {
                        Utils.Logger.LogError("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | SettingsResponse was not null.", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);
                        responseWrapper.SettingsResponse = default;
                    }

                    // The callback receives the request, whether the pipe is authenticated, and
                    // the pipe's handle, which is null when the pipe has no underlying stream.
                    responseWrapper.SettingsResponse = await host.OnClientSettingsRequestNeeded(messageWrapper.SettingsRequest, serverPipe.IsAuthenticated, serverPipe.Pipe?.SafePipeHandle).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Utils.Logger.LogError(ex, "Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation}", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location);
                }

                if (responseWrapper.SettingsResponse == default)
                {
                    Utils.Logger.LogError("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | No resposne from callback.", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);
                    // With no reply from the callback, the status comes from the pipe's current
                    // status: AccessDenied for a denied pipe, Success otherwise.
                    responseWrapper.SettingsResponse = new ClientSettingsResponse { Status = serverPipe.Status == AuthenticationStatus.AccessDenied ? ClientSettingsStatus.AccessDenied : ClientSettingsStatus.Success, RequestId = messageWrapper.SettingsRequest.RequestId };
                }
                else
                {
                    // The request's RequestId is stamped onto the callback's reply so the two
                    // match.
                    responseWrapper.SettingsResponse.RequestId = messageWrapper.SettingsRequest.RequestId;

                    // The callback's status is fed back into the pipe. Authenticated upgrades an
                    // unauthenticated pipe to AuthenticatedClient, AccessDenied and Failure mark
                    // it denied, and any other status leaves it unchanged.
                    switch (responseWrapper.SettingsResponse.Status)
                    {
                        case ClientSettingsStatus.Authenticated:

                            if (!serverPipe.IsAuthenticated)
                            {
                                Utils.Logger.LogDebug("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | Client authenticated via callback..", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);
                                serverPipe.Status = AuthenticationStatus.AuthenticatedClient;
                            }

                            break;

                        case ClientSettingsStatus.AccessDenied:
                        case ClientSettingsStatus.Failure:
                            Utils.Logger.LogError("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | Rejecting request. Status: {responseStatus}", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id, responseWrapper.SettingsResponse.Status);
                            serverPipe.Status = AuthenticationStatus.AccessDenied;
                            break;
                    }
                }
            }
            else
            {
                Utils.Logger.LogWarning("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | No settings request callback set by host.", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);
            }

            // Only provide if no cert provided and the status is authenticated.
            // Do this for in-proc pipes. If the caller did call back to maintain cert security we can't provide certs.
            if (!responseWrapper.SettingsResponse.HasClientCert() && messageWrapper.SettingsRequest.ProtocolType == IpcProtocol.Grpc)
            {
                if (serverPipe.IsAuthenticated)
                {
                    Utils.Logger.LogDebug("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | Attempting to find certs for client.", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);

                    responseWrapper.SettingsResponse.Certs = await CertUtils.Instance.GetClientCertAsync(messageWrapper.SettingsRequest.Location).ConfigureAwait(false);
                }
                else
                {
                    Utils.Logger.LogWarning("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | Not adding certs for unauthenticated client.", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);
                }
            }
            else if (!responseWrapper.SettingsResponse.HasClientCert() && serverPipe.IsAuthenticated)
            {

                Utils.Logger.LogDebug("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | Would have got cert if grpc.", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);
            }

            // When the reply has no protocol details, a Success reply is created if none exists.
            // gRPC requests get the host address and port from the host's gRPC settings, or no
            // Protocol if those settings are absent; named-pipe requests get this handler's pipe
            // name.
            if (responseWrapper.SettingsResponse?.Protocol == default)
            {
                Utils.Logger.LogDebug("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | Settings response protocol is null.", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);
                responseWrapper.SettingsResponse ??= new ClientSettingsResponse { RequestId = messageWrapper.SettingsRequest.RequestId, Status = ClientSettingsStatus.Success };

                switch (messageWrapper.SettingsRequest.ProtocolType)
                {
                    case IpcProtocol.Grpc:
                        var _grpcProtocolSettings = (GrpcHostProtocolSettings)host.Settings.Protocols.FirstOrDefault(x => x.ProtocolType == IpcProtocol.Grpc);
                        if (_grpcProtocolSettings == null)
                            break;

                        responseWrapper.SettingsResponse.Protocol = new ProtocolSettings { Grpc = new GrpcProtocolSettings { HostAddress = _grpcProtocolSettings.HostAddress, HostPort = _grpcProtocolSettings.HostPort } };
                        break;

                    case IpcProtocol.NamedPipes:

                        // This shouldn't happen.
                        Utils.Logger.LogWarning("Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | Shouldn't get here. We already know the pipe name.", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id);
                        responseWrapper.SettingsResponse.Protocol = new ProtocolSettings { NamedPipes = new NamedPipesProtocolSettings { PipeName = _protocolSettings.PipeName } };
                        break;
                }
            }

            // Any status other than Authenticated, including a null reply, frees the pending slot
            // and its permit. An Authenticated pipe keeps its slot for a later connect request or
            // the timeout to free.
            if (responseWrapper.SettingsResponse is not { Status: ClientSettingsStatus.Authenticated })
                RemovePendingConnection(serverPipe, default);

        }
        catch (Exception ex)
        {
            Utils.Logger.LogError(ex, "Host | {serverPipeConnectionId} | {protocol}Host | {clientLocation}", serverPipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location);
            responseWrapper.SettingsResponse = new ClientSettingsResponse { Status = ClientSettingsStatus.Failure, RequestId = messageWrapper.SettingsRequest.RequestId };
        }
    }

    /// <summary>
    /// Returns the Location of a settings or connect request and null for every other case;
    /// AuthenticateClient denies access when the result is null or empty.
    /// </summary>
    private string GetLocationFromMessage(HubMessageWrapper messageWrapper)
    {
        switch (messageWrapper.ValueCase)
        {
            case HubMessageWrapper.ValueOneofCase.SettingsRequest:
                return messageWrapper.SettingsRequest.Location;

            case HubMessageWrapper.ValueOneofCase.ConnectRequestMsg:
                return messageWrapper.ConnectRequestMsg.Location;
        }

        return default;
    }

    /// <summary>
    /// Sets the pipe's Status from the client security entry that matches the message's Location.
    /// Pipes already authenticated are left alone, and a missing location denies access. A location
    /// with no entry, either exact or under the "*" key, leaves the status unchanged. Otherwise the
    /// executable path may be checked against the entry's assembly info. The host's client-secret
    /// check then decides the new status, and NotAuthenticated means no change.
    /// </summary>
    private void AuthenticateClient(BasicPipe pipe, HubMessageWrapper messageWrapper)
    {
        // Relies on the enum's numeric order: AuthenticatedClient and every value numbered after
        // it count as already authenticated.
        if ((int)pipe.Status >= (int)AuthenticationStatus.AuthenticatedClient)
        {
            Utils.Logger.LogDebug("Host | {pipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | Already authenticated | Status: {pipeStatus}", pipe.ConnectionId, Protocol, messageWrapper.SettingsRequest.Location, Utils.GetCurrentMethod(), messageWrapper.Id, pipe.Status);
            return;
        }

        var authentication = new PipeAuthentication();
        // The path returned for the pipe's handle is lowercased before ValidateAssembly compares
        // it.
        var strClientExePath = authentication.GetClientExecutablePath(pipe.Pipe?.SafePipeHandle).ToLowerInvariant();

        var location = GetLocationFromMessage(messageWrapper);

        if (location.IsNullOrEmpty())
        {
            Utils.Logger.LogError("Host | {pipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | Location not found in message for exe: {clientExePath}.", pipe.ConnectionId, Protocol, location, Utils.GetCurrentMethod(), messageWrapper.Id, strClientExePath);
            pipe.Status = AuthenticationStatus.AccessDenied;
            return;
        }

        ClientSecurity? clientSecurity = default;

        // An exact Location entry is used before the "*" entry. Null host settings, no match, or a
        // match stored with a null value all end here without changing the status.
        if (host.Settings?.Clients.TryGetValue(location, out clientSecurity) != true && host.Settings?.Clients.TryGetValue("*", out clientSecurity) != true || clientSecurity == default)
        {
            Utils.Logger.LogDebug("Host | {pipeConnectionId} | {protocol}Host | {clientLocation} | {currentMethod} | {requestId} | Settings for client not found: {clientExePath}.", pipe.ConnectionId, Protocol, location, Utils.GetCurrentMethod(), messageWrapper.Id, strClientExePath);
            return;
        }

        if (clientSecurity.RemoteAssemblyInfo != default)
        {
            var logMethodName = $"Host | {pipe.ConnectionId} | {Protocol}Host | {location} | {Utils.GetCurrentMethod()} | {messageWrapper.Id}";
            // Runs only when the matched entry configures RemoteAssemblyInfo, passing its name,
            // path and public key along with a prepared log prefix.
            pipe.ValidateAssembly(strClientExePath, clientSecurity.RemoteAssemblyInfo.Name, clientSecurity.RemoteAssemblyInfo.Path, clientSecurity.RemoteAssemblyInfo.PublicKey, logMethodName);
        }

        // The secret check receives the connect request from the message, the matched entry, and
        // the pipe's token, or CancellationToken.None when the pipe has no cancellation source.
        var status = host.HandleClientSecret(pipe.ConnectionId, Protocol, messageWrapper.ConnectRequestMsg, clientSecurity, pipe.Cancellation?.Token ?? CancellationToken.None);

        if (status != AuthenticationStatus.NotAuthenticated)
        {
            pipe.Status = status;
        }
    }

    /// <summary>
    /// Dispose pattern guarded by disposedValue so it runs once; it disposes the semaphore and the
    /// pipe last held in serverPipeInstance.
    /// </summary>
    [ExcludeFromCodeCoverage]
    protected virtual void Dispose(bool disposing)
    {
        if (disposedValue)
            return;

        if (disposing)
        {
            availableConnectionsSync?.Dispose();
            serverPipeInstance?.Dispose();
        }

        disposedValue = true;
    }

    public void Dispose()
    {
        // Do not change this code.  Put cleanup code in 'Dispose( bool disposing )' method
        Dispose(true);
        // Suppressing finalization keeps the pattern correct for derived types that add a
        // finalizer.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Every verbose log line in this class uses the level returned here, so changing the value
    /// passed to Utils.DebugContextToLogLevel shifts all of them together.
    /// </summary>
    protected LogLevel GetLogLevel()
    {
        return Utils.DebugContextToLogLevel(16u);
    }
}
