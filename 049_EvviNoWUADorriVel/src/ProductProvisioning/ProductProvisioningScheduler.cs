using System;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using EvviNo.Hub.Win32Agent.Common.Util;
using Microsoft.Extensions.Logging;

namespace EvviNo.WUA.DorriVel.ProductProvisioning
{
    public class ProductProvisioningScheduler : ThreadedModule<ProductProvisioningScheduler>
    {
        private readonly IHelper helper;
        private readonly ProvisionJobHandler provisionJobHandler;

        public ProductProvisioningScheduler(IHelper helper, ProvisionJobHandler provisionJobHandler, 
            ILogger<ProductProvisioningScheduler> logger) : base(logger)
        {
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(provisionJobHandler, nameof(provisionJobHandler));
            this.helper = helper;
            this.provisionJobHandler = provisionJobHandler;
        }

        /// <summary>
        /// Async void: exceptions after the first await cannot reach the caller, so the catch below
        /// is the only handler.
        /// </summary>
        protected override async void ThreadMain()
        {
            try
            {
                // The time in seconds to wait first time to start pending command to process.
                var interval = TimeSpan.FromSeconds(50);
                var firstTime = true;
                WaitHandle[] waitHandles = { ExitEvent, Cancellation.WaitHandle };
                // Exits as soon as the exit event or cancellation is signalled; only a timeout
                // runs another pass.
                while (WaitHandle.WaitAny(waitHandles, interval) == WaitHandle.WaitTimeout)
                {
                    if (firstTime)
                    {
                        firstTime = false;
                        interval = TimeSpan.FromMinutes(60); //The time in minutes for every set up day to wait / check for
                                                                            //pending product to provision.
                    }
                    // Jobs are only processed with a user logged on; otherwise the pass is skipped
                    // until the next hour.
                    if (helper.IsLoggedOn())
                    {
                        Logger.LogDebug("Processing the pending product provision jobs...");
                        try
                        {
                            await provisionJobHandler.ProcessQueuedCommandsAsync().ConfigureAwait(false);
                        }
                        catch (Exception exception)
                        {
                            // A failed pass is logged and the next pass runs as scheduled.
                            Logger.LogError(exception, "Exception processing queued commands.");
                        }
                    }
                    else
                    {
                        Logger.LogDebug("The user is not logged on. Processing of new product provision suspended.");
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception outside a processing pass ends the loop for good; no further passes run.
                Logger.LogError(exception, "Exception processing queued commands.");
            }
        }
    }
}
