using System;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.LiteDbCache;
using EvviNo.Hub.Sdk.ClientPlatform.SqliteCache;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.ClientPlatformSqliteCache
{
    public class SqliteCacheTests
    {
        /// <summary>
        /// The old SQLite cache file is read back and its persistent caches carried into the LiteDB one, as the
        /// storage upgrade (HubCacheUpgradeProvider) does.
        /// </summary>
        [Fact]
        public void PersistentDataOfAnSqliteCacheIsCarriedIntoTheLiteDbCache()
        {
            var folder = NewFolder();
            var sqliteSettings = new CacheFileDbSettings { DbFile = Path.Combine(folder, "HubClientDb.sqlite") };

            using (var provider = new SqliteCacheProviderFactory(sqliteSettings).CreateProvider())
            {
                using (var apps = provider.GetCache("Apps"))
                {
                    apps.SetPersistent(true);
                    Assert.True(apps.SetData("app", "notepad") >= 0);
                }

                using (var session = provider.GetCache("Session"))
                    session.SetData("user", "gone");
            }

            using (var sqlite = new SqliteCacheProvider(sqliteSettings, true))
            using (var liteDb = new LiteDbCacheProvider(new CacheFileDbSettings { DbFile = Path.Combine(folder, "HubClientDb.db") }))
            {
                var serialized = sqlite.Serialize(false);
                Assert.Equal(new[] { "Apps" }, serialized.Keys);

                liteDb.Import(serialized);
                using (var apps = liteDb.GetCache("Apps", false))
                    Assert.Equal("notepad", apps.GetData<string>("app"));
            }
        }

        /// <summary>
        /// Data set through a connection handed to the table goes through that connection: inside its transaction,
        /// and undone with it.
        /// </summary>
        [Fact]
        public async Task DataSetOnAGivenConnectionIsPartOfItsTransaction()
        {
            using (var provider = new SqliteCacheProvider(new CacheFileDbSettings { DbFile = Path.Combine(NewFolder(), "HubClientDb.sqlite") }))
            using (var apps = (SqliteCacheTable)provider.GetCache("Apps"))
            using (var connection = provider.CreateConnection())
            {
                using (var transaction = ((SQLiteConnection)connection.Connection).BeginTransaction())
                {
                    Assert.Equal(1, apps.SetData("app", "notepad", connection));
                    Assert.Equal(1, await apps.SetDataAsync("tool", "paint", connection));
                    transaction.Rollback();
                }

                Assert.Null(apps.GetData<string>("app"));
                Assert.Null(apps.GetData<string>("tool"));
            }
        }

        private static string NewFolder()
        {
            Utils.Initialize(NullLogger.Instance, null);
            // The test runner loads System.Data.SQLite from a shadow copy, where Mono then looks for the native
            // SQLite.Interop.dll that the program finds in its own folder.
            var shadowFolder = Path.GetDirectoryName(typeof(SQLiteConnection).Assembly.Location);
            var nativeLibrary = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite.Interop.dll");
            if (File.Exists(nativeLibrary) && !File.Exists(Path.Combine(shadowFolder, "SQLite.Interop.dll")))
                File.Copy(nativeLibrary, Path.Combine(shadowFolder, "SQLite.Interop.dll"));
            var folder = Path.Combine(Path.GetTempPath(), "hubcache_" + ObjectId.GenerateNewId());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
