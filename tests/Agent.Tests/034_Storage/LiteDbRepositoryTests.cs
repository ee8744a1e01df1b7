using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using LiteDB.Async;
using Storage.LiteDB.Repositories;
using Xunit;

namespace Agent.Tests.Storage
{
    public class LiteDbRepositoryTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".litedb");

        public void Dispose() => File.Delete(file);

        [Fact]
        public async Task Settings_LandInTheFileAndComeBackAfterReopening()
        {
            using (var db = new LiteDatabaseAsync($"Filename={file};Connection=shared"))
            {
                IAgentSettingRepository repo = new AgentSettingRepository(db);
                await repo.UpsertAsync(new AgentSettingModel { Key = "a", Value = "1" });
                await repo.UpsertAsync(new AgentSettingModel { Key = "a", Value = "2" });
                await repo.InsertManyAsync(new[] { new AgentSettingModel { Key = "b", Value = "3" } });
            }

            using (var db = new LiteDatabaseAsync($"Filename={file};Connection=shared"))
            {
                var all = (await new AgentSettingRepository(db).GetAllAsync()).OrderBy(s => s.Key).ToList();
                Assert.Equal(new[] { "a:2", "b:3" }, all.Select(s => s.Key + ":" + s.Value));
            }
        }

        [Fact]
        public async Task Delete_RemovesOnlyTheNamedKeys()
        {
            using var db = new LiteDatabaseAsync($"Filename={file};Connection=shared");
            var repo = new AgentSettingRepository(db);
            await repo.InsertManyAsync(new[] { "a", "b", "c" }.Select(k => new AgentSettingModel { Key = k, Value = k }));

            Assert.Equal(2, await repo.DeleteAsync(new[] { "a", "c" }));
            Assert.Equal(1, await repo.DeleteAsync(new AgentSettingModel { Key = "b" }));
            Assert.Empty(await repo.GetManyAsync(s => s.Key != null));
        }
    }
}
