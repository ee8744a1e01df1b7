using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// Override Upgrade Provider to migrate <c>DSM override entry from Sqlite to LiteDB</c>
    /// </summary>
    /// <seealso cref="IStorageUpgradeProvider" />
    public class OverrideUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly OverrideRepository sqlLiteOverrideProvider;
        private readonly Provider.LiteDB.OverrideProvider overrideProvider;
        private readonly ILogger<OverrideUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverrideUpgradeProvider" /> class.
        /// </summary>
        /// <param name="sqlLiteOverrideProvider">The Sqlite override repository.</param>
        /// <param name="overrideProvider">The override provider.</param>
        /// <param name="logger">The logger.</param>
        public OverrideUpgradeProvider(OverrideRepository sqlLiteOverrideProvider, Provider.LiteDB.OverrideProvider overrideProvider, ILogger<OverrideUpgradeProvider> logger)
        {
            this.sqlLiteOverrideProvider = sqlLiteOverrideProvider;
            this.overrideProvider = overrideProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async System.Threading.Tasks.Task UpgradeAsync()
        {
            var overrideList = sqlLiteOverrideProvider.LoadAll();
            if (overrideList != null && overrideList.Any())
            {
                logger.LogDebug("Number of rows migrated for DSM Override : {count}", overrideList.Count());
                await overrideProvider.SaveAsync(overrideList, CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                logger.LogDebug("No entries found for DSM Override");
            }
        }
    }
}
