using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// Handles Dsm task scheduler upgrade provider.
    /// </summary>
    public class DsmTaskSchedulerUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly DsmTaskSchedulerProvider sqlLiteDsmTaskSchedulerProvider;
        private readonly IDsmTaskScheduleProvider dsmTaskSchedulerProvider;
        private readonly ILogger<DsmTaskSchedulerUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DsmTaskSchedulerUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteDsmTaskSchedulerProvider">The SQL lite dsm task scheduler provider.</param>
        /// <param name="dsmTaskSchedulerProvider">The dsm task scheduler provider.</param>
        /// <param name="logger">The logger.</param>
        public DsmTaskSchedulerUpgradeProvider(DsmTaskSchedulerProvider sqlLiteDsmTaskSchedulerProvider, IDsmTaskScheduleProvider dsmTaskSchedulerProvider, ILogger<DsmTaskSchedulerUpgradeProvider> logger)
        {
            this.sqlLiteDsmTaskSchedulerProvider = sqlLiteDsmTaskSchedulerProvider;
            this.dsmTaskSchedulerProvider = dsmTaskSchedulerProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task UpgradeAsync()
        {
            var dsmTaskSchedulerList = (await sqlLiteDsmTaskSchedulerProvider.GetAllAsync().ConfigureAwait(false)).ToList();
            if (dsmTaskSchedulerList != null && dsmTaskSchedulerList.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for DsmTaskScheduler : {count}", dsmTaskSchedulerList.Count);
                await dsmTaskSchedulerProvider.SaveAsync(dsmTaskSchedulerList).ConfigureAwait(false);
            }
            else
            {
                logger.LogDebug("No entries found for DsmTaskScheduler");
            }
        }
    }
}
