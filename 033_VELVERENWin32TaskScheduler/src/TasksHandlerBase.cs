/*
 * Provides the common message-dispatch core for task handlers that listen on a named pipe and
 * receive hub IPC requests. On the agent Startup event, Start opens the pipe named by PipeName
 * under a token linked to the scheduler's cancellation, and Service_Stopping cancels that token.
 * Every request, whether from the pipe or from HandleHubIpcRequestAsync, goes through
 * ProcessRequestAsync. It tries ProcessRequestHookAsync, then ProcessRequestCommonAsync, then each
 * OnMessageAsync subscriber in order, and stops at the first non-null response. Failures are
 * logged, and a non-null request that nothing answers still gets a "Success" response.
 */
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;
using VELVEREN.Win32.Utilities.Pipes;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using System.Threading;
using VELVEREN.Win32.Agent.Entity.Ipc;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace VELVEREN.Win32.TaskScheduler
{
    /// <summary>
    /// T appears as the logger category, as the generic argument to the hub IPC helper, and as the
    /// handler name in log lines.
    /// </summary>
    public abstract class TasksHandlerBase<T>: Win32AgentEventSubscriberBase
    {
        private readonly IIpcHelper ipcHelper;

        protected TasksHandlerBase(IWin32TaskScheduler taskScheduler
                    , IPipeServer pipeServer
                    , IHelper helper
                    , IIpcHelper iocHelper
                    , ILogger<T> logger
                    ) : base(taskScheduler)
        {
            PipeServer = pipeServer;
            Helper = helper;
            ipcHelper = iocHelper;
            Logger = logger;
        }

        public abstract string PipeName { get; }
        protected abstract ProcessContextEnum ProcessContext { get; }
        /// <summary>
        /// Created by Start and null until then; while it is null, subscribers receive
        /// CancellationToken.None.
        /// </summary>
        public CancellationTokenSource CancellationSource { get; set; }
        /// <summary>
        /// Subscribers are tried one at a time; a subscriber returns null to pass the message on to
        /// the next one.
        /// </summary>
        public event Func<IpcEntity ,CancellationToken, Task<IpcResponse>> OnMessageAsync;

        public Task<HubResponse> HandleHubIpcRequestAsync(HubMessage hubMessage)
        {
            // Hub messages are handed to the IPC helper together with ProcessRequestAsync, so they
            // follow the same dispatch order as pipe messages.
            return ipcHelper.HandleHubIpcRequestAsync<T>(hubMessage, ProcessRequestAsync);
        }

        /// <summary>
        /// A null entity returns null at once, before the try block, so no completion time is
        /// logged for it. Otherwise the first non-null result from the hook, the common stage or a
        /// subscriber is returned.
        /// </summary>
        public async Task<IpcResponse> ProcessRequestAsync(IpcEntity inputEntity)
        {
            DateTime startTime = DateTime.UtcNow;
            if (inputEntity == null)
            {
                Logger.LogError("{handlerType} Message is null", typeof(T).Name);
                return null;
            }
            try
            {
                Logger.LogInformation("{handlerType} Processing message: {messageType}", typeof(T).Name, GetMessageName(inputEntity));

                var response = await ProcessRequestHookAsync(inputEntity).ConfigureAwait(false);
                if (response != null)
                {
                    return response;
                }

                response = await ProcessRequestCommonAsync(inputEntity).ConfigureAwait(false);
                if (response != null)
                {
                    return response;
                }

                // With no subscribers the message counts as handled and gets the same "Success"
                // payload as the fallback at the end.
                if (OnMessageAsync == null)
                {

                    Logger.LogError("{handlerType} OnMessageAsync is null. message: {messageType}", typeof(T).Name, GetMessageName(inputEntity));
                    return new IpcResponse { Response = "Success" };
                }

                var invocations = OnMessageAsync?.GetInvocationList();

                if (invocations == null || invocations.Length == 0)
                {
                    Logger.LogInformation("{handlerType} No handlers registered for message: {messageType}", typeof(T).Name, GetMessageName(inputEntity));
                    return new IpcResponse { Response = "Success" };
                }

                foreach (var invocation in invocations)
                {
                    if (invocation != null)
                    {
                        var methodInfo = invocation?.Method;
                        try
                        {
                            Logger.LogDebug("Sending message to handler: {handlerType} Message: {messageType}, Handled by: {handlerName}, Method: {method}"
                                    , typeof(T).Name
                                    , GetMessageName(inputEntity)
                                    , methodInfo.DeclaringType.Name
                                    , methodInfo.Name
                                    );
                            // The token comes from the source created by Start, or is None before
                            // Start. A subscriber that throws synchronously surfaces here wrapped
                            // in TargetInvocationException. Either way the exception is caught
                            // below and the next subscriber is tried.
                            response = await ((Task<IpcResponse>)invocation?.DynamicInvoke(inputEntity, CancellationSource?.Token ?? CancellationToken.None)).ConfigureAwait(false);
                            if (response != null)
                            {
                                Logger.LogDebug("{handlerType} Handled message: {messageType} to: {handlerName}, Method: {methodName}"
                                            , typeof(T).Name
                                            , GetMessageName(inputEntity)
                                            , methodInfo.DeclaringType.Name
                                            , methodInfo.Name
                                            );
                                return response;
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex, "{handlerType} Exception handling message: {messageType} to: {handlerName}, Method: {methodName}"
                                    , typeof(T).Name
                                    , GetMessageName(inputEntity)
                                    , methodInfo.DeclaringType.Name
                                    , methodInfo.Name
                                    );
                        }
                    }
                    else
                    {
                        Logger.LogError("Delegate Handler was null : {handlerType} {messageType}", typeof(T).Name, GetMessageName(inputEntity));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "{handlerType} Exception handling message: {messageType}"
                        , typeof(T).Name
                        , GetMessageName(inputEntity));
            }
            finally
            {
                // Elapsed time is logged in seconds with three decimals; for example, 1500 ms
                // gives "1.500".
                Logger.LogDebug("{handlerType} Done processing message: {messageType} in {elapsed}"
                        , typeof(T).Name
                        , GetMessageName(inputEntity)
                        , String.Format("{0:0.000}", (DateTime.UtcNow - startTime).TotalMilliseconds / 1000));
            }
            //if an unhandled message is received, we will not terminate the process so that the system can continue to run.
            return new IpcResponse { Response = "Success" };
        }

        protected string GetMessageName(IpcEntity message)
        {
            if (message == null)
            {
                return null;
            }

            // Log requests are told apart by their string payload, giving names such as
            // "Log_Request.DeviceStatusForTroubleshooting"; a non-string payload gives a name
            // ending in a bare dot.
            if (message.IpcTypes == IpcTypes.Log_Request)
            {
                return $"{message.IpcTypes}.{message.RequestObject as string}";
            }

            return $"{message.IpcTypes}";
        }

        /// <summary>
        /// Returns as soon as the pipe task is queued. The pipe runs in the background until its
        /// token is cancelled, and any exception from it is only logged as a warning.
        /// </summary>
        protected virtual void Start()
        {
            Logger.LogInformation("{handlerType} Starting.", typeof(T).Name);
            // Linking to TaskScheduler.Cancellation stops the pipe when the scheduler cancels, as
            // well as when Service_Stopping cancels this source directly.
            CancellationSource = CancellationTokenSource.CreateLinkedTokenSource(new[] { TaskScheduler.Cancellation });
            Task.Run(async () =>
            {
                try
                {
                    Logger.LogInformation("{handlerType} Started.", typeof(T).Name);
                    // PipeServer_OnCancel is passed as the pipe's cancel callback, so an override
                    // in a derived class takes effect here.
                    await PipeServer.StartAsync(PipeName, ProcessContext, ProcessRequestAsync, PipeServer_OnCancel, CancellationSource.Token).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Logger.LogWarning(ex, "Exception");
                }
            }).Forget();
        }


        /// <summary>
        /// Standard Ipc handling not dependent upon a feature
        /// </summary>
        protected virtual Task<IpcResponse> ProcessRequestHookAsync(IpcEntity inputEntity)
        {
            // Null means not handled, so ProcessRequestAsync moves on to
            // ProcessRequestCommonAsync.
            return Task.FromResult<IpcResponse>(null);
        }


        /// <summary>
        /// Standard Ipc handling not dependent upon a feature
        /// </summary>
        protected virtual Task<IpcResponse> ProcessRequestCommonAsync(IpcEntity inputEntity)
        {
            return Task.FromResult<IpcResponse>(null);
        }

        /// <summary>
        /// By default nothing happens when the main pipe is cancelled.
        /// </summary>
        protected virtual void PipeServer_OnCancel(string pipeName)
        {
        }

        /// <summary>
        /// Other agent events are ignored. A stop event that arrives before Startup finds
        /// CancellationSource null and does nothing.
        /// </summary>
        protected override Task OnWin32AgentEventAsync(Win32AgentContext agentContext)
        {
            switch (agentContext.Event)
            {
                case Utilities.Win32AgentEvent.Startup:
                    Start();
                    break;
                case Utilities.Win32AgentEvent.Service_Stopping:
                    CancellationSource?.Cancel();
                    break;
            }
            return Task.CompletedTask;
        }


        protected IPipeServer PipeServer { get; } 
        protected IHelper Helper { get; } 
        protected ILogger<T> Logger { get; }
    }
}
