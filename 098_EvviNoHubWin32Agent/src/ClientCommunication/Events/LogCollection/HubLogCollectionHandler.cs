using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Events.LogCollection
{
    public class HubLogCollectionHandler : IHubMessageHandler
    {
        /// <summary>
        /// The ipc helper to be used for sending requests over IPC
        /// </summary>
        private readonly IIpcHelper ipcHelper;

        /// <summary>
        /// The logger to be used for logging
        /// </summary>
        private readonly ILogger<HubLogCollectionHandler> logger;

        /// <summary>
        /// Lock object to prevent repetitive log collection requests
        /// </summary>
        private static readonly SemaphoreSlim CollectLogsLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="HubLogCollectionHandler" /> class
        /// </summary>
        /// <param name="ipcHelper">Ipc helper to be used for sending a IPC request</param>
        /// <param name="logger">The logger to be used for logging</param>
        public HubLogCollectionHandler(
            IIpcHelper ipcHelper,
            ILogger<HubLogCollectionHandler> logger)
        {
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task HandleMessageAsync(HubMessage hubMessage)
        {
            logger.LogInformation("Received log collection request.");
            if (await CollectLogsLock.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
            {
                try
                {
                    await this.ipcHelper.DelegateToIpcAsync(new IpcEntity
                    {
                        IpcTypes = (IpcTypes)38
                    }).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to collect Logs.");
                }
                finally
                {
                    CollectLogsLock.Release();
                }
            }
            else
            {
                logger.LogInformation("Log collection already in progress.");
            }
        }
    }
}
