/*
 * Adds the core-process request handling shared by system task handlers on top of the generic
 * dispatch in TasksHandlerBase. ProcessRequestCommonAsync answers a fixed set of IPC types on the
 * main pipe. For anything else it returns null, so the base class falls through to its registered
 * handlers. A RequestProcessChildIpc request starts a separate single-message pipe server under a
 * fresh GUID name, and its messages go through OnFeatureMessageAsync back into the same
 * ProcessRequestAsync pipeline. Each child listener stops after the five-minute timeout, or when
 * the main pipe reports cancellation through PipeServer_OnCancel, which cancels the shared
 * childPipeCancellation source.
 */
using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.AgentSettingsTracker;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.Pipes;
using VELVEREN.Win32.Utilities.ProxyHelper;
using Core.Business;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Common.Extensions;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting;

namespace VELVEREN.Win32.TaskScheduler
{
    /// <summary>
    /// Combines the base pipe dispatch with the services its common IPC cases need; T flows to the
    /// logger and to the base class unchanged.
    /// </summary>
    public abstract class SystemTasksHandlerBase<T> : TasksHandlerBase<T>, IIpcMessageProvider
    {
        /// <summary>
        /// Only taskScheduler, pipeServer, helper, ipcHelper and logger go to the base; the rest
        /// are kept here for the common cases and exposed to derived handlers through the protected
        /// properties.
        /// </summary>
        protected SystemTasksHandlerBase(IWin32TaskScheduler taskScheduler
                    , IPipeServer pipeServer
                    , IServiceProvider serviceProvider
                    , IUnifiedHelper unifiedHelper
                    , IUnifiedHandler unifiedHandler
                    , IHelper helper
                    , IIpcHelper ipcHelper
                    , IProxyHelper proxyHelper
                    , IFeatureHelper featureHelper
                    , IHandleCommunicationSetting communicationSettingHandler
                    , IAgentSettingBusiness agentSettingBusiness
                    , IProvideHubServiceTenantInfo hubServiceTenantInfo
                    , ITimerTask timerTask
                    , ILogger<T> logger) : base(taskScheduler, pipeServer, helper, ipcHelper, logger)
        {
            ServiceProvider = serviceProvider;
            UnifiedHelper = unifiedHelper;
            UnifiedHandler = unifiedHandler;
            ProxyHelper = proxyHelper;
            FeatureHelper = featureHelper;
            this.communicationSettingHandler = communicationSettingHandler;
            this.agentSettingBusiness = agentSettingBusiness;
            this.hubServiceTenantInfo = hubServiceTenantInfo;
            TimerTask = timerTask;
        }

        public override string PipeName => "TaskSchedulerIpcProcessor";
        protected override ProcessContextEnum ProcessContext => ProcessContextEnum.Core;

        /// <summary>
        /// Runs after ProcessRequestHookAsync has returned null. Returning a response ends
        /// dispatch. Returning null lets ProcessRequestAsync pass the entity on to the
        /// OnMessageAsync subscribers; that happens for unlisted types, a null entity, or a
        /// Log_Request other than the troubleshooting one.
        /// </summary>
        protected override async Task<IpcResponse> ProcessRequestCommonAsync(IpcEntity inputEntity)
        {
            switch (inputEntity?.IpcTypes)
            {
                case IpcTypes.GetFeatureScopeStatus:
                    // The request object is turned into a string feature key, and the false
                    // argument is passed as is to the feature lookup.
                    var response = FeatureHelper.GetFeatureKeyValue(inputEntity.RequestObject.ToString(), false);
                    return new IpcResponse { Response = response };

                case IpcTypes.UpdateHubCommunicationSetting:
                    Logger.LogInformation("Received hub Communication Setting request.");
                    // The client process id of the main pipe is handed to the setting handler
                    // along with the entity, and the handler's result becomes the response
                    // payload.
                    return new IpcResponse()
                    {
                        Response = await communicationSettingHandler.UpdateCommunicationSettingAsync(inputEntity, PipeServer.GetClientProcessId()).ConfigureAwait(false),
                    };

                case IpcTypes.AgentSettingsChanged:
                    // The settings snapshot arrives as JSON text. A payload that deserializes to
                    // null is skipped, and either way an empty response is returned, so dispatch
                    // stops here.
                    var snapshot = JsonConvert.DeserializeObject<AgentSettingsSnapShot>(inputEntity.RequestObject.ToString());
                    if (snapshot != null)
                    {
                        await AgentSettingChangedObserver.Instance.ProcessAgentSettingChangedAsync(snapshot).ConfigureAwait(false);
                    }

                    return new IpcResponse();

                case IpcTypes.RequestProcessChildIpc:
                    // The caller gets back the generated pipe name, or null if starting the
                    // listener threw, and uses that name for its own exchange.
                    var id = CreateAndStartNewPipeServer();
                    return new IpcResponse { Response = id };

                case IpcTypes.Log_Request:
                    var requestString = inputEntity.RequestObject.ToString();
                    // Only this exact string is answered here; any other log request falls out of
                    // the switch and reaches the registered handlers.
                    if (requestString == "DeviceStatusForTroubleshooting")
                    {
                        return new IpcResponse
                        {
                            Response = await GetAgentStatusAsync().ConfigureAwait(false),
                        };
                    }

                    break;
            }
            return null;
        }

