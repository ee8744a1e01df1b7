using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities.NamedPipes;

namespace EvviNo.Hub.Sdk.ClientPlatform.Client.NamedPipes
{
    /// <summary>
    /// The client's end of the host's named pipe, speaking the same message frames as the host's
    /// <see cref="ServerPipe"/>.
    /// </summary>
    public class ClientPipe : BasicPipe
    {
        public ClientPipe(string pipeName)
        {
            PipeName = pipeName;
            Pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        }

        /// <summary>
        /// Name of the pipe.
        /// </summary>
        public string PipeName { get; }

        /// <summary>
        /// Connect to the host within the time given, raise Connected, then raise DataReceived for each
        /// message of the host until the pipe closes.
        /// </summary>
        public async Task ConnectAsync(int timeoutMilliseconds, CancellationToken cancellationToken)
        {
            await ((NamedPipeClientStream)Pipe).ConnectAsync(timeoutMilliseconds, cancellationToken).ConfigureAwait(false);
            OnConnected();
            Task.Run(ReadMessagesAsync).Forget();
        }
    }
}
