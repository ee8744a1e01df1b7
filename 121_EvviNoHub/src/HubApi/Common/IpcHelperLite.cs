using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace EvviNo.Hub.HubApi.Common
{
    /// <summary>
    /// Sends a request as JSON on a named pipe of the local machine and reads the JSON answer.
    /// </summary>
    public class IpcHelperLite : IIpcHelperLite
    {
        private const int BufferSize = 65536;

        public IpcHelperLite(IProtectedDataWrapper protectedDataWrapper, ILogger<IpcHelperLite> logger)
        {
            ProtectedDataWrapper = protectedDataWrapper ?? throw new ArgumentNullException(nameof(protectedDataWrapper));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Data protection for callers that protect a payload before sending it.
        /// </summary>
        public IProtectedDataWrapper ProtectedDataWrapper { get; }

        private readonly ILogger<IpcHelperLite> logger;

        public async Task<T_ResponseType> SendIpcMessageAsync<T_ResponseType>(string pipeName, object request, CancellationToken cancellation, int connectTimeout = 20000, bool logResponse = true)
        {
            using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous))
            {
                await pipe.ConnectAsync(connectTimeout, cancellation).ConfigureAwait(false);

                var requestBytes = Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(request));
                await pipe.WriteAsync(requestBytes, 0, requestBytes.Length, cancellation).ConfigureAwait(false);
                await pipe.FlushAsync(cancellation).ConfigureAwait(false);

                // The agent writes its answer and closes the pipe: read until then, however the answer is split.
                var message = new MemoryStream();
                var buffer = new byte[BufferSize];
                int read;
                while ((read = await pipe.ReadAsync(buffer, 0, buffer.Length, cancellation).ConfigureAwait(false)) > 0)
                {
                    message.Write(buffer, 0, read);
                }

                var response = Encoding.ASCII.GetString(message.ToArray());
                if (logResponse)
                {
                    logger.LogInformation("Ipc response on {PipeName}: {Response}", pipeName, response);
                }

                return JsonConvert.DeserializeObject<T_ResponseType>(response);
            }
        }
    }
}