        /// <summary>
        /// Returns the new pipe name as soon as the listener task is queued, so the pipe may not
        /// yet be listening when the caller receives the name.
        /// </summary>
        protected string CreateAndStartNewPipeServer()
        {
            try
            {
                var id = Guid.NewGuid().ToString();
                // The listener runs in the background and is not awaited; its failures are logged
                // inside ListenOnChildPipeAsync and do not surface here.
                Task.Run(async () => await ListenOnChildPipeAsync(id).ConfigureAwait(false)).Forget();
                return id;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to create child pipe.");
            }
            return null;
        }

        protected async Task ListenOnChildPipeAsync(string pipeName)
        {
            // The child server is taken from the container and set to single-message mode before
            // it is started.
            var childPipeServer = ServiceProviderHandle.ServiceProvider.GetService<IPipeServer>();
            childPipeServer.SingleMessage = true;
            try
            {
                // The listener token fires when the timeout field elapses, or earlier when
                // childPipeCancellation is cancelled through the registration below. Disposing
                // both at method exit releases the timer and unhooks the callback.
                using var pipeListenerCancellationSource = new CancellationTokenSource(timeout);
                using var childPipeRegistration = childPipeCancellation.Token.Register(() =>
                {
                    try
                    {
                        pipeListenerCancellationSource.Cancel();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex, "Failed to cancel on token source");
                    }
                });

                var cancellationToken = pipeListenerCancellationSource.Token;

                // Child pipes run in the UI process context and route every message through
                // OnFeatureMessageAsync; no cancel callback is given for them.
                await childPipeServer.StartAsync(pipeName, ProcessContextEnum.UI, OnFeatureMessageAsync, null, cancellationToken).ConfigureAwait(false);

                // Only the cancelled case is logged; a normal end of the listener also returns
                // without further work.
                if (cancellationToken.IsCancellationRequested)
                {
                    Logger.LogInformation("Cancellation has been requested on the pipe.");
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Error on child pipe communication - {pipeName}", pipeName);
            }
        }

        /// <summary>
        /// Called by the main pipe server when it is cancelled; it cancels the source that every
        /// waiting child listener is registered on.
        /// </summary>
        protected override void PipeServer_OnCancel(string pipeName)
        {
            childPipeCancellation.Cancel();
        }

        /// <summary>
        /// A null entity gets a response carrying an error text instead of the null that
        /// ProcessRequestAsync would return, so the child pipe client still receives an answer.
        /// </summary>
        private async Task<IpcResponse> OnFeatureMessageAsync(IpcEntity inputEntity)
        {
            var response = new IpcResponse();
            if (inputEntity == null)
            {
                Logger.LogError("Request Object is null, Cannot process request.");
                response.Response = "Request Object was null, could not process the request.";
                return response;
            }

            Logger.LogDebug("Message type :{messageType} ", inputEntity.IpcTypes);
            response = await ProcessRequestAsync(inputEntity).ConfigureAwait(false);
            Logger.LogDebug("Processing request complete.");

            return response;
        }

        /// <summary>
        /// Builds the troubleshooting status from three sources: the stored image-scenario setting,
        /// the agent-initialized flag and the tenant URL from the database. Any exception from them
        /// is logged and null is returned, and that null becomes the response payload.
        /// </summary>
        private async Task<AgentStatus> GetAgentStatusAsync()
        {
            try
            {
                var setting = await agentSettingBusiness.GetSettingsAsync("isWindows8ImageScenario").ConfigureAwait(false);
                // IsSet yields a nullable bool here; IsImageMode is true only when it returns
                // true, so a null result counts as false.
                var isImageCaseSelected = Convert.ToString(setting?.Value)?.IsSet();
                return new AgentStatus
                {
                    AgentInitialized = await UnifiedHelper.GetAgentInitializedAsync().ConfigureAwait(false),
                    IsImageMode = isImageCaseSelected.HasValue && isImageCaseSelected.Value,
                    TenantUrl = await hubServiceTenantInfo.GetTenantUrlFromDBAsync().ConfigureAwait(false),
                };
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to get Agent Status");
            }

            return null;
        }

        #region Fields

        /// <summary>
        /// A single source for the lifetime of the handler, shared by all child listeners through
        /// their token registrations.
        /// </summary>
        private readonly CancellationTokenSource childPipeCancellation = new CancellationTokenSource();
        /// <summary>
        /// How long a child pipe listens before its listener token is cancelled.
        /// </summary>
        private System.TimeSpan timeout = TimeSpan.FromMinutes(5);
        private readonly IHandleCommunicationSetting communicationSettingHandler;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IProvideHubServiceTenantInfo hubServiceTenantInfo;

        #endregion Fields

        #region Properties

        protected ITimerTask TimerTask { get; }

        protected IProxyHelper ProxyHelper { get; }

        protected IServiceProvider ServiceProvider { get; }

        protected IUnifiedHelper UnifiedHelper { get; }

        protected IUnifiedHandler UnifiedHandler { get; }

        protected IFeatureHelper FeatureHelper { get; }

        #endregion Properties
    }
}
