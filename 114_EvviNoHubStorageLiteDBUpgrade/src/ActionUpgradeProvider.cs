using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// Action Upgrade Provider to migrate <c>DSM action store entry from Sqlite to LiteDB</c>
    /// </summary>
    /// <seealso cref="IStorageUpgradeProvider" />
    public class ActionUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly ActionRepository sqlLiteActionProvider;
        private readonly Provider.LiteDB.ActionProvider actionProvider;
        private readonly ILogger<ActionUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionUpgradeProvider" /> class.
        /// </summary>
        /// <param name="sqlLiteActionProvider">The sqlLiteActionRepo.</param>
        /// <param name="actionProvider">The action provider.</param>
        /// <param name="logger">The logger.</param>
        public ActionUpgradeProvider(ActionRepository sqlLiteActionProvider, Provider.LiteDB.ActionProvider actionProvider, ILogger<ActionUpgradeProvider> logger)
        {
            this.sqlLiteActionProvider = sqlLiteActionProvider;
            this.actionProvider = actionProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async System.Threading.Tasks.Task UpgradeAsync()
        {
            var actionList = sqlLiteActionProvider.LoadAll();
            if (actionList != null && actionList.Any())
            {
                logger.LogDebug("Number of rows migrated for DSM Action Store : {count}", actionList.Count());
                await actionProvider.SaveAsync(actionList, CancellationToken.None).ConfigureAwait(false);
            }
            else
            {
                logger.LogDebug("No entries found for DSM Action Store");
            }
        }
    }
}
