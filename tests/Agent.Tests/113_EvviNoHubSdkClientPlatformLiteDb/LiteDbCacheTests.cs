using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.LiteDbCache;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.ClientPlatformLiteDbCache
{
    public class LiteDbCacheTests
    {
        private static LiteDbCacheProviderFactory NewCacheFile()
        {
            Utils.Initialize(NullLogger.Instance, null);
            var folder = Path.Combine(Path.GetTempPath(), "hubcache_" + ObjectId.GenerateNewId());
            Directory.CreateDirectory(folder);
            return new LiteDbCacheProviderFactory(new CacheFileDbSettings { DbFile = Path.Combine(folder, "HubClientDb.db"), DbPassword = "secret" });
        }

        [Fact]
        public async Task StoredDataIsReadBackFromTheCacheFile()
        {
            var factory = NewCacheFile();
            using (var provider = factory.CreateProvider())
            using (var table = provider.GetCache("HubConfigurations"))
            {
                Assert.True(table.SetData("BadgeCount", 3) >= 0);
                Assert.True(table.SetData("Apps", new TestMessage { StringValue = "notepad" }) >= 0);
            }

            using (var provider = factory.CreateProvider())
            using (var table = provider.GetCache("HubConfigurations", false))
            {
                Assert.Equal(3, table.GetData<int>("BadgeCount"));
                Assert.Equal("notepad", (await table.GetDataAsync<TestMessage>("Apps")).StringValue);
                Assert.Equal(new[] { "Apps", "BadgeCount" }, table.ListRecordNames().Where(x => !x.StartsWith("$")).OrderBy(x => x));
                Assert.Equal(1, table.DeleteRecords("BadgeCount"));
                Assert.Equal(0, table.GetData<int>("BadgeCount"));
            }
        }

        [Fact]
        public async Task AnUpdateNamingAStaleHashChangesNothing()
        {
            using (var provider = NewCacheFile().CreateProvider())
            using (var table = provider.GetCache("AppsV2"))
            {
                table.SetData("app", "v1");
                var record = table.GetRecord("app");

                var stale = new CacheRecord { Name = "app", Data = "v2".ToHubData() };
                stale.PrepareRecord();
                Assert.True(await table.UpdateRecordAsync(stale, "not-the-hash") <= 0);
                Assert.Equal("v1", table.GetData<string>("app"));

                Assert.True(await table.UpdateRecordAsync(stale, record.Hash) > 0);
                Assert.Equal("v2", table.GetData<string>("app"));
            }
        }
    }
}
