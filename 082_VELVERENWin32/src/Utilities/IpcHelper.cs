/*
 * Routes IPC requests from this agent to a helper process in the logged-on user's session,
 * starting that process when needed, and to system-side processors reached by pipe name.
 * DelegateToIpc and the registry wrappers first run a check-and-start step guarded by one
 * semaphore, then hand the entity to GetResponseFromIpcServer. That method either sends over a
 * fixed pipe directly or first asks the server for the real pipe name and sends the entity there,
 * and the async path tries the hub communication channel before any pipe. The cached ipcProcess
 * field and the lazily resolved HandleCommunication and Helper dependencies are the shared state.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Failures reach callers in two shapes: null when no process or pipe name is available, and an
    /// IpcResponse with IsCancelled set when a pipe send throws a timeout, cancellation or other
    /// exception.
    /// </summary>
    public class IpcHelper : IIpcHelper
    {
        /// <summary>
        /// Connect timeout for pipe sends, converted to milliseconds at each call: 45 * 1000 =
        /// 45000.
        /// </summary>
        private const int ConnectTimeoutSeconds = 45;
        private readonly IProcessHelper processHelper;
        private readonly ILogger<IpcHelper> logger;
        /// <summary>
        /// Last known helper process. IsIpcRunning reuses it while it is alive and replaces it
        /// after a name lookup, and a successful start replaces it with the launched process.
        /// </summary>
        private System.Diagnostics.Process ipcProcess;
        private readonly IIpcHelperLite ipcHelperLite;
        private IHandleCommunication handleCommunication;
        /// <summary>
        /// Single-permit gate shared by the sync and async check-and-start methods, so two
        /// concurrent callers cannot both find the helper missing and each launch a copy.
        /// </summary>
        private readonly SemaphoreSlim ipcStartSync = new SemaphoreSlim(1, 1);
        private IHelper helper;
        public IpcHelper(IProcessHelper processHelper, IIpcHelperLite ipcHelperLite, ILogger<IpcHelper> logger)
        {
            this.processHelper = processHelper;
            this.ipcHelperLite = ipcHelperLite;
            this.logger = logger;
        }

        public IHandleCommunication HandleCommunication
        {
            get
            {
                if (handleCommunication == null)
                {
                    // Resolved from the static service provider on first read unless a value was
                    // assigned. If the service is not registered, GetService returns null and the
                    // lookup repeats on the next read.
                    handleCommunication = ServiceProviderHandle.ServiceProvider.GetService<IHandleCommunication>();
                }
                return handleCommunication;
            }

            set
            {
                handleCommunication = value;
            }
        }
        public IHelper Helper
        {
            get
            {
                if (helper == null)
                {
                    // Same lazy resolution as HandleCommunication; the logon check and the
                    // executable path both come from this object.
                    helper = ServiceProviderHandle.ServiceProvider.GetService<IHelper>();
                }
                return helper;
            }

            set
            {
                helper = value;
            }
        }
        public IIpcHelperLite IpcHelperLite { get => ipcHelperLite; }


        public IpcResponse DelegateToIpc(IpcEntity ipcEntity)
        {
            // Returns null without sending when the helper is not running and cannot be started,
            // including when no user is logged on. Otherwise it sends to JalsaTroProcessor, which
            // GetResponseFromIpcServer treats as the pipe to ask for the real destination.
            if (CheckAndStartIpc())
            {
                return GetResponseFromIpcServer("JalsaTroProcessor", ipcEntity);
            }

            logger.LogWarning("IPC User Process could not start.");
            return null;
        }

        public async Task<IpcResponse> DelegateToIpcAsync(IpcEntity ipcEntity)
        {
            // Async twin of DelegateToIpc. Unlike the sync path, it may deliver the entity over
            // the hub channel before falling back to pipes.
            if (await CheckAndStartIpcAsync().ConfigureAwait(false))
            {
                return await GetResponseFromIpcServerAsync("JalsaTroProcessor", ipcEntity).ConfigureAwait(false);
            }

            logger.LogWarning("IPC User Process could not start.");
            return null;
        }

        public bool CheckAndStartIpc()
        {
            // Blocks the calling thread until any other check-and-start, sync or async, has
            // released the gate.
            ipcStartSync.Wait();
            try
            {
                if (!IsIpcRunning())
                {
                    // The helper is launched into the user's session, so with no logged-on user it
                    // returns false without trying to start it.
                    if (!Helper.IsLoggedOn())
                    {
                        logger.LogWarning("Process-start-suspended: No Active User session");
                        return false;
                    }
                    logger.LogInformation("IPC User Process is not running. Trying to start the process");
                    return StartUserIpcProcess();
                }

                logger.LogDebug("Ipc User Process is running.");
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from IsIpcRunning or Helper, is logged and reported
                // as false. The finally block still releases the semaphore, so later callers are
                // not left waiting.
                logger.LogError(ex, "Exception");
                return false;
            }
            finally
            {
                ipcStartSync.Release();
            }
        }

        public async Task<bool> CheckAndStartIpcAsync()
        {
            // Waits without blocking a thread. The steps match CheckAndStartIpc, except that the
            // start awaits the unelevated fallback.
            await ipcStartSync.WaitAsync().ConfigureAwait(false);
            try
            {
                if (!IsIpcRunning())
                {
                    if (!Helper.IsLoggedOn())
                    {
                        logger.LogWarning("Process-start-suspended: No Active User session");
                        return false;
                    }
                    logger.LogInformation("IPC User Process is not running. Trying to start the process");
                    return await StartUserIpcProcessAsync().ConfigureAwait(false);
                }

                logger.LogDebug("Ipc User Process is running.");
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return false;
            }
            finally
            {
                ipcStartSync.Release();
            }
        }

        public bool IsIpcRunning()
        {
            // Checks the cached process first so the usual case needs no process lookup.
            if (ipcProcess != null && !processHelper.HasExited(ipcProcess))
            {
                return true;
            }

            // On a miss, the first process named JalsaTro is cached, whether or not this class
            // started it. A null result from GetProcessesByName leaves ipcProcess null, and the
            // method reports false.
            ipcProcess = processHelper.GetProcessesByName("JalsaTro", false)?.FirstOrDefault();
            return ipcProcess != null && !processHelper.HasExited(ipcProcess);
        }

        public async Task<string> GetValueFromHkcuRegistryAsync(string subkeyGeneral, string key)
        {
            try
            {
                // Asks the helper to read a value from the current user's registry hive.
                IpcRegistryObject ipcRegistryObject = new IpcRegistryObject
                {
                    OperationType = IpcRegistryOperationType.Read,
                    SubkeyGeneral = subkeyGeneral,
                    Key = key,
                };
                IpcResponse response =
                    await DelegateToIpcAsync(new IpcEntity() { IpcTypes = IpcTypes.RegistryOperation, RequestObject = ipcRegistryObject }).ConfigureAwait(false);
                // A null response short-circuits the whole chain and returns null. A response
                // whose Response is null makes ToString throw, and the catch then returns an empty
                // string.
                return response?.Response.ToString();

            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return string.Empty;
            }
        }

        public async Task<bool> DeleteKeyFromHkcuRegistryAsync(string subkeyGeneral, string key)
        {
            try
            {
                IpcRegistryObject ipcRegistryObject = new IpcRegistryObject
                {
                    OperationType = IpcRegistryOperationType.Delete,
                    SubkeyGeneral = subkeyGeneral,
                    Key = key,
                };
                IpcResponse response =
                await DelegateToIpcAsync(new IpcEntity() { IpcTypes = IpcTypes.RegistryOperation, RequestObject = ipcRegistryObject }).ConfigureAwait(false);
                // Unboxes Response to bool. A null response or a non-bool payload throws, and the
                // catch turns that into false.
                return (bool)response?.Response;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return false;
            }
        }

        public async Task<bool> UpdateRegistryKeyForHkcuAsync(string subKeyGeneral, string key, string value, RegistryValueKind type)
        {
            try
            {
                IpcRegistryObject ipcRegistryObject = new IpcRegistryObject
                {
                    OperationType = IpcRegistryOperationType.WriteCreateKey,
                    SubkeyGeneral = subKeyGeneral,
                    Key = key,
                    Value = value,
                    Type = type
                };
                IpcResponse writeResponse =
                    await DelegateToIpcAsync(new IpcEntity() { IpcTypes = IpcTypes.RegistryOperation, RequestObject = ipcRegistryObject }).ConfigureAwait(false);

                // Success means the helper answered with the text Success in any casing. A null
                // response, a null payload or any other text all fail the != true test, so the
                // method logs and returns false.
                if (writeResponse?.Response?.ToString().Equals("Success", System.StringComparison.OrdinalIgnoreCase) != true)
                {
                    logger.LogError("Updating Registry Failed. Reason : {response}", writeResponse?.Response);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return false;
            }
        }

        public async Task<HubResponse> HandleHubIpcRequestAsync<T>(HubMessage hubMessage, Func<IpcEntity, Task<IpcResponse>> handler)
        {
            try
            {
                // T is used only to label log entries.
                logger.LogInformation("{handlerType} Received Ipc request message: name: {name}, id: {id}", typeof(T).Name, hubMessage.Name, hubMessage.Id);
                // Deserializes the request from the hub content. A failure here is caught below
                // and answered with BadRequest.
                var request = hubMessage.Content.ExtractValue<IpcEntity>();
                var result = await handler(request).ConfigureAwait(false);

                if (result == null)
                {
                    // A null result is turned into an exception, so the catch below produces a
                    // BadRequest with no content.
                    throw new ArgumentNullException(typeof(T).Name + " Ipc response is null");
                }

                var response = new HubResponse
                {
                    Content = Helpers.ToHubData(result)
                };

                // IsCancelled is checked before IsFailed, so a result with both flags set returns
                // NoContent. TrySendHubMessageAsyncResponse decodes these statuses back into
                // IpcResponse flags.
                if (result.IsCancelled)
                {
                    response.Status = MessageStatus.NoContent;
                }
                else if (result.IsFailed)
                {
                    response.Status = MessageStatus.BadRequest;
                }
                else
                {
                    response.Status = MessageStatus.OK;
                }

                logger.LogInformation("{handlerType} Returning response for request message: name: {name}, id: {id}, status: {status}", typeof(T).Name, hubMessage.Name, hubMessage.Id, response.Status);
                return response;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "{handlerType} Exception processing request message: name: {name}, id: {id}", typeof(T).Name, hubMessage.Name, hubMessage.Id);
            }

            // Reached only after an exception; this response carries no Content.
            return new HubResponse
            {
                Status = MessageStatus.BadRequest
            };
        }

        /// <summary>
        /// Delegates to system process if running in system context.
        /// </summary>
        /// <param name="ipcEntity">Ipc entity.</param>
        /// <returns>IpcResponse</returns>
        public IpcResponse DelegateToSystemProcessIpc(IpcEntity ipcEntity)
        {
            IpcResponse response = null;
            // Unlike DelegateToIpc, this skips the check-and-start step, so no user-session
            // process is launched. GetPipeName picks the destination.
            if (ipcEntity == null)
            {
                logger.LogError("Null IpcEntity. Returning.");
                return response;
            }

            return GetResponseFromIpcServer(this.GetPipeName(ipcEntity), ipcEntity);
        }

        /// <summary>
        /// Delegates to system process if running in system context.
        /// </summary>
        /// <param name="ipcEntity">Ipc entity.</param>
        /// <returns>IpcResponse</returns>
        public Task<IpcResponse> DelegateToSystemProcessIpcAsync(IpcEntity ipcEntity)
        {
            IpcResponse response = null;
            // A null entity yields a completed task holding null rather than a faulted task.
            if (ipcEntity == null)
            {
                logger.LogError("Null IpcEntity. Returning.");
                return Task.FromResult(response);
            }

            return GetResponseFromIpcServerAsync(this.GetPipeName(ipcEntity), ipcEntity);
        }

        public IpcResponse TrySendHubMessageAsyncResponse(
            IpcEntity entity, string pipeName, HubResponse hubResponse)
        {
            // NoContent becomes a cancelled response, BadRequest a response built with the (true,
            // null) constructor, and OK or NotSet deserializes the content. NotFound and
            // InternalServerError are logged and fall through to null, as does any status not
            // listed. A null from here makes GetResponseFromIpcServerAsync fall back to the pipe
            // route.
            if (hubResponse == null)
            {
                return null;
            }

            switch (hubResponse.Status)
            {
                case MessageStatus.NoContent: // was this request cancelled
                    return new IpcResponse()
                    {
                        IsCancelled = true
                    };
                case MessageStatus.BadRequest: // request returned an exception
                    return new IpcResponse(true, null);
                case MessageStatus.NotFound:
                case MessageStatus.InternalServerError:
                    logger.LogDebug("Received HCF service error. Message: {messageType} to: {destination}, {errorMessage}", entity.IpcTypes, pipeName, hubResponse.ErrorMessage);
                    break;
                case MessageStatus.OK:
                case MessageStatus.NotSet:
                    var response = hubResponse.Content.ExtractValue<IpcResponse>();
                    return response;
            }

            return null;
        }

        private string GetPipeName(IpcEntity ipcEntity)
        {
            // TaskCreation requests, and requests whose RequestObject renders as the text
            // StopService, go to the fixed pipe name; everything else goes to
            // TaskSchedulerIpcProcessor. The null check on RequestObject runs before ToString, so
            // a null RequestObject takes the default.
            return ipcEntity.IpcTypes == IpcTypes.TaskCreation || (ipcEntity.RequestObject != null && ipcEntity.RequestObject.ToString().Equals("StopService"))
                ? "d53f5389-95e0-4ebf-ab09-a0d0228d227b"
                : "TaskSchedulerIpcProcessor";
        }

        #region Private Methods
        private bool StartUserIpcProcess()
        {
            try
            {
                // Launch attempts run in order until one returns a nonzero id.
                // StartProcessAsCurrentUser is tried first (two tries inside it), then
                // StartUnElevatedProcessAsCurrentUser with 300 as its second argument. Zero is the
                // failure value at each step.
                string ipcExePath = Helper.IpcExecutablePath;
                int ipcProcessId = StartProcessAsCurrentUser(ipcExePath);

                if (ipcProcessId == 0)
                {
                    logger.LogWarning("Error starting AWIPC from user token");
                    ipcProcessId = processHelper.StartUnElevatedProcessAsCurrentUser(ipcExePath, 300);
                }

                if (ipcProcessId == 0)
                {
                    logger.LogError("Failed to start ipc process in user context");
                    return false;
                }

                // Caches the launched process, so the next IsIpcRunning call can skip the name
                // lookup.
                ipcProcess = processHelper.GetProcessById(ipcProcessId);
                logger.LogInformation("Launched Ipc Process");
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return false;
            }
        }

        private async Task<bool> StartUserIpcProcessAsync()
        {
            try
            {
                // Same sequence as StartUserIpcProcess. Only the unelevated fallback is awaited;
                // the first two attempts still run synchronously on the calling thread.
                string ipcExePath = Helper.IpcExecutablePath;
                int ipcProcessId = StartProcessAsCurrentUser(ipcExePath);

                if (ipcProcessId == 0)
                {
                    logger.LogWarning("Error starting AWIPC from user token");
                    ipcProcessId = await processHelper.StartUnElevatedProcessAsCurrentUserAsync(ipcExePath, 300).ConfigureAwait(false);
                }

                if (ipcProcessId == 0)
                {
                    logger.LogError("Failed to start ipc process in user context");
                    return false;
                }

                ipcProcess = processHelper.GetProcessById(ipcProcessId);
                logger.LogInformation("Launched Ipc Process");
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
                return false;
            }
        }
        /// <summary>
        ///  Gets response from ipc server for a particular ipc entity.
        /// </summary>
        /// <param name="pipeName">Pipe Name.</param>
        /// <param name="entity">Ipc Entity.</param>
        /// <param name="logResponse">Bool to Log Response.</param>
        /// <returns>IpcResponse.</returns>
        private IpcResponse GetResponseFromIpcServer(string pipeName, IpcEntity entity, bool logResponse = true)
        {
            try
            {
                logger.LogDebug("IPC client processing initiated for type {messageType}.", entity.IpcTypes);

                // Direct route: TaskCreation entities and anything addressed to the fixed pipe
                // name are sent as they are, with no lookup.
                if (entity.IpcTypes == IpcTypes.TaskCreation || pipeName == "d53f5389-95e0-4ebf-ab09-a0d0228d227b")
                {
                    return this.GetIpcResponse(pipeName, entity, logResponse);
                }

                // Ask JalsaTro for the pipe name and send the request over that pipe.
                var pipeRequest = new IpcEntity { IpcTypes = IpcTypes.RequestTaskSchedulerDetails };
                // Two-hop route: the first send asks the server on pipeName for the destination
                // pipe, always with response logging on whatever logResponse says. The reply's
                // Response names the pipe for the second send.
                var awwinResponse = this.GetIpcResponse(pipeName, pipeRequest, true);

                if (awwinResponse == null || awwinResponse.Response == null)
                {
                    // A missing lookup answer returns null. An exception in either send instead
                    // yields the cancelled response at the end.
                    logger.LogError("IPC response for pipe name was null for the entity {messageType}", entity.IpcTypes);
                    return null;
                }

                logger.LogInformation("Pipe Name from JalsaTro is : {response}", awwinResponse.Response);
                // The second send uses the default logResponse of true, not the caller's value.
                return this.GetIpcResponse(awwinResponse?.Response.ToString(), entity);
            }
            catch (TimeoutException ex)
            {
                logger.LogError(ex, "Connection timed out. IPC Server failed to connect for Entity {messageType}.", entity.IpcTypes);
            }
            catch (TaskCanceledException)
            {
                logger.LogWarning("Task was cancelled when delegating to System IPC for '{messageType}'", entity.IpcTypes);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occured while delegating request to system ipc for entity {messageType}", entity.IpcTypes);
            }

            // Every caught exception type ends here, so callers get IsCancelled instead of an
            // exception.
            return new IpcResponse() { IsCancelled = true };
        }
        /// <summary>
        /// Method to Delegate.
        /// </summary>
        /// <param name="pipeName">Pipe Name.</param>
        /// <param name="entity">IpcEntity.</param>
        /// <param name="logResponse">Log Response.</param>
        /// <returns>IpcResponse.</returns>
        private async Task<IpcResponse> GetResponseFromIpcServerAsync(string pipeName, IpcEntity entity, bool logResponse = true)
        {
            try
            {
                logger.LogDebug("IPC client processing initiated for type {messageType}. (async)", entity.IpcTypes);

                if (entity.IpcTypes == IpcTypes.TaskCreation || pipeName == "d53f5389-95e0-4ebf-ab09-a0d0228d227b")
                {
                    // Same direct route as the sync version, with no hub attempt.
                    return await this.GetIpcResponseAsync(pipeName, entity, logResponse).ConfigureAwait(false);
                }

                // Only the two named processors are tried over the hub. A cancelled or BadRequest
                // answer is non-null and is returned without fallback. A null, whether from an
                // exception, an error status or a missing hub response, drops through to the pipe
                // lookup below.
                if (pipeName == "TaskSchedulerIpcProcessor"
                            || pipeName == "JalsaTroProcessor")
                {
                    var hubResponse = await this.TrySendHubMessageAsync(entity, pipeName).ConfigureAwait(false);
                    if (hubResponse != null)
                    {
                        return hubResponse;
                    }

                    logger.LogWarning("Failed to send entity as hub message. Will try to send as legacy pipe message.");
                }

                // Ask JalsaTro for the pipe name and send the request over that pipe.
                logger.LogDebug("Sending {name} Request ", IpcTypes.RequestTaskSchedulerDetails);
                var pipeRequest = new IpcEntity { IpcTypes = IpcTypes.RequestTaskSchedulerDetails };
                // Unlike the sync version, the lookup send passes on the caller's logResponse.
                var awwinResponse = await this.GetIpcResponseAsync(pipeName, pipeRequest, logResponse).ConfigureAwait(false);

                if (awwinResponse == null || awwinResponse.Response == null)
                {
                    logger.LogWarning("IPC response for pipe name was null for the entity {messageType}", entity.IpcTypes);
                    return null;
                }

                logger.LogDebug("Pipe Name from JalsaTro is : {response}", awwinResponse.Response);
                // The destination pipe named in the lookup reply receives the original entity.
                return await this.GetIpcResponseAsync(awwinResponse?.Response.ToString(), entity, logResponse).ConfigureAwait(false);
            }
            catch (TimeoutException ex)
            {
                logger.LogError(ex, "Connection timed out. IPC Server failed to connect for Entity {messageType}.", entity.IpcTypes);
            }
            catch (TaskCanceledException)
            {
                logger.LogWarning("Task was cancelled when delegating to System IPC for '{messageType}'", entity.IpcTypes);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occured while delegating request to system ipc for entity {messageType}", entity.IpcTypes);
            }

            // Timeouts, cancellations and other exceptions from either hop all end in a cancelled
            // response, as in the sync version.
            return new IpcResponse() { IsCancelled = true };
        }

        private async Task<IpcResponse> TrySendHubMessageAsync(IpcEntity entity, string pipeName)
        {
            // Publishes the entity as a hub message whose Name is the pipe name, then decodes the
            // reply. Any exception, including one raised because HandleCommunication resolved to
            // null, is logged and reported as null so the caller can fall back to pipes.
            try
            {
                this.logger.LogDebug("Sending IPC message: {messageType} to: {destination}", entity.IpcTypes, pipeName);
                var hubResponse = await this.HandleCommunication.PublishRequestAsync(new HubMessage
                {
                    Name = pipeName,
                    Content = Helpers.ToHubData(entity),
                }).ConfigureAwait(false);

                return this.TrySendHubMessageAsyncResponse(entity, pipeName, hubResponse);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to send message on Hub Client Communication. Exception: {ex}", ex);
            }

            return null;
        }

        private IpcResponse GetIpcResponse(string pipeName, IpcEntity entity, bool logResponse = true)
        {
            // A null or empty pipe name, such as a lookup reply that rendered empty, returns null
            // before the lite helper is called.
            if (pipeName.IsNullOrEmpty())
            {
                this.logger.LogError("Pipe name is null for message: {messageType}", entity?.IpcTypes);
                return null;
            }

            return this.ipcHelperLite.SendIpcMessage<IpcResponse>(
                pipeName,
                entity,
                ConnectTimeoutSeconds * 1000,
                logResponse);
        }

        private Task<IpcResponse> GetIpcResponseAsync(string pipeName, IpcEntity entity, bool logResponse = true)
        {
            // Same pipe-name guard as GetIpcResponse, returned as a completed task.
            if (pipeName.IsNullOrEmpty())
            {
                this.logger.LogError("Pipe name is null for message: {messageType}", entity?.IpcTypes);
                return Task.FromResult((IpcResponse)null);
            }

            // No cancellation token is passed, so the only limit given to the send is the 45000 ms
            // timeout.
            return this.ipcHelperLite.SendIpcMessageAsync<IpcResponse>(
                pipeName,
                entity,
                CancellationToken.None,
                ConnectTimeoutSeconds * 1000,
                logResponse);
        }

        private int StartProcessAsCurrentUser(string processPath)
        {
            // Starts the executable with empty arguments and its own folder as the working
            // directory.
            int ipcProcessId = processHelper.StartProcessAsCurrentUser(
                    processPath,
                    string.Empty,
                    System.IO.Path.GetDirectoryName(processPath),
                    false,
                    false);
            // A zero id triggers one retry that passes true as the final argument, which the log
            // message links to setting privileges. The retry's id, zero or not, is returned to the
            // caller.
            if (ipcProcessId == 0)
            {
                logger.LogWarning("Error starting AWIPC. Retry after setting privileges.");
                ipcProcessId = processHelper.StartProcessAsCurrentUser(
                    processPath,
                    string.Empty,
                    System.IO.Path.GetDirectoryName(processPath),
                    false,
                    true);
            }

            return ipcProcessId;
        }
        #endregion
    }
}
