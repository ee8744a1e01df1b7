using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Storage.LiteDB.Migration.DataMigration;
using EvviNo.Hub.Storage.LiteDB.Migration.DI;
using LiteDB;
using Microsoft.Extensions.DependencyInjection;
using Provider.LiteDB;
using Storage.Contexts;
using Xunit;

namespace Agent.Tests.DataMigration
{
    /// <summary>
    /// Each migration the agent runs at start (IMigrateDataHandler from AddDataMigrationServices, as the
    /// task scheduler resolves it), over old-shaped rows in the agent's LiteDB file.
    /// </summary>
    [Collection("BsonMapper.Global")]
    public class DataMigrationTests : IDisposable
    {
        private readonly FileDbContext context = new FileDbContext();

        public void Dispose() => Directory.Delete(Path.GetDirectoryName(context.DbFilePath), true);

        [Fact]
        public async Task AppDependency_OldIdBecomesApplicationId()
        {
            Seed("AppDependencyModel", new BsonDocument { ["_id"] = "app-1", ["DependencyId"] = "dep-1" });

            var doc = (await MigrateAndReadAsync("AppDependencyModel")).Single();
            Assert.Equal("app-1", doc["ApplicationId"].AsString);
            Assert.Equal("dep-1", doc["DependencyId"].AsString);
        }

        [Fact]
        public async Task CustomQueryDetail_GetsTheLoggedInUsersSid_OneRowPerQuery()
        {
            Seed("UserMapModel", User("1", "S-1-5-21-1", 3));
            Seed("CustomQueryDetailModel", new BsonDocument { ["_id"] = 1, ["Uuid"] = "q1" }, new BsonDocument { ["_id"] = 2, ["Uuid"] = "q1" });

            var doc = (await MigrateAndReadAsync("CustomQueryDetailModel")).Single();
            Assert.Equal("q1_S-1-5-21-1", doc["_id"].AsString);
            Assert.Equal("S-1-5-21-1", doc["UserSid"].AsString);
        }

        [Fact]
        public async Task CustomQueryDetail_WithoutLoggedInUser_KeepsTheOldRows()
        {
            Seed("CustomQueryDetailModel", new BsonDocument { ["_id"] = 1, ["Uuid"] = "q1" });

            var doc = (await MigrateAndReadAsync("CustomQueryDetailModel", migrated: false)).Single();
            Assert.Equal(1, doc["_id"].AsInt32);
            Assert.False(Exists("CustomQueryDetailModelTemp"));
        }

        [Fact]
        public async Task CustomQueryDetail_AnotherUsersRow_KeepsItsSid()
        {
            Seed("UserMapModel", User("1", "S-1-5-21-1", 3));
            Seed("CustomQueryDetailModel", new BsonDocument { ["_id"] = 1, ["Uuid"] = "q1", ["UserSid"] = "S-1-5-21-2" });

            Assert.Equal("q1_S-1-5-21-2", (await MigrateAndReadAsync("CustomQueryDetailModel")).Single()["_id"].AsString);
        }

        [Fact]
        public async Task AgentSetting_KeyBecomesTheId_FirstDuplicateWins_IdRowsOverride()
        {
            Seed("AgentSettingModel",
                new BsonDocument { ["Key"] = "A", ["Value"] = "1" },
                new BsonDocument { ["Key"] = "A", ["Value"] = "2" },
                new BsonDocument { ["Key"] = "B", ["Value"] = "old" },
                new BsonDocument { ["_id"] = "B", ["Value"] = "3" });

            var docs = await MigrateAndReadAsync("AgentSettingModel");
            Assert.Equal(new[] { "A=1", "B=3" }, docs.Select(d => d["_id"].AsString + "=" + d["Value"].AsString).OrderBy(s => s));
        }

