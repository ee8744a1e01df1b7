using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.Pipes;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Client side of the agent's local named pipes: connects to a pipe server, writes the request
    /// through an <see cref="IStreamString"/> and reads the server's JSON answer. Connect timeouts
    /// and cancellation reach the caller as exceptions.
    /// </summary>
    public class IpcHelperLite : IIpcHelperLite
    {
        private const int CheckConnectionTimeout = 1000;

        private readonly ILogger<IpcHelperLite> logger;

        private readonly IStreamStringFactory streamStringFactory;

        public IpcHelperLite(ILogger<IpcHelperLite> logger, IStreamStringFactory streamStringFactory)
        {
            this.logger = logger;
            this.streamStringFactory = streamStringFactory;
        }

        /// <summary>
        /// For hosts that register <see cref="IProtectedDataWrapper"/> but no <see cref="IStreamStringFactory"/>.
        /// </summary>
        public IpcHelperLite(ILogger<IpcHelperLite> logger, IProtectedDataWrapper protectedDataWrapper)
            : this(logger, new StreamStringFactory(protectedDataWrapper))
        {
        }

        public async Task<T_ResponseType> SendIpcMessageAsync<T_ResponseType>(string pipeName, object request, CancellationToken cancellation, int connectTimeout = 20000, bool logResponse = true)
        {
            var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            using (var streamString = streamStringFactory.Create(pipe))
            using (cancellation.Register(() => pipe.Dispose()))
            {
                string response;
                try
                {
                    await pipe.ConnectAsync(connectTimeout, cancellation).ConfigureAwait(false);
                    logger.LogTrace("{pipeName} | Connected, sending request.", pipeName);

                    await streamString.WriteAsync(request).ConfigureAwait(false);
                    response = await streamString.ReadAsync().ConfigureAwait(false);
                }
                catch (Exception e) when (cancellation.IsCancellationRequested && !(e is OperationCanceledException))
                {
                    // Cancelling disposes the pipe, which ends a pending write or read with an I/O error.
                    throw new OperationCanceledException(cancellation);
                }

                return ToResponse<T_ResponseType>(pipeName, response, logResponse);
            }
        }

        public T_ResponseType SendIpcMessage<T_ResponseType>(string pipeName, object request, int connectTimeout = 20000, bool logResponse = true)
        {
            using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
            using (var streamString = streamStringFactory.Create(pipe))
            {
                pipe.Connect(connectTimeout);
                logger.LogTrace("{pipeName} | Connected, sending request.", pipeName);

                streamString.Write(request);
                var response = streamString.Read();

                return ToResponse<T_ResponseType>(pipeName, response, logResponse);
            }
        }

        public bool CheckConnection(string pipeName)
        {
            try
            {
                using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
                {
                    pipe.Connect(CheckConnectionTimeout);
                    return pipe.IsConnected;
                }
            }
            catch (Exception e) when (e is TimeoutException || e is IOException)
            {
                logger.LogWarning("{pipeName} | Unable to connect: {message}", pipeName, e.Message);
                return false;
            }
        }

        public async Task<bool> CheckConnectionAsync(string pipeName)
        {
            try
            {
                using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous))
                {
                    await pipe.ConnectAsync(CheckConnectionTimeout).ConfigureAwait(false);
                    return pipe.IsConnected;
                }
            }
            catch (Exception e) when (e is TimeoutException || e is IOException)
            {
                logger.LogWarning("{pipeName} | Unable to connect: {message}", pipeName, e.Message);
                return false;
            }
        }

        private T_ResponseType ToResponse<T_ResponseType>(string pipeName, string response, bool logResponse)
        {
            if (logResponse)
            {
                logger.LogDebug("{pipeName} | Response: {response}", pipeName, response);
            }

            return string.IsNullOrEmpty(response) ? default : JsonConvert.DeserializeObject<T_ResponseType>(response);
        }
    }
}
