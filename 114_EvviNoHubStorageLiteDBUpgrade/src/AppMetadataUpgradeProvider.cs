using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Model;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// AppMetadataUpgradeProvider
    /// </summary>
    public class AppMetadataUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly AppMetadataProvider sqlLiteAppMetadataProvider;
        private readonly IAppMetadataProvider appMetadataProvider;
        private readonly ILogger<AppMetadataUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppMetadataUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteAppMetadataProvider">The SQL lite application metadata provider.</param>
        /// <param name="appMetadataProvider">The application metadata provider.</param>
        /// <param name="logger">The logger.</param>
        public AppMetadataUpgradeProvider(AppMetadataProvider sqlLiteAppMetadataProvider, IAppMetadataProvider appMetadataProvider, ILogger<AppMetadataUpgradeProvider> logger)
        {
            this.sqlLiteAppMetadataProvider = sqlLiteAppMetadataProvider;
            this.appMetadataProvider = appMetadataProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades this instance.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task UpgradeAsync()
        {
            var appMetadataList = sqlLiteAppMetadataProvider.GetAppMetaData().ToList();
            if (appMetadataList != null && appMetadataList.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for AppMetadata : {count}", appMetadataList.Count);
                await appMetadataProvider.SaveAppMetaDataAsync(appMetadataList);
            }
            else
            {
                logger.LogDebug("No entries found for AppMetadata");
            }
        }
    }
}