        [Fact]
        public async Task ScriptWorkflowMap_MapsScriptStepsAndTrimsUnusedScripts()
        {
            var workflow = Guid.NewGuid();
            var used = Guid.NewGuid();
            Seed("WorkflowStepModel", new BsonDocument
            {
                ["_id"] = "step-1",
                ["WorkflowUuid"] = workflow.ToString(),
                ["Resource"] = "Windows10.ExecuteScript",
                ["Parameters"] = "{\"ScriptUuid\":\"" + used + "\"}",
            });
            Seed("ScriptDetailsModel", new BsonDocument { ["_id"] = used.ToString() }, new BsonDocument { ["_id"] = Guid.NewGuid().ToString() });

            var map = (await MigrateAndReadAsync("ScriptWorkflowMapModel")).Single();
            Assert.Equal(workflow, map["WorkflowUuid"].AsGuid);
            Assert.Equal(used, map["ScriptUuid"].AsGuid);
            Assert.Equal(new[] { used.ToString() }, Read("ScriptDetailsModel").Select(d => d["_id"].AsString));
        }

        [Fact]
        public async Task ScriptWorkflowMap_AlreadyMapped_KeepsTheOtherScripts()
        {
            var workflow = Guid.NewGuid();
            var used = Guid.NewGuid();
            Seed("WorkflowStepModel", new BsonDocument
            {
                ["_id"] = "step-1",
                ["WorkflowUuid"] = workflow.ToString(),
                ["Resource"] = "Windows10.ExecuteScript",
                ["Parameters"] = "{\"ScriptUuid\":\"" + used + "\"}",
            });
            Seed("ScriptWorkflowMapModel", new BsonDocument { ["WorkflowUuid"] = workflow, ["ScriptUuid"] = used });
            Seed("ScriptDetailsModel", new BsonDocument { ["_id"] = used.ToString() }, new BsonDocument { ["_id"] = Guid.NewGuid().ToString() });

            await MigrateAndReadAsync("ScriptWorkflowMapModel");
            Assert.Equal(2, Read("ScriptDetailsModel").Length);
        }

        [Fact]
        public async Task ProvisionJob_OneRowPerPolicyJob_PreferringTheQueuedOne()
        {
            Seed("ProvisionJobModel",
                new BsonDocument { ["_id"] = 1, ["PolicyJobId"] = 7, ["Status"] = 2, ["Name"] = "done" },
                new BsonDocument { ["_id"] = 2, ["PolicyJobId"] = 7, ["Status"] = 1, ["Name"] = "queued" });

            var doc = (await MigrateAndReadAsync("ProvisionJobModel")).Single();
            Assert.Equal(7, doc["_id"].AsInt32);
            Assert.Equal("queued", doc["Name"].AsString);
        }

        [Fact]
        public async Task DeviceSensorValue_KeyedByAttributeAndActiveUser()
        {
            Seed("UserMapModel", User("1", "S-1-5-21-7", 1));
            Seed("DeviceSensorValueModel", new BsonDocument { ["_id"] = "attr-1", ["SensorValues"] = "v" });

            var doc = (await MigrateAndReadAsync("DeviceSensorValueModel")).Single();
            Assert.Equal("attr-1_S-1-5-21-7", doc["_id"].AsString);
            Assert.Equal("v", doc["SensorValues"].AsString);
        }

        [Fact]
        public async Task BaselineStatus_KeepsTheFirstNonFailedRowPerBaseline()
        {
            var baseline = Guid.NewGuid();
            Seed("BaselineStatusModel",
                new BsonDocument { ["_id"] = 1, ["BaselineId"] = baseline, ["Status"] = 13 },
                new BsonDocument { ["_id"] = 2, ["BaselineId"] = baseline, ["Status"] = 2, ["BaselineName"] = "b" },
                new BsonDocument { ["_id"] = 3, ["BaselineId"] = baseline, ["Status"] = 2 });

            var doc = (await MigrateAndReadAsync("BaselineStatusModel")).Single();
            Assert.Equal(2, doc["_id"].AsInt32);
            Assert.Equal("b", doc["BaselineName"].AsString);
        }

        [Fact]
        public async Task BaselineStatus_KeepsTheAppliedRow()
        {
            var baseline = Guid.NewGuid();
            Seed("BaselineStatusModel",
                new BsonDocument { ["_id"] = 1, ["BaselineId"] = baseline, ["Status"] = 2 },
                new BsonDocument { ["_id"] = 2, ["BaselineId"] = baseline, ["Status"] = 12 });

            Assert.Equal(2, (await MigrateAndReadAsync("BaselineStatusModel")).Single()["_id"].AsInt32);
        }

