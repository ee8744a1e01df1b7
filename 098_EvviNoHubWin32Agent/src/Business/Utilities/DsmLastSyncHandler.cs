/*
 * Stores a received last-sync time, converted to local time, in the HubConfigurations store
 * without blocking the caller.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.Business.Utilities
{
    public class DsmLastSyncHandler : IDsmLastSyncHandler
    {
        private readonly IHandleCommunication handleCommunication;
        private readonly ILogger<DsmLastSyncHandler> logger;
        public DsmLastSyncHandler(IHandleCommunication handleCommunication, ILogger<DsmLastSyncHandler> logger)
        {
            this.handleCommunication = handleCommunication;
            this.logger = logger;
        }

        /// <summary>
        /// Returns at once; the write runs on the thread pool and the task is discarded via Forget,
        /// so failures only surface in the log.
        /// </summary>
        public void HandleDsmLastSync(DateTime lastSyncTime)
        {
            //Save the received DSM last sync timestamp to repository
            Task.Run(async () =>
            {
                try
                {
                    // ToLocalTime treats an Unspecified kind as UTC and leaves a Local value
                    // unchanged.
                    await handleCommunication.SetDataAsync("HubConfigurations", "last_sync_datetime", lastSyncTime.ToLocalTime())
                        .ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    logger.LogError(e, "Failed to set DsmLastSync.");
                }
            }).Forget();
        }
    }
}
