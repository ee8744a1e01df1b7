/*
 * Copies hub cache entries from the old SQLite cache file into the LiteDB cache file. The copy
 * runs only when the source exists and the destination does not yet exist. UpgradeAsync reads all
 * entries through SqliteProviderWrapper.Serialize and imports them with a LiteDbCacheProvider
 * opened on HubDbFilePath. The work runs synchronously, and every path returns an already
 * completed Task, because errors are logged rather than thrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.LiteDbCache;

// ReSharper disable InconsistentNaming
namespace EvviNo.Hub.Storage.LiteDB.Upgrade.HubCache
{
    public class HubCacheUpgradeProvider: IStorageUpgradeProvider
    {
        private readonly IHelper helper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<HubCacheUpgradeProvider> logger;

        public HubCacheUpgradeProvider(IHelper helper, IFileSystemWrapper fileSystemWrapper, ILogger<HubCacheUpgradeProvider> logger)
        {
            this.helper = helper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        public Task UpgradeAsync()
        {
            try
            {
                // For example, with AgentBinaryPath "C:\Agent" this yields
                // "C:\Agent\Data\Data\HubClientDb.sqlite", because the last segment carries its
                // own "Data\" folder.
                var dbFile = Path.Combine(helper.AgentBinaryPath, "Data", @"Data\HubClientDb.sqlite");
                if (!fileSystemWrapper.IsFileExists(dbFile))
                {
                    logger.LogInformation("Skip upgrading Hub Cache Db. Source file not found.");
                    return Task.CompletedTask;
                }


                // An existing destination is treated as already upgraded, which keeps reruns from
                // importing the entries a second time.
                if (fileSystemWrapper.IsFileExists(helper.HubDbFilePath))
                {
                    logger.LogInformation("Skip upgrading Hub Cache Db. Destination db file already exists.");
                    return Task.CompletedTask;
                }


                var sqliteSettings = new CacheFileDbSettings{DbFile = dbFile, KeepOpen = false};
                using (var sqliteProvider = new SqliteProviderWrapper(sqliteSettings, true, null))
                {

                    var cachedValues = sqliteProvider.Serialize(false);
                    // A null result makes the comparison false, as does an empty one, so no LiteDB
                    // provider is opened. The completion message is still logged.
                    if (cachedValues?.Count > 0)
                    {
                        var liteDbSettings = new CacheFileDbSettings { DbFile = helper.HubDbFilePath, KeepOpen = false };

                        // The using block disposes the LiteDB provider right after the import.
                        using (var liteDbCacheProvider = new LiteDbCacheProvider(liteDbSettings, false, null))
                        {
                            liteDbCacheProvider.Import(cachedValues);
                        }
                    }

                }

                logger.LogInformation("Completed upgrading Hub Cache Db.");
            }
            catch (Exception e)
            {
                // The exception is swallowed, so the caller cannot tell a failed migration from a
                // successful one.
                logger.LogError(e, "Error migrating hub cache db");
            }

            return Task.CompletedTask;
        }
    }
}
