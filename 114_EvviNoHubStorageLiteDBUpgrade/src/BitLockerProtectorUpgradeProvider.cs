using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// Handles upgrade provider for BitLockerProtector.
    /// </summary>
    /// <seealso cref="IStorageUpgradeProvider" />
    public class BitLockerProtectorUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly BitLockerProtectorProvider sqlLiteBitLockerProtectorProvider;
        private readonly Core.Provider.IBitLockerProtectorProvider bitLockerProtectorProvider;
        private readonly ILogger<BitLockerProtectorUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitLockerProtectorUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteBitLockerProtectorProvider">The SQLite bit locker protector provider.</param>
        /// <param name="bitLockerProtectorProvider">The bit locker protector provider.</param>
        /// <param name="logger">The logger.</param>
        public BitLockerProtectorUpgradeProvider(BitLockerProtectorProvider sqlLiteBitLockerProtectorProvider, IBitLockerProtectorProvider bitLockerProtectorProvider, ILogger<BitLockerProtectorUpgradeProvider> logger)
        {
            this.sqlLiteBitLockerProtectorProvider = sqlLiteBitLockerProtectorProvider;
            this.bitLockerProtectorProvider = bitLockerProtectorProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task UpgradeAsync()
        {
            var bitLockerProtectorModels = sqlLiteBitLockerProtectorProvider.GetBitLockerProtectorModels();
            if (bitLockerProtectorModels != null && bitLockerProtectorModels.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for BitLockerProtector : {count}", bitLockerProtectorModels.Count);
                await bitLockerProtectorProvider.SaveBitLockerProtectorAsync(bitLockerProtectorModels);
            }
            else
            {
                logger.LogDebug("No entries found for BitLockerProtector");
            }
        }
    }
}
