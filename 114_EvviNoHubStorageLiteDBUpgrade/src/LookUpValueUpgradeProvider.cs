using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// Handles lookup upgrade provider.
    /// </summary>
    public class LookUpValueUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly LookUpValueProvider sqlLiteLookUpValueProvider;
        private readonly ILookUpValueProvider lookUpValueProvider;
        private readonly ILogger<LookUpValueUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="LookUpValueUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteLookUpValueProvider">The SQL lite lookup value provider.</param>
        /// <param name="lookUpValueProvider">The lookup value provider.</param>
        /// <param name="logger">The logger.</param>
        public LookUpValueUpgradeProvider(LookUpValueProvider sqlLiteLookUpValueProvider, ILookUpValueProvider lookUpValueProvider, ILogger<LookUpValueUpgradeProvider> logger)
        {
            this.sqlLiteLookUpValueProvider = sqlLiteLookUpValueProvider;
            this.lookUpValueProvider = lookUpValueProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task UpgradeAsync()
        {
            var lookUpValueModels = sqlLiteLookUpValueProvider.GetAllLookups();
            if (lookUpValueModels != null && lookUpValueModels.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for LookUpValue : {count}", lookUpValueModels.Count);
                await lookUpValueProvider.SaveLookUpValueAsync(lookUpValueModels).ConfigureAwait(false);
            }
            else
            {
                logger.LogDebug("No entries found for LookUpValue");
            }
        }
    }
}