        [Fact]
        public async Task UserMap_KeyedByUserUuid_DropsRowsWithoutOne()
        {
            var uuid = Guid.NewGuid().ToString();
            Seed("UserMapModel", User("1", "S-1", 1, uuid), User("2", "S-2", 2, "none"));

            var doc = (await MigrateAndReadAsync("UserMapModel")).Single();
            Assert.Equal(uuid, doc["_id"].AsString);
            Assert.Equal("S-1", doc["UserSid"].AsString);
        }

        [Fact]
        public async Task Scheduler_OldIdBecomesUuid_StateBecomesEnum()
        {
            var id = Guid.NewGuid();
            Seed("SchedulerModel", new BsonDocument { ["_id"] = id, ["ActionAndContext"] = "ctx", ["State"] = "Running", ["IntervalInMins"] = 5 });

            var doc = (await MigrateAndReadAsync("SchedulerModel")).Single();
            Assert.Equal(id, doc["Uuid"].AsGuid);
            Assert.Equal(1, doc["State"].AsInt32);
            Assert.Equal(5, doc["IntervalInMins"].AsInt32);
        }

        [Fact]
        public async Task LookupValue_OldTableIsEmptied()
        {
            Seed("LookUpValueModel", new BsonDocument { ["Name"] = "n", ["Value"] = "v" });

            Assert.Empty(await MigrateAndReadAsync("LookUpValueModel"));
            Assert.False(Exists("LookUpValueModelTemp"));
        }

        [Fact]
        public async Task SampleScheduler_KeyedBySampleType_LatestSendWins()
        {
            Seed("SampleSchedulerModel",
                new BsonDocument { ["SampleType"] = "hw", ["LastSentTime"] = "2020-01-01" },
                new BsonDocument { ["SampleType"] = "hw", ["LastSentTime"] = "2021-01-01", ["SampleHash"] = "h" });

            var doc = (await MigrateAndReadAsync("SampleSchedulerModel")).Single();
            Assert.Equal("hw", doc["_id"].AsString);
            Assert.Equal("2021-01-01", doc["LastSentTime"].AsString);
            Assert.Equal("h", doc["SampleHash"].AsString);
        }

        [Fact]
        public async Task WorkflowTrigger_GetsIsPausedFalse()
        {
            Seed("WorkflowTriggerModel", new BsonDocument { ["_id"] = 5L, ["ConfigBundleId"] = "cb" });

            var doc = (await MigrateAndReadAsync("WorkflowTriggerModel")).Single();
            Assert.Equal(5L, doc["_id"].AsInt64);
            Assert.Equal("cb", doc["ConfigBundleId"].AsString);
            Assert.False(doc["IsPaused"].AsBoolean);
        }

        [Fact]
        public async Task WorkflowResourceAction_OldIdBecomesResourceUuid()
        {
            Seed("WorkflowResourceActionModel", new BsonDocument { ["_id"] = "res-1", ["WorkflowUuid"] = "wf", ["Action"] = "Install" });

            var doc = (await MigrateAndReadAsync("WorkflowResourceActionModel")).Single();
            Assert.Equal("res-1", doc["ResourceUuid"].AsString);
            Assert.Equal("wf", doc["WorkflowUuid"].AsString);
            Assert.Equal("Install", doc["Action"].AsString);
        }

        [Fact]
        public async Task SensorLatestValues_GetTheEnrolledUsersSid()
        {
            Seed("UserMapModel", User("1", "S-1-5-21-9", 4));
            Seed("SensorLatestValuesModel", new BsonDocument { ["_id"] = Guid.NewGuid(), ["Value"] = "v" });

            Assert.Equal("S-1-5-21-9", (await MigrateAndReadAsync("SensorLatestValuesModel")).Single()["UserSid"].AsString);
        }

