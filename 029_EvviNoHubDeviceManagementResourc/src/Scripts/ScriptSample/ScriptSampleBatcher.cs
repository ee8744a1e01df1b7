/*
 * Gathers script uuids whose samples have changed and, each time the timer-driven Batcher base
 * fires, passes the accumulated set to the sender for a partial sample upload. The set is a
 * HashSet, so a uuid queued several times within one interval is sent once. The default config
 * enables batching every 60 seconds under the Scripts_Sample_Send event key.
 */
namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptSample
{
    using VELVEREN.Win32.Agent.Entity.TimerThread;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.Batching;
    using VELVEREN.Win32.Utilities.RegistryManager;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Script sample batcher.
    /// </summary>
    public class ScriptSampleBatcher : Batcher<Guid>, IScriptSampleBatcher
    {
        /// <summary>
        /// The same logger instance is also handed to the base class, so the base and this class
        /// log under one category.
        /// </summary>
        private readonly ILogger<ScriptSampleBatcher> logger;
        private readonly ISendScriptSample scriptSampleSender;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptSampleBatcher"/> class.
        /// </summary>
        /// <param name="registryManager">Registry manager.</param>
        /// <param name="timerTask">Timer task.</param>
        /// <param name="logger">Logger for script sample batcher.</param>
        /// <param name="scriptSampleSender">Sender for script sample.</param>
        public ScriptSampleBatcher(
                                   IRegistryManager registryManager,
                                   ITimerTask timerTask,
                                   ILogger<ScriptSampleBatcher> logger,
                                   ISendScriptSample scriptSampleSender)
                                   : base(registryManager, timerTask, logger)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(scriptSampleSender, nameof(scriptSampleSender));
            this.scriptSampleSender = scriptSampleSender;
            this.logger = logger;
        }

        /// <summary>
        /// Gets key for batch operation event.
        /// </summary>
        public override EventKey BatchOperationEventKey => EventKey.Scripts_Sample_Send;

        /// <summary>
        /// Gets default batch config values.
        /// </summary>
        public override BatchConfig DefaultBatchConfig => new BatchConfig { BatchIntervalInSec = 60, IsBatchingEnabled = true, BatchEventName = BatchOperationEventKey };

        /// <summary>
        /// Processes a batch.
        /// </summary>
        /// <param name="batchIdenfiers">Identifiers.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public override async Task PerformBatchActionAsync(HashSet<Guid> batchIdenfiers)
        {
            logger.LogDebug("Script batching started.");
            // The whole batch goes to the sender in a single call. Nothing here catches its
            // exceptions, so any failure propagates to the Batcher base that invoked this method.
            await this.scriptSampleSender.SendPartialScriptSampleAsync(batchIdenfiers).ConfigureAwait(false);
        }
    }
}
