using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.Batching
{
    public abstract class Batcher<T> : IBatcher<T>
    {
        private readonly IRegistryManager registryManager;

        private readonly ITimerTask timerTask;

        private readonly ILogger<Batcher<T>> logger;

        /// <summary>
        /// Gets the event key used by the timer thread for scheduling batch operations.
        /// This key uniquely identifies the batch operation event in case of timer-based batching.
        /// </summary>
        public abstract EventKey BatchOperationEventKey { get; }

        /// <summary>
        /// Gets the default batch configuration settings used when no override configuration is found.
        /// </summary>
        public abstract BatchConfig DefaultBatchConfig { get; }

        /// <summary>
        /// Executes the batch action with the specified batch identifiers.
        /// </summary>
        /// <param name="batchIdenfiers">The set of identifiers to be processed as a batch.</param>
        /// <returns>A task that represents the asynchronous batch execution operation.</returns>
        public abstract Task PerformBatchActionAsync(HashSet<T> batchIdenfiers);

        /// <summary>
        /// Collection that stores identifiers awaiting batch processing.
        /// </summary>
        private readonly HashSet<T> batchList = new HashSet<T>();

        /// <summary>
        /// Semaphore for thread-safe access to batch operations.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Initializes a new instance of the Batcher class.
        /// </summary>
        /// <param name="registryManager">Manager for registry operations.</param>
        /// <param name="timerTask">Handler for scheduling and managing timer events.</param>
        /// <param name="logger">Logger for recording batcher operations.</param>
        protected Batcher(IRegistryManager registryManager, ITimerTask timerTask, ILogger<Batcher<T>> logger)
        {
            Enforce.NotNull(registryManager, nameof(registryManager));
            Enforce.NotNull(timerTask, nameof(timerTask));
            Enforce.NotNull(logger, nameof(logger));
            this.registryManager = registryManager;
            this.timerTask = timerTask;
            this.logger = logger;
        }

        /// <summary>
        /// Asynchronously adds a batch identifier to the processing queue.
        /// If batching is disabled, the batch is processed immediately.
        /// </summary>
        /// <param name="batchIdentifier">The identifier to add to the batch.</param>
        /// <returns>A task that represents the asynchronous add operation.</returns>
        public async Task AddToBatchAsync(T batchIdentifier)
        {
            var batchConfig = DefaultBatchConfig;
            var overridenConfig = GetOverridenBatchConfiguration(BatchOperationEventKey);
            if (overridenConfig.IsSuccess)
            {
                logger.LogDebug(
                    "Using the overriden config {@overridenconfig} for batch : {batchName}",
                    overridenConfig.Value,
                    BatchOperationEventKey.ToString());
                batchConfig = overridenConfig.Value;
            }

            if (!batchConfig.IsBatchingEnabled)
            {
                await PerformBatchActionAsync(new HashSet<T> { batchIdentifier }).ConfigureAwait(false);
                return;
            }

            await semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                batchList.Add(batchIdentifier);
                if (timerTask.GetThreadCountByEventKey(BatchOperationEventKey) == 0)
                {
                    timerTask.SubscribeAsyncFromTime(
                        BatchOperationEventKey,
                        DateTime.Now.AddSeconds(batchConfig.BatchIntervalInSec),
                        0,
                        Recurrence.Once,
                        () => { return ProcessBatchDataAsync(); });
                }
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        ///     Method to process the batch data.
        /// </summary>
        /// <returns>A task that represents the asynchronous processing operation.</returns>
        private async Task ProcessBatchDataAsync()
        {
            var batch = new HashSet<T>();
            await semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                timerTask.UnsubscribeAllEvents(BatchOperationEventKey);

                // Take a snapshot and then clear
                batch = new HashSet<T>(batchList);
                batchList.Clear();
            }
            finally
            {
                semaphore.Release();
            }

            await this.PerformBatchActionAsync(batch).ConfigureAwait(false);
        }

        /// <summary>
        /// Retrieves the batch overriden configuration based on the batch configuration event key.
        /// </summary>
        /// <param name="configName">The batch configuration event name for which to obtain configuration.</param>
        /// <returns>The <see cref="BatchConfig" /> result.</returns>
        private Result<BatchConfig> GetOverridenBatchConfiguration(EventKey configName)
        {
            if (configName == EventKey.Default)
            {
                logger.LogError("Failed to get batch configuration Config Name empty");
                return Result.Fail(new BatchConfig());
            }

            try
            {
                using (RegistryKey baseKey = registryManager.OpenBaseKey())
                using (RegistryKey registryKey = registryManager.OpenSubKey(
                    baseKey,
                    "SOFTWARE\\LANVAREN\\BatchConfig\\" + configName))
                {
                    if (registryKey != null)
                    {
                        var overriddenConfig = new BatchConfig
                        {
                            IsBatchingEnabled = registryManager.GetValue<bool>(registryKey, "IsBatchingEnabled", true),
                            BatchIntervalInSec = registryManager.GetValue<int>(registryKey, "BatchIntervalInSec", 60),
                            BatchEventName = configName,
                        };
                        return Result.Ok(overriddenConfig);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to get or convert batch override value.");
            }

            return Result.Fail(new BatchConfig());
        }
    }
}