        [Fact]
        public async Task Profilex_KeyedByUserOrSystemSid_GroupsPointAtTheNewKey()
        {
            Seed("UserMapModel", User("1", "S-1-5-21-5", 1));
            Seed("ProfilexModel",
                new BsonDocument { ["_id"] = "p1", ["Name"] = "user.profile", ["UniqueId"] = "p1", ["ProfileContext"] = "User" },
                new BsonDocument { ["_id"] = "p2", ["Name"] = "device.profile", ["UniqueId"] = "p2", ["ProfileContext"] = "Device" });
            Seed("ProfileGroupModel", new BsonDocument { ["_id"] = "g1", ["Name"] = "device.profile", ["ProfileId"] = "p2" });

            var keys = (await MigrateAndReadAsync("ProfilexModel")).Select(d => d["_id"].AsString).OrderBy(k => k);
            Assert.Equal(new[] { "p1_S-1-5-21-5", "p2_S-1-5-18" }, keys);
            Assert.Equal("p2_S-1-5-18", Read("ProfileGroupModel").Single()["ProfileId"].AsString);
        }

        [Fact]
        public async Task Profilex_AGroupWithoutItsProfile_KeepsItsProfileId()
        {
            Seed("ProfilexModel", new BsonDocument { ["_id"] = "p2", ["Name"] = "device.profile", ["UniqueId"] = "p2", ["ProfileContext"] = "Device" });
            Seed("ProfileGroupModel",
                new BsonDocument { ["_id"] = "g1", ["Name"] = "device.profile", ["ProfileId"] = "p2" },
                new BsonDocument { ["_id"] = "g2", ["Name"] = "removed.profile", ["ProfileId"] = "p9" },
                new BsonDocument { ["_id"] = "g3", ["Name"] = "RegistryOperation", ["ProfileId"] = "p8" });

            Assert.Equal("p2_S-1-5-18", (await MigrateAndReadAsync("ProfilexModel")).Single()["_id"].AsString);
            Assert.Equal(new[] { "p2_S-1-5-18", "p9", "p8" }, Read("ProfileGroupModel").OrderBy(d => d["_id"].AsString).Select(d => d["ProfileId"].AsString));
        }

        [Fact]
        public async Task Profilex_DeviceProfilesWithoutUserOrGroups_AreKeyedBySystemSid()
        {
            Seed("ProfilexModel", new BsonDocument { ["_id"] = "p2", ["Name"] = "device.profile", ["UniqueId"] = "p2", ["ProfileContext"] = "Device" });

            Assert.Equal("p2_S-1-5-18", (await MigrateAndReadAsync("ProfilexModel")).Single()["_id"].AsString);
        }

        private static BsonDocument User(string id, string sid, int status, string uuid = null) =>
            new BsonDocument { ["_id"] = id, ["UserSid"] = sid, ["Status"] = status, ["UserUuid"] = uuid ?? Guid.NewGuid().ToString() };

        private void Seed(string collection, params BsonDocument[] docs)
        {
            using (var db = new LiteDatabase(context.GetConnectionString()))
            {
                db.GetCollection(collection, BsonAutoId.ObjectId).InsertBulk(docs);
            }
        }

        private BsonDocument[] Read(string collection)
        {
            using (var db = new LiteDatabase(context.GetConnectionString()))
            {
                return db.GetCollection(collection).FindAll().ToArray();
            }
        }

        private bool Exists(string collection)
        {
            using (var db = new LiteDatabase(context.GetConnectionString()))
            {
                return db.CollectionExists(collection);
            }
        }

        private async Task<BsonDocument[]> MigrateAndReadAsync(string collection, bool migrated = true)
        {
            using (var services = new ServiceCollection()
                .AddLogging()
                .AddSingleton<IDbContext>(context)
                .AddDataMigrationServices()
                .BuildServiceProvider())
            {
                Assert.Equal(migrated, await services.GetRequiredService<IMigrateDataHandler>().MigrateAsync());
            }

            Assert.False(Exists(collection + "Temp"));
            return Read(collection);
        }

        /// <summary>The agent's database file, in a folder of its own.</summary>
        private sealed class FileDbContext : IDbContext
        {
            public string DbPassword { get; set; } = "test-key";

            public string DbFilePath { get; set; } = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, "hubagent.litedb");

            public string GetConnectionString() => "FileName=" + DbFilePath + ";Password='" + DbPassword + "';Connection='Shared'";

            public ILiteDbContextAsync GetAsyncStorageContext() => null;

            public void Dispose()
            {
            }
        }
    }
}
