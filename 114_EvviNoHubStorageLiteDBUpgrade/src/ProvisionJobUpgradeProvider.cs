using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// Handles Provision job upgrade provider.
    /// </summary>
    public class ProvisionJobUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly ProvisionJobProvider sqlLiteProvisionJobProvider;
        private readonly IProvisionJobProvider provisionJobProvider;
        private readonly ILogger<ProvisionJobUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProvisionJobUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteProvisionJobProvider">The SQL lite provision job provider.</param>
        /// <param name="provisionJobProvider">The provision job provider.</param>
        /// <param name="logger">The logger.</param>
        public ProvisionJobUpgradeProvider(ProvisionJobProvider sqlLiteProvisionJobProvider, IProvisionJobProvider provisionJobProvider, ILogger<ProvisionJobUpgradeProvider> logger)
        {
            this.sqlLiteProvisionJobProvider = sqlLiteProvisionJobProvider;
            this.provisionJobProvider = provisionJobProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task UpgradeAsync()
        {
            var provisionJobList = sqlLiteProvisionJobProvider.SelectAllProvisionJobs();
            if (provisionJobList != null && provisionJobList.Length > 0)
            {
                logger.LogDebug("Number of rows migrated for ProvisionJob : {count}", provisionJobList.Length);
                await provisionJobProvider.SaveProvisionJobAsync(provisionJobList);
            }
            else
            {
                logger.LogDebug("No entries found for ProvisionJob");
            }
        }
    }
}
