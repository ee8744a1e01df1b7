using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// AppDependencyUpgradeProvider
    /// </summary>
    public class AppDependencyUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly AppDependencyProvider sqlLiteAppDependencyProvider;
        private readonly IAppDependencyProvider appDependencyProvider;
        private readonly ILogger<AppDependencyUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppDependencyUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteAppDependencyProvider">The SQL lite application dependency provider.</param>
        /// <param name="appDependencyProvider">The application dependency provider.</param>
        /// <param name="logger">The logger.</param>
        public AppDependencyUpgradeProvider(AppDependencyProvider sqlLiteAppDependencyProvider, IAppDependencyProvider appDependencyProvider, ILogger<AppDependencyUpgradeProvider> logger)
        {
            this.sqlLiteAppDependencyProvider = sqlLiteAppDependencyProvider;
            this.appDependencyProvider = appDependencyProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades this instance.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task UpgradeAsync()
        {
            var dependencyList = sqlLiteAppDependencyProvider.GetAllDependencies();
            if (dependencyList != null && dependencyList.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for AppDependency : {count}", dependencyList.Count);
                await appDependencyProvider.AddAppDependenciesAsync(dependencyList);
            }
            else
            {
                logger.LogDebug("No entries found for AppDependency");
            }
        }
    }
}
