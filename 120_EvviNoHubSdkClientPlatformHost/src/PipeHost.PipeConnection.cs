/*
 * Takes one accepted pipe client through the connect handshake and then hands it to the host.
 * HandleConnection calls OnConnect, which reads the first frame as a ConnectRequest, works out an
 * authentication status from pipe elevation and any configured client setup, lets
 * HubHost.ConnectAsync decide, and writes the ConnectResponse back. Only a Connected outcome
 * starts the host's message stream with a PipeClientHandler over the same pipe. Dispose cancels
 * the client and disposes its handler and the pipe.
 */
using System.IO.Pipes;
using System.Text;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using static EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.StreamExtensions;
using static EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Utils;
using static EvviNo.Hub.Sdk.ClientPlatform.Api.Helpers;
using static EvviNo.Hub.Sdk.ClientPlatform.Host.HostSettings;
using System.Net.Sockets;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.Security;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host;

public partial class PipeHost
{
    private partial class PipeConnection : IDisposable
    {
        private readonly CancellationTokenSource _cancellation;
        private readonly HubHost _security;

        private readonly NamedPipeServerStream? _pipe;

        private ClientRecord _client;

        public PipeConnection(NamedPipeServerStream pipe, CancellationToken cancellation, IHostSecurity security)
        {
            Id = ObjectId.GenerateNewId().ToString();
            Logger = Utils.Logger.CreateContextLogger($"{LogSource.Host}_pipe_{Id}");

            Logger.LogDebug("Pipe | {protocol} | {pipeConnectionId} | {currentMethod}", IpcProtocol.NamedPipe, Id,
                GetCurrentMethod());

            // Linked so cancelling the listener's token also cancels this connection's reads.
            _cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellation);
            _pipe = pipe;
            // The security object must be a HubHost; anything else is refused with
            // ArgumentNullException.
            _security = security as HubHost ?? throw new ArgumentNullException("security");
        }

        public string Id { get; }

        private ILogger Logger { get; }

        #region IDisposable Members

        /// <summary>
        /// Marking the record Disposed makes HubHost.Stop skip cancelling it again.
        /// </summary>
        public void Dispose()
        {
            Logger.LogDebug("Host | {protocol} | {pipeConnectionId} | {currentMethod}", IpcProtocol.NamedPipe, Id,
                Utils.GetCurrentMethod());

            if (_client != null)
            {
                _client.Disposed = true;
                _client.Cancellation.Cancel();
                _client.Handler.Dispose();
            }

            if (_pipe != null)
            {
                _pipe.Close();
                _pipe.Dispose();
            }

            _cancellation.Dispose();
        }

        #endregion

        /// <summary>
        /// Returns true only when the host answered Connected. The response is written back
        /// whatever the outcome once the request was read, so a rejected client receives the
        /// reason.
        /// </summary>
        private async Task<bool> OnConnect()
        {
            var authenticationStatus = AuthenticationStatus.NotApplicable;

            Logger.LogDebug(
                "Host | {protocol} | {pipeConnectionId} | {currentMethod} | Read pipe connection request.",
                IpcProtocol.NamedPipe, Id,
                GetCurrentMethod());
            var requestBytes = await _pipe!.ReadFrameAsync(_cancellation.Token).ConfigureAwait(false);
            if (requestBytes == null || requestBytes.Length <= 0)
            {
                Logger.LogError(
                    "Host | {protocol} | {pipeConnectionId} | {currentMethod} | Expected connection request but got empty read.",
                    IpcProtocol.NamedPipe, Id, GetCurrentMethod());
                return false;
            }

            var connectRequest = Encoding.UTF8.GetString(requestBytes).FromJsonString<ConnectRequest>();

            // An elevated pipe starts at Authenticated; a client setup entry below replaces that
            // status with the result of the secret check.
            if (_pipe.IsPipeElevated())
            {
                authenticationStatus = AuthenticationStatus.Authenticated;
                Logger.LogDebug(
                    "Host | {protocol} | {pipeConnectionId} | {currentMethod} | Pipe has admin rights. Authenticated.",
                    IpcProtocol.NamedPipe, Id,
                    GetCurrentMethod());
            }

            HubCertificate hubCert = null;

            try
            {
                // **** PipeConnection is further setup in HubHost and should be looked at for a complete picture or for omitted features.
                if (_security.Settings.Clients.TryGetValue(connectRequest.Location, out ClientSecurity? setup))
                {
                    Logger.LogDebug(
                        "Host | {protocol} | {pipeConnectionId} | {currentMethod} | {clientLocation} | Good news! Found client setup.",
                        IpcProtocol.NamedPipe, Id, GetCurrentMethod(), connectRequest.Location);
                    authenticationStatus =
                        _security.HandleClientSecret(Id, IpcProtocol.NamedPipe, connectRequest, setup, _cancellation.Token);
                    // A certificate from the setup entry is passed on as the transport
                    // certificate, which makes the host run its certificate check.
                    if (setup.Cert != null)
                    {
                        hubCert = new HubCertificate { CaCert = setup.Cert };
                    }
                }
            }
            catch (Exception sx)
            {
                Logger.LogError(sx, "Host | {protocol} | {pipeConnectionId} | {currentMethod} | {exceptionMessage}",
                    IpcProtocol.NamedPipe,
                    Id,
                    GetCurrentMethod(),
                    sx.Message);
            }

            var (connectResponse, newClientRecord) = await _security.ConnectAsync(Id, connectRequest,
                IpcProtocol.NamedPipe, hubCert, authenticationStatus, this).ConfigureAwait(false);

            // Null when the host rejected the connect or still needs settings.
            _client = newClientRecord;

            await WriteStreamAsync(_pipe, hubCert, connectResponse).ConfigureAwait(false);

            Logger.LogDebug("Host | {protocol} | {pipeConnectionId} | {currentMethod} | {connectionStatus}",
                IpcProtocol.NamedPipe,
                Id,
                GetCurrentMethod(), connectResponse.ConnectionState);

            return connectResponse.ConnectionState == HostConnectionState.Connected;
        }

        public async Task HandleConnection(string callerMethod)
        {
            try
            {
                var connected = await OnConnect().ConfigureAwait(false);

                if (connected)
                {
                    // Not awaited: HandleConnection finishes after the handshake while the message
                    // stream keeps running on its own.
                    _ = _security.StartMessageStreamAsync(_client.Id, new PipeClientHandler(this, _client, _pipe)).ConfigureAwait(false);
                }
                else
                {
                    Logger.LogWarning("Host | {protocol} | {pipeConnectionId} | {currentMethod} | New client | {status}",
                        IpcProtocol.NamedPipe,
                        Id, GetCurrentMethod(), "setup needed");
                }
            }
            catch (Exception ex)
            {
                Logger.LogWarning(ex, "Host | {protocol} | {pipeConnectionId} | {currentMethod}", IpcProtocol.NamedPipe,
                    Id,
                    Utils.GetCurrentMethod());
                if (ThrowExceptions) throw;
            }
        }
    }
}
