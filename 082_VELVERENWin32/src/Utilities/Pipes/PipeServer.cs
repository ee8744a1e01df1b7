/*
 * Runs a named-pipe server that handles one client per connection: it waits for a client, reads
 * one string message, deserializes it into an IpcEntity, passes it to the caller's handler, writes
 * back an IpcResponse and tears the connection down. A new server stream is created for each
 * connection, with security chosen by process context, and the loop repeats until the token is
 * cancelled, a cancellation or disposal exception occurs, or single-message mode stops it after
 * one pass. The handler is raced against the token, so cancellation answers the client with an
 * empty response marked cancelled. The current server stream and the string wrapper around it are
 * shared by the listen, handle and disconnect steps.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.SecurityManager;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.Pipes
{
    public class PipeServer : IPipeServer
    {
        private readonly IStreamStringFactory inputOutputStreamFactory;
        private readonly ILogger logger;
        private readonly IProcessHelper processHelper;
        private readonly IPipeAccessSecurityProvider pipeAccessSecurityProvider;
        private readonly INamedPipeServerStreamFactory namedPipeServerFactory;
        /// <summary>
        /// Replaced on every ListenAsync call and disposed by Disconnect, so it only refers to the
        /// current connection.
        /// </summary>
        private IStreamString inputOutputStream;
        /// <summary>
        /// Stays None until StartAsync stores the caller's token, which ListenAsync then uses while
        /// waiting for a client.
        /// </summary>
        private CancellationToken cancellation = CancellationToken.None;

        public PipeServer(
            IProcessHelper processHelper,
            IPipeAccessSecurityProvider pipeAccessSecurityProvider,
            IStreamStringFactory streamStringFactory,
            INamedPipeServerStreamFactory namedPipeServer,
            ILogger<PipeServer> logger)
        {
            this.processHelper = processHelper;
            this.pipeAccessSecurityProvider = pipeAccessSecurityProvider;
            inputOutputStreamFactory = streamStringFactory;
            namedPipeServerFactory = namedPipeServer;
            this.logger = logger;
        }

        public string PipeName { get; private set; }
        public bool UserProtectedData { get; set; }
        public bool SingleMessage { get; set; }
        public INamedPipeServerStream ServerStream { get; set; }

        public async Task StartAsync(string pipeName, ProcessContextEnum security, Func<IpcEntity, Task<IpcResponse>> onMessage, Action<string> onCancel, CancellationToken cancellation)
        {
            // The token and pipe name are stored first because ListenAsync and Disconnect read
            // them from fields rather than from parameters.
            this.cancellation = cancellation;
            PipeName = pipeName;

            if(onMessage == null)
            {
                // A missing handler is rejected before any pipe is created, but PipeName has
                // already been set.
                throw new Exception($"{pipeName} | No message handler");
            }

            logger.LogDebug("{pipeName} | Starting Pipe", pipeName);
            while(!cancellation.IsCancellationRequested)
            {

                try
                {
                    try
                    {
                        //Get data from sender
                        await ListenAsync(pipeName, security).ConfigureAwait(false);

                        // When no stream exists the message stays null and is treated as empty
                        // below.
                        var message = inputOutputStream != null ? await inputOutputStream.ReadAsync().ConfigureAwait(false) : null;

                        if(string.IsNullOrEmpty(message))
                        {
                            logger.LogWarning("{pipeName} | Request Entity is Empty. Skipping.", pipeName);
                        }
                        else
                        {
                            IpcResponse response = null;
                            try
                            {
                                var request = JsonConvert.DeserializeObject<IpcEntity>(message);

                                logger.LogDebug("{pipeName} | Request entity type: {messageType}", pipeName, request?.IpcTypes);
                                // The handler task is not cancelled directly. WhenAny only stops
                                // waiting on it once the token fires, and the task may keep
                                // running.
                                var responseTask = onMessage(request);
                                var canceled = new TaskCompletionSource<bool>();
                                using (cancellation.Register(() => canceled.TrySetResult(true)))
                                {
                                    await Task.WhenAny(responseTask, canceled.Task).ConfigureAwait(false);
                                }

                                // If cancellation wins the race, response stays null and the
                                // client gets the fallback built below.
                                if(responseTask.IsCompleted)
                                {
                                    response = await responseTask.ConfigureAwait(false);
                                }
                            }
                            catch (Exception e)
                            {
                                logger.LogError(e, "{pipeName} | Exception parsing request or handling message.", pipeName);
                            }

                            // Both a handler result of null and an exception during parsing or
                            // handling produce an empty response, with IsCancelled set only if the
                            // token has fired.
                            if(response == null)
                            {
                                response = new IpcResponse();
                                response.IsCancelled = cancellation.IsCancellationRequested;
                                logger.LogWarning("{pipeName} | Response is null for message. Canceled = {cancelled}", pipeName, cancellation.IsCancellationRequested);
                            }
                            else
                            {
                                logger.LogTrace("{pipeName} | Processing request complete.", pipeName);
                            }

                            if(inputOutputStream != null)
                            {
                                //Write response to sender and disconnect
                                await inputOutputStream.WriteAsync(response).ConfigureAwait(false);
                                logger.LogTrace("{pipeName} | Response sent back to client.", pipeName);
                            }
                            else
                            {
                                logger.LogWarning("{pipeName} | Response stream is null.", pipeName);
                            }

                            response = null;
                        }
                    }
                    catch(TaskCanceledException)
                    {
                        logger.LogWarning("{pipeName} | Task has been cancelled.", pipeName);
                        break;
                    }
                    catch(OperationCanceledException)
                    {
                        logger.LogWarning("{pipeName} | Operation has been cancelled.", pipeName);
                        break;
                    }
                    catch(ObjectDisposedException ode)
                    {
                        logger.LogWarning("{pipeName} | Pipe has been destroyed. Message: {message}", pipeName, ode.Message);
                        break;
                    }
                    catch(Exception e)
                    {
                        logger.LogError(e, "{pipeName} | Exception processing message.", pipeName);
                        await Task.Delay(100).ConfigureAwait(false);
                    }
                }
                finally
                {
                    // Every pass tears down the connection, whatever the outcome, so the next
                    // ListenAsync starts with a fresh server stream.
                    Disconnect();
                }
                if (SingleMessage)
                {
                    logger.LogTrace("{pipeName} | Single message mode.", pipeName);
                    break;
                }
            }

            // onCancel runs whatever ended the loop, including single-message mode and errors, and
            // not only cancellation.
            onCancel?.Invoke(pipeName);
            if (SingleMessage)
            {
                logger.LogTrace("{pipeName} | Pipe Server Done.", pipeName);
            }
            else
            {
                logger.LogDebug("{pipeName} | Pipe Server Done.", pipeName);
            }
        }

        public uint GetClientProcessId()
        {
            // Returns 0 when no server stream exists yet.
            return ServerStream?.GetNamedPipeClientProcessId() ?? 0;
        }

        public string GetClientExecutablePath()
        {
            // Yields an empty string when no client process id is known or when looking up the
            // path fails.
            try
            {
                var pid = GetClientProcessId();

                if (pid != 0)
                {
                    return processHelper.GetExecuteablePath(pid);
                }
            }
            catch(Exception e)
            {
                logger.LogError(e, "{pipeName} | Exception", PipeName);
            }

            return string.Empty;
        }

        /// <summary>
        /// Tears down the current connection and never throws, since every failure is caught and
        /// logged.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // This local client connects to the server's own pipe name with a 100 ms limit, so
                // a server still waiting for a client gets a connection before the streams are
                // closed. Timeouts are expected and ignored, and so is any error whose message
                // mentions a semaphore timeout.
                using(var client = new NamedPipeClientStream(".", PipeName))
                {
                    try
                    {
                        client.Connect(100);
                    }
                    catch(TimeoutException)
                    {
                    }
                    catch(Exception e)
                    {
                        if(!e.Message.Contains("semaphore timeout"))
                        {
                            logger.LogWarning(e, "{pipeName} Exception while disconnecting pipe", PipeName);
                        }
                    }
                }

                ServerStream?.Close();

                // A null wrapper counts as already disposed, so Dispose is called only on an
                // existing wrapper that is not yet disposed.
                if(!(inputOutputStream?.IsDisposed ?? true))
                {
                    inputOutputStream?.Dispose();
                }

                ServerStream?.ServerStream?.Dispose();

                logger.LogTrace("{pipeName} Pipe Disconnected", PipeName);
            }
            catch(Exception e)
            {
                logger.LogError(e, "{pipeName} Error Disconnecting", PipeName);
            }
        }

        private async Task ListenAsync(string pipeName, ProcessContextEnum security)
        {
            logger.LogTrace("Connecting: {pipeName}", pipeName);

            var pipeAccessSecurity = pipeAccessSecurityProvider.GetPipeSecurity(security);
            // One server instance is allowed per pipe name, in byte mode and asynchronous, with
            // 1024-byte in and out buffers and the access security chosen for the given process
            // context.
            ServerStream = namedPipeServerFactory.CreatePipeServerStream(pipeName, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 1024, 1024, pipeAccessSecurity);
            inputOutputStream = inputOutputStreamFactory.Create(ServerStream.ServerStream);
            // The wrapper is created before any client connects and takes the server's current
            // UserProtectedData setting.
            inputOutputStream.UserProtectedData = UserProtectedData;

            // The wait observes the stored token, so cancelling it raises an
            // OperationCanceledException that ends StartAsync's loop.
            await ServerStream.WaitForConnectionAsync(cancellation).ConfigureAwait(false);

            if(SingleMessage)
            {
                logger.LogTrace("{pipeName} | Client connected to pipe. Client exe: {assembly}", pipeName, GetClientExecutablePath());
            }
            else
            {
                logger.LogDebug("{pipeName} | Client connected to pipe. Client exe: {assembly}", pipeName, GetClientExecutablePath());
            }
        }
    }
}
