using System;
using System.IO;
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
            Utils.Initialize(NullLogger.Instance, null);
            // The test runner loads System.Data.SQLite from a shadow copy, where Mono then looks for the native
            // SQLite.Interop.dll that the program finds in its own folder.
            var shadowFolder = Path.GetDirectoryName(typeof(System.Data.SQLite.SQLiteConnection).Assembly.Location);
            var nativeLibrary = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite.Interop.dll");
            if (File.Exists(nativeLibrary) && !File.Exists(Path.Combine(shadowFolder, "SQLite.Interop.dll")))
                File.Copy(nativeLibrary, Path.Combine(shadowFolder, "SQLite.Interop.dll"));
            var folder = Path.Combine(Path.GetTempPath(), "hubcache_" + ObjectId.GenerateNewId());
            Directory.CreateDirectory(folder);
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
    }
}
