/*
 * Listens on a named pipe whose name is a GUID created per instance, with read and write access
 * for authenticated users and full control for administrators. Start creates the first server
 * instance and an accept loop; each accepted connection at once creates the next instance and its
 * own accept loop, so a listening instance stays available, then runs the handshake through
 * PipeConnection. These tasks are kept in a locked set so Stop can wait for them.
 */
using System.IO.Pipes;
using System.Net.Sockets;
using System.Security.AccessControl;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using static EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Utils;
using static EvviNo.Hub.Sdk.ClientPlatform.Api.Helpers;
using static EvviNo.Hub.Sdk.ClientPlatform.Host.HostSettings;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security;
using Microsoft.Extensions.Logging;
using System.Reflection.PortableExecutable;
using System.Security.Principal;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host;

public partial class PipeHost : IHostProtocolHandler
{
    private readonly string _hostGuid = Guid.NewGuid().ToString();
    private readonly HashSet<Task> _clientTasks = new();

    private IHostSecurity _security;
    private CancellationToken _cancellation;
    private PipeSecurity _pipeSecurity;

    #region IHostProtocolHandler Members

    public Task Stop()
    {
        // Flags the stop for the accept loops, which read this field. The pending wait was started
        // with the uncancellable token set in Start, so connecting to the pipe's own name is what
        // wakes it.
        _cancellation = new CancellationToken(true);

#pragma warning disable CA1416
        using (var npc = new NamedPipeClientStream(_hostGuid))
        {
            try
            {
                // Waits up to 5 seconds; a failure is only logged.
                npc.Connect(5000);
            }
            catch (Exception ex)
            {
                Logger.LogWarning("Failed to connect to self");
            }
        }
#pragma warning restore CA1416

        lock (_clientTasks)
        {
            // Snapshot taken under the lock because accept loops keep adding tasks.
            return Task.WhenAll(new List<Task>(_clientTasks));
        }
    }

    public void Start(IHostSecurity security)
    {
        _security = security;
        // Reset so that a restart after Stop accepts connections again.
        _cancellation = CancellationToken.None;

#pragma warning disable CA1416
        PipeSecurity pipeSecurity = new PipeSecurity();

        // Allow authenticated users to read and write the pipe
        pipeSecurity.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null),
            PipeAccessRights.ReadWrite, AccessControlType.Allow));

        // Allow the Administrators group full access to the pipe.
        pipeSecurity.AddAccessRule(new PipeAccessRule(
            new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
            PipeAccessRights.FullControl, AccessControlType.Allow));


        _pipeSecurity = pipeSecurity;
        // MaxAllowedServerInstances lets every accepted client keep its own instance while another
        // one waits.
        var stream = NamedPipeServerStreamAcl.Create(_hostGuid, PipeDirection.InOut,
            NamedPipeServerStream.MaxAllowedServerInstances,
            PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 4096, 4096, pipeSecurity);
#pragma warning restore CA1416

        var task = Task.Run(() => WaitForConnectionAsync(stream, _cancellation));
        lock (_clientTasks)
        {
            _clientTasks.Add(task);
        }
    }

    #endregion

    private async Task WaitForConnectionAsync(NamedPipeServerStream stream, CancellationToken cancellation)
    {
        Logger.LogDebug("Host | {protocol} | ClientId: {clientId} | {currentMethod}", IpcProtocol.NamedPipe, "_hostGuid",
            GetCurrentMethod());

        if (cancellation.IsCancellationRequested)
        {
            Logger.LogDebug("Pipe | {protocol} | ClientId: {clientId} | {currentMethod} | Pipe host stopped.",
                IpcProtocol.NamedPipe, "_hostGuid", GetCurrentMethod());
            stream.Dispose();
            return;
        }

#pragma warning disable CA1416
        // Once woken, the next instance and its loop are created before this connection is
        // handled, so new clients can connect meanwhile.
        await stream.WaitForConnectionAsync(_cancellation).ConfigureAwait(false);
        var newStream = NamedPipeServerStreamAcl.Create(_hostGuid, PipeDirection.InOut,
            NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous,
            4096,
            4096, _pipeSecurity);
#pragma warning restore CA1416

        var task = Task.Run(() => WaitForConnectionAsync(newStream, _cancellation));
        lock (_clientTasks)
        {
            _clientTasks.Add(task);
        }

        PipeConnection connection = new(stream, cancellation, _security);

        Logger.LogDebug("Host | {protocol} | ConnectionId: {connectionId} | {methodName} | Connection Received",
            IpcProtocol.NamedPipe,
            connection.Id, GetCurrentMethod());

        // After Stop the wake-up connection arrives here and is disposed instead of handled, while
        // the loop just spawned sees the flag at its start and disposes its instance.
        if (_cancellation.IsCancellationRequested)
        {
            Logger.LogDebug(
                "Host | {protocol} | ConnectionId: {connectionId} | {currentMethod} | Pipe host stopped.",
                IpcProtocol.NamedPipe, connection.Id, GetCurrentMethod());
            connection.Dispose();
            return;
        }

        // Tracked so Stop waits for the handshake; the message stream started afterwards is not
        // part of this task.
        task = connection.HandleConnection(GetCurrentMethod());

        lock (_clientTasks)
        {
            _clientTasks.Add(task);
        }
    }
}
