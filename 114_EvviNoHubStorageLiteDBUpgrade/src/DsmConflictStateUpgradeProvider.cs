using System;
using System.Threading;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// DSM Conflict State Upgrade Provider to migrate <c>DSM Conflict state entry from Sqlite to LiteDB</c>
    /// </summary>
    /// <seealso cref="IStorageUpgradeProvider" />
    public class DsmConflictStateUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly DsmConflictStateRepository sqlLiteDsmConflictStateProvider;
        private readonly Provider.LiteDB.DsmConflictStateProvider dsmConflictStateProvider;
        private readonly ILogger<DsmConflictStateUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DsmConflictStateUpgradeProvider" /> class.
        /// </summary>
        /// <param name="sqlLiteDsmConflictStateProvider">The Sqlite dsm conflict state provider.</param>
        /// <param name="dsmConflictStateProvider">The dsm conflict state provider.</param>
        /// <param name="logger">The logger.</param>
        public DsmConflictStateUpgradeProvider(DsmConflictStateRepository sqlLiteDsmConflictStateProvider, Provider.LiteDB.DsmConflictStateProvider dsmConflictStateProvider, ILogger<DsmConflictStateUpgradeProvider> logger)
        {
            this.sqlLiteDsmConflictStateProvider = sqlLiteDsmConflictStateProvider;
            this.dsmConflictStateProvider = dsmConflictStateProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async System.Threading.Tasks.Task UpgradeAsync()
        {
            try
            {
                var dsmConflictStateList = sqlLiteDsmConflictStateProvider.GetAllStates();
                if (dsmConflictStateList != null && dsmConflictStateList.Count > 0)
                {
                    logger.LogDebug("Number of rows migrated for DsmConflictState : {count}", dsmConflictStateList.Count);
                    await dsmConflictStateProvider.CreateOrUpdateStateAsync(dsmConflictStateList, CancellationToken.None).ConfigureAwait(false);
                }
                else
                {
                    logger.LogDebug("No entries found for DsmConflictState");
                }
            }
            catch (Exception e)
            {
                logger.LogWarning("Error While Migrating DsmConflictState {ex}", e);
            }
        }
    }
}
