using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// BaselineStatusUpgradeProvider
    /// </summary>
    public class BaselineStatusUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly BaselineStatusProvider sqlLiteBaselineStatusProvider;
        private readonly IBaselineStatusProvider baselineStatusProvider;
        private readonly ILogger<BaselineStatusUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaselineStatusUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteBaselineStatusProvider">The SQL lite baseline status provider.</param>
        /// <param name="baselineStatusProvider">The baseline status provider.</param>
        /// <param name="logger">The logger.</param>
        public BaselineStatusUpgradeProvider(BaselineStatusProvider sqlLiteBaselineStatusProvider, IBaselineStatusProvider baselineStatusProvider, ILogger<BaselineStatusUpgradeProvider> logger)
        {
            this.sqlLiteBaselineStatusProvider = sqlLiteBaselineStatusProvider;
            this.baselineStatusProvider = baselineStatusProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades this instance.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task UpgradeAsync()
        {
            var baselineStatusList = sqlLiteBaselineStatusProvider.GetBaselineStatuses();
            if (baselineStatusList != null && baselineStatusList.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for BaselineStatus : {count}", baselineStatusList.Count);
                await baselineStatusProvider.SaveBaselineStatusAsync(baselineStatusList);
            }
            else
            {
                logger.LogDebug("No entries found for BaselineStatus");
            }
        }
    }
}
