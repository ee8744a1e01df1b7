using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.NamedPipes
{
    /// <summary>
    /// The host's end of a named pipe: waits for one client, then receives its messages.
    /// </summary>
    public class ServerPipe : BasicPipe
    {
        /// <summary>
        /// A new listening pipe on the given name (byte mode, as many instances as the system allows).
        /// </summary>
        public ServerPipe(string pipeName)
            : this(pipeName, new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
        {
        }

        /// <summary>
        /// A pipe over a server stream made by the caller (e.g. with its own access rules).
        /// </summary>
        public ServerPipe(string pipeName, NamedPipeServerStream stream)
        {
            PipeName = pipeName;
            Pipe = stream;
        }

        /// <summary>
        /// Name of the pipe.
        /// </summary>
        public string PipeName { get; }

        /// <summary>
        /// When the client connected (UTC).
        /// </summary>
        public DateTime ConnectedTimestamp { get; private set; } = DateTime.MaxValue;

        /// <summary>
        /// Timer the host uses to watch the connection.
        /// </summary>
        public Timer ConnectionTimer { get; set; }

        /// <summary>
        /// The second pipe of a client that writes on a pipe of its own.
        /// </summary>
        public ServerPipe WritePipe { get; set; }

        /// <summary>
        /// Wait for a client, raise Connected, then raise DataReceived for each of its messages until the
        /// pipe closes.
        /// </summary>
        public async Task StartAsync()
        {
            try
            {
                await ((NamedPipeServerStream)Pipe).WaitForConnectionAsync(Cancellation.Token).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Utils.Logger?.LogDebug("Pipe | {connectionId} | {currentMethod} | No client connected: {reason}", ConnectionId, Utils.GetCurrentMethod(), ex.Message);
                Close();
                return;
            }

            ConnectedTimestamp = DateTime.UtcNow;
            OnConnected();
            await ReadMessagesAsync().ConfigureAwait(false);
        }
    }
}
