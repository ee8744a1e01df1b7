/*
 * Copies baseline concurrency status records from the SQLite-side provider into the store behind
 * IBaselineConcurrencyStatusProvider, as one IStorageUpgradeProvider step. UpgradeAsync reads
 * every row with one synchronous call, then hands the whole list to a single awaited save and logs
 * either the row count or that nothing was found.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// BaselineConcurrencyStatusUpgradeProvider
    /// </summary>
    public class BaselineConcurrencyStatusUpgradeProvider : IStorageUpgradeProvider
    {
        /// <summary>
        /// Source of the migration; this class only reads from it.
        /// </summary>
        private readonly BaselineConcurrencyStatusProvider sqlLiteBaselineConcurrencyStatusProvider;
        /// <summary>
        /// Destination; it receives the full list in one call.
        /// </summary>
        private readonly IBaselineConcurrencyStatusProvider baselineConcurrencyStatusProvider;
        private readonly ILogger<BaselineConcurrencyStatusUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaselineConcurrencyStatusUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteBaselineConcurrencyStatusProvider">The SQL lite baseline concurrency status provider.</param>
        /// <param name="baselineConcurrencyStatusProvider">The baseline concurrency status provider.</param>
        /// <param name="logger">The logger.</param>
        public BaselineConcurrencyStatusUpgradeProvider(BaselineConcurrencyStatusProvider sqlLiteBaselineConcurrencyStatusProvider, IBaselineConcurrencyStatusProvider baselineConcurrencyStatusProvider, ILogger<BaselineConcurrencyStatusUpgradeProvider> logger)
        {
            this.sqlLiteBaselineConcurrencyStatusProvider = sqlLiteBaselineConcurrencyStatusProvider;
            this.baselineConcurrencyStatusProvider = baselineConcurrencyStatusProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades this instance.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task UpgradeAsync()
        {
            var baselineConcurrencyStatusList = sqlLiteBaselineConcurrencyStatusProvider.GetBaselineConcurrencyStatuses();
            // A null or empty result skips the save, so the destination is left untouched. For
            // example, zero rows go to the else branch and are only logged.
            if (baselineConcurrencyStatusList != null && baselineConcurrencyStatusList.Count > 0)
            {
                // The count is logged before saving, so it reports rows read even if the save then
                // fails.
                logger.LogDebug("Number of rows migrated for BaselineConcurrencyStatus : {count}", baselineConcurrencyStatusList.Count);
                // Exceptions from the read or the save are not caught here and propagate to the
                // caller of UpgradeAsync.
                await baselineConcurrencyStatusProvider.SaveBaselineConcurrencyStatusAsync(baselineConcurrencyStatusList);
            }
            else
            {
                logger.LogDebug("No entries found for BaselineConcurrencyStatus");
            }
        }
    }
}
