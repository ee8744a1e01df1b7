using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// Handles Bitlocker removable drive upgrade provider.
    /// </summary>
    public class BitLockerRemovableDriveUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly BitlockerRemovableDriveProvider sqlLiteBitLockerRemovableDriveProvider;
        private readonly IBitlockerRemovableDriveProvider bitLockerRemovableDriveProvider;
        private readonly ILogger<BitLockerRemovableDriveUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="BitLockerRemovableDriveUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteBitLockerRemovableDriveProvider">The SQL lite bit locker removable drive provider.</param>
        /// <param name="bitLockerRemovableDriveProvider">The bit locker removable drive provider.</param>
        /// <param name="logger">The logger.</param>
        public BitLockerRemovableDriveUpgradeProvider(BitlockerRemovableDriveProvider sqlLiteBitLockerRemovableDriveProvider, IBitlockerRemovableDriveProvider bitLockerRemovableDriveProvider, ILogger<BitLockerRemovableDriveUpgradeProvider> logger)
        {
            this.sqlLiteBitLockerRemovableDriveProvider = sqlLiteBitLockerRemovableDriveProvider;
            this.bitLockerRemovableDriveProvider = bitLockerRemovableDriveProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task UpgradeAsync()
        {
            var bitLockerRemovableDrives = sqlLiteBitLockerRemovableDriveProvider.GetAllBitLockerRemovableDrives();
            if (bitLockerRemovableDrives != null && bitLockerRemovableDrives.Count > 0)
            {
                logger.LogDebug("Number of rows migrated for BitLockerRemovableDriveProtector : {count}", bitLockerRemovableDrives.Count);
                await bitLockerRemovableDriveProvider.SaveBitLockerRemovableDriveProtectorAsync(bitLockerRemovableDrives);
            }
            else
            {
                logger.LogDebug("No entries found for BitLockerRemovableDriveProtector");
            }
        }
    }
}
