/*
 * Handles the hub's "Evteto.Hub.InitiateSync" request by asking a system process, over IPC, to run
 * "SyncNow". OnStartup keeps the client and registers HandleHubMessageAsync as the handler. Each
 * request tries to take a process-wide lock without waiting, so only one sync runs at a time and
 * overlapping requests return at once. A completed sync is reported as Sent, while a failed,
 * thrown or skipped request is reported as NotReachable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.Business.Requests.HubSync
{
    public class HubSyncHandler : IWin32Agent
    {
        private readonly ILogger<HubSyncHandler> logger;
        private readonly IIpcHelper ipcHelper;
        /// <summary>
        /// Static, so one lock is shared by every instance; a count of 1 allows exactly one sync in
        /// flight across the process.
        /// </summary>
        private static readonly SemaphoreSlim HubSyncLock = new SemaphoreSlim(1, 1);

        public HubSyncHandler(IIpcHelper ipcHelper, ILogger<HubSyncHandler> logger)
        {
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        public string Name { get; } = "HubSyncHandler";
        public IClient Client { get; set; }

        public Task OnStartup(IClient client)
        {
            Client = client;
            return client.RegisterRequestHandlerAsync(
                this,
                "Evteto.Hub.InitiateSync",
                HandleHubMessageAsync);
        }
        
        public async Task<HubResponse> HandleHubMessageAsync(HubMessage hubMessage)
        {
            bool result = false;

            logger.LogInformation("Received Hub Sync Request, Id: {messageId}", hubMessage.Id);

            // A zero timeout makes this a try-acquire: a busy lock returns false immediately,
            // result stays false, and the caller gets NotReachable instead of queuing.
            if (await HubSyncLock.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
            {
                try
                {
                    result = await DelegateWorkToSystemProcessAsync("SyncNow")
                        .ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, "Failed to complete hub sync request, Id: {messageId}", hubMessage.Id);
                }
                finally
                {
                    // Released in finally so that an exception cannot leave the lock held, which
                    // would make every later sync request report "already in progress".
                    HubSyncLock.Release();
                }
            }
            else
            {
                logger.LogInformation("Hub Sync already in progress.");
            }

            return new HubResponse
            {
                Status = result ? MessageStatus.Sent : MessageStatus.NotReachable,
                Content = result.ToHubData()
            };
        }

        private async Task<bool> DelegateWorkToSystemProcessAsync(string requestCommand)
        {
            try
            {
                var ipcResponse = await ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity()
                {
                    IpcTypes = IpcTypes.SystemCommunication,
                    RequestObject = requestCommand
                }).ConfigureAwait(false);
                // Success means the IPC reply was neither failed nor cancelled; both of those map
                // to false.
                return !ipcResponse.IsFailed && !ipcResponse.IsCancelled;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to initiate {command}.", requestCommand);
                // Exceptions become false here, so the caller sees an unsuccessful sync rather
                // than a thrown exception.
                return false;
            }
        }
    }
}
