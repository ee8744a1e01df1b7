/*
 * Runs the user-session IPC endpoint. StartAsync opens a named pipe server that sends every
 * incoming IpcEntity to MessageHandlerAsync. OnStartup registers that same handler for requests
 * relayed by the hub client, and also subscribes to the BadgeCount data, which shows or hides the
 * badge icon. MessageHandlerAsync handles stop and pipe-name requests itself and gets a handler
 * from the factory for every other type. A pipe-name request creates a child pipe with a fresh
 * GUID name for one follow-up message. The cancellation source passed to StartAsync is shared:
 * cancelling it stops the main pipe and every child pipe still waiting.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Pipes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.HandlerFactory;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business
{
    /// <summary>
    /// Manages handling incoming IPC communication.
    /// </summary>
    public class UserTaskHandler : IJalsaTro, IClientPlugin, IUserTaskHandler
    {
        /// <summary>
        /// Logger.
        /// </summary>
        private readonly ILogger<UserTaskHandler> logger;

        /// <summary>
        /// IPC handler factory.
        /// </summary>
        private readonly IResolveIpcHandler ipcHandlerFactory;

        /// <summary>
        /// Pipe server factory.
        /// </summary>
        private readonly IPipeServerFactory pipeServerFactory;

        /// <summary>
        /// IPC helper.
        /// </summary>
        private readonly IIpcHelper ipcHelper;

        /// <summary>
        /// Shows or hides the badge icon; only the BadgeCount data-change callback uses it.
        /// </summary>
        private readonly Handlers.IProcessIcon processIcon;

        /// <summary>
        /// Our cancellation token for when we want to stop.
        /// </summary>
        private CancellationTokenSource cancellation;

        /// <inheritdoc />
        public string Name { get; } = nameof(UserTaskHandler);

        /// <inheritdoc />
        public IClient Client { get; private set; }

        /// <summary>
        /// Constructor with a specific parameter to test.
        /// </summary>
        /// <param name="ipcHandlerFactory">IPC handler factory.</param>
        /// <param name="pipeServerFactory">pipe server implementation.</param>
        /// <param name="ipcHelper">IPC helper.</param>
        /// <param name="logger">Logger.</param>
        public UserTaskHandler(
            IResolveIpcHandler ipcHandlerFactory,
            IPipeServerFactory pipeServerFactory,
            IIpcHelper ipcHelper,
            Handlers.IProcessIcon processIcon,
            ILogger<UserTaskHandler> logger)
        {
            Enforce.NotNull(ipcHandlerFactory, nameof(ipcHandlerFactory));
            Enforce.NotNull(pipeServerFactory, nameof(pipeServerFactory));
            Enforce.NotNull(processIcon, nameof(processIcon));
            Enforce.NotNull(logger, nameof(logger));

            this.ipcHandlerFactory = ipcHandlerFactory;
            this.pipeServerFactory = pipeServerFactory;
            this.ipcHelper = ipcHelper;
            this.processIcon = processIcon;
            this.logger = logger;
        }

        /// <summary>
        /// Start the plugin.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <returns>Task.</returns>
        public async Task OnStartup(IClient client)
        {
            Client = client;

            // Requests the hub sends under the name JalsaTroProcessor take the same path as
            // pipe messages, through the IPC helper and MessageHandlerAsync.
            await client
                .RegisterRequestHandlerAsync(this, CommonConstants.IpcServerName, HandleHubIpcRequestAsync)
                .ConfigureAwait(false);

            // Subscribes to the int value BadgeCount in the HubConfigurations cache, so each
            // change calls HandleHubDotDataAsync with the new count.
            await client
                .RegisterDataChangedHandlerAsync<int>(this, HandleHubDotDataAsync, "HubConfigurations", "BadgeCount")
                .ConfigureAwait(false);
        }

        /// <summary>
        ///  Entry point for IPC communication
        /// </summary>
        /// <param name="cancellation"> Cancellation token source</param>
        /// <returns> Async task </returns>
        public async Task StartAsync(
            CancellationTokenSource cancellation)
        {
            // Stored before the server starts because the stop request and every child pipe read
            // this field, so messages that need it must arrive after StartAsync has run.
            this.cancellation = cancellation;
            logger.LogInformation($"Starting User Ipc server.");
            var userPipeServer = pipeServerFactory.GetPipeServer();
            await userPipeServer.StartAsync(CommonConstants.IpcServerName, ProcessContextEnum.User, MessageHandlerAsync, null, this.cancellation.Token).ConfigureAwait(false);
        }

        /// <summary>
        /// Process message through hub service.
        /// </summary>
        /// <param name="hubMessage">Hub message to be processed.</param>
        /// <returns> Hub response. </returns>
        public async Task<HubResponse> HandleHubIpcRequestAsync(HubMessage hubMessage)
        {
            // The helper gets MessageHandlerAsync as its callback, so hub requests get the same
            // dispatch, logging and exception handling as pipe messages.
            return await ipcHelper.HandleHubIpcRequestAsync<UserTaskHandler>(hubMessage, MessageHandlerAsync).ConfigureAwait(false);
        }

        public Task HandleHubDotDataAsync(string messageId, string cacheName, string dataName, string dataHash, int data)
        {
            logger.LogInformation("Handling Hub dot. Current badge count is {count}", data);
            // Any count above zero shows the icon, and zero or a negative count hides it; for
            // example, 3 shows it and 0 removes it.
            processIcon.DisplayIcon(data > 0);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Handle the message the we received on our pipe.
        /// </summary>
        /// <param name="inputEntity">Message IPC entity.</param>
        /// <returns>Task.</returns>
        private async Task<IpcResponse> MessageHandlerAsync(IpcEntity inputEntity)
        {
            // Times the request for the log line in the finally block, which runs on every return
            // path, including the null and exception cases.
            var timer = new Stopwatch();
            timer.Start();

            try
            {
                if (inputEntity == null)
                {
                    logger.LogError("Request Object is null, Cannot process request.");
                    // A null entity still gets a response object with an explanatory text instead
                    // of an exception.
                    return new IpcResponse() { Response = "Request Object was null, could not process the request." };
                }

                logger.LogInformation("Handling message: {messageType}", inputEntity.IpcTypes);
                switch (inputEntity.IpcTypes)
                {
                    case IpcTypes.StopUserProcessTrigger:

                        // We were asked to stop this so go ahead and cancel it. Don't wait on this because we
                        // will never be able to respond since we're doing the cancel.
                        cancellation.Cancel();
                        return new IpcResponse();

                    case IpcTypes.ProcessPipeName:
                        // Handled here and not by the factory because it needs this instance's
                        // pipe factory and cancellation source.
                        return ProcessPipeNameRequest();

                    default:
                        return await HandleMessageAsync(inputEntity).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception handling request.");
                // Any failure in a handler becomes an empty response, so the pipe server always
                // gets an IpcResponse back.
                return new IpcResponse();
            }
            finally
            {
                // Elapsed milliseconds are shown as seconds with three decimals, so 1234 ms
                // becomes 1.234; the null-conditional keeps this working when the entity was null.
                logger.LogInformation("{handlerType} Done processing message: {messageType} in {elapsed}", nameof(UserTaskHandler), inputEntity?.IpcTypes, $"{(timer.ElapsedMilliseconds / 1000f):0.000}");
            }
        }

        /// <summary>
        /// Create a child pipe and spin off a task to wait on that pipe for another message.
        ///
        /// This is to allow asynchronous execution, but allow us to communicate back on the same channel.
        /// </summary>
        /// <returns>Pipe name.</returns>
        private IpcResponse ProcessPipeNameRequest()
        {
            string pipeName;

            try
            {
                // A new GUID string gives each request its own pipe name, so two callers never
                // share a child pipe.
                pipeName = Guid.NewGuid().ToString();

                // Spin off a task to go and wait on this new pipe. Don't wait for it because we
                // want to return the response to our caller immediately so they can connect.
                Task.Run(async () =>
                {
                    await ListenOnChildPipeAsync(pipeName).ConfigureAwait(false);
                }).Forget();

                // The name is returned without waiting for the listener task started above.
                return new IpcResponse() { Response = pipeName };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to create child pipe");
            }

            // Reached only when creating the name or starting the task threw, so the response
            // carries no pipe name.
            return new IpcResponse();
        }

        /// <summary>
        /// Open an IPC channel and listen for another message. Process that message and then return.
        /// </summary>
        /// <param name="pipeName">Pipe name.</param>
        /// <returns>Task.</returns>
        private async Task ListenOnChildPipeAsync(string pipeName)
        {
            try
            {
                var pipeServer = pipeServerFactory.GetPipeServerForSingleMessage();

                // This is a child pipe, so it's not going to be cancelled explicitly. So
                // create a timeout token for the communication so that we don't wait on this forever.
                // However, we want to also observe the parent cancellation so pass both in.
                using var combinedToken = new CancellationTokenSource(TimeSpan.FromMinutes(5));

                // Passing parent cancellation on to the timeout source means that stopping the
                // process also ends child pipes; if the parent is already cancelled, Register runs
                // the callback at once.
                using var parentRegistration = cancellation.Token.Register(() =>
                {
                    try
                    {
                        // An exception from a registered callback would surface from the parent's
                        // Cancel call, so it is logged here instead.
                        combinedToken.Cancel();
                    }
                    catch (Exception ex)
                    {
                        this.logger.LogError(ex, "Failed to cancel on token source");
                    }
                });

                // Child messages also go through MessageHandlerAsync, so a child pipe can itself
                // receive a pipe-name or stop request.
                await pipeServer.StartAsync(pipeName, ProcessContextEnum.User, MessageHandlerAsync, null, combinedToken.Token).ConfigureAwait(false);

                // Once the server returns, this tells whether it ended through the five-minute
                // timeout or the parent stop.
                if (combinedToken.IsCancellationRequested)
                {
                    logger.LogInformation("Cancellation has been requested on the pipe.");
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, since nothing awaits this task.
                logger.LogError(ex, "Error on child pipe communication - {pipeName}", pipeName);
            }
        }

        /// <summary>
        /// Handle the message and determine how to propagate it.
        /// </summary>
        /// <param name="inputEntity">Input entity.</param>
        /// <returns>Response.</returns>
        private async Task<IpcResponse> HandleMessageAsync(IpcEntity inputEntity)
        {
            logger.LogDebug("Message type :{messageType} ", inputEntity.IpcTypes);
            IpcResponse response;

            // Async handlers come first: if the factory has both kinds for a type, only the async
            // one runs.
            var handler = ipcHandlerFactory.GetAsyncHandler(inputEntity.IpcTypes);
            if (handler != null)
            {
                response = await handler.ProcessRequestAsync(inputEntity).ConfigureAwait(false);
            }
            else
            {
                var syncHandler = ipcHandlerFactory.GetHandler(inputEntity.IpcTypes);
                if (syncHandler != null)
                {
                    response = syncHandler.ProcessRequest(inputEntity);
                }
                else
                {
                    logger.LogError("Handler not found for message type :{messageType} ", inputEntity.IpcTypes);
                    // An unknown type gets an empty response, not an error, back to the caller.
                    response = new IpcResponse();
                }
            }

            logger.LogDebug("Processing request complete.");
            return response;
        }
    }
}
