using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Core.Model;
using LanvaRen.UEM.WorkflowEngine;
using Microsoft.Extensions.Logging.Abstractions;
using Provider.SqlLite;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Utilities.GenericHelper;
using Xunit;

namespace Agent.Tests.LegacySqliteProvider
{
    public class SqliteProviderTests
    {
        /// <summary>
        /// A setting saved through the legacy store lands in the SQLite file and comes back through the EF6 model.
        /// </summary>
        [Fact]
        public void AgentSettingIsWrittenToAndReadFromTheSqliteFile()
        {
            var file = LegacyDatabase.Create("CREATE TABLE AgentSetting (Id nvarchar PRIMARY KEY NOT NULL, [Key] nvarchar, [Value] nvarchar)");
            var provider = new AgentSettingsProvider(LegacyDatabase.Helper(file), NullLogger<AgentSettingsProvider>.Instance);

            Assert.True(provider.SaveAgentSetting(new AgentSettingModel { Key = "ServerUrl", Value = "https://one" }));
            Assert.True(provider.SaveAgentSetting(new AgentSettingModel { Key = "ServerUrl", Value = "https://two" }));

            Assert.Equal("https://two", provider.GetSettings("ServerUrl").Value);
            using (var connection = new SQLiteConnection("data source=" + file))
            {
                connection.Open();
                Assert.Equal("https://two", new SQLiteCommand("select [Value] from AgentSetting where [Key] = 'ServerUrl'", connection).ExecuteScalar());
                Assert.Equal(1L, new SQLiteCommand("select count(*) from AgentSetting", connection).ExecuteScalar());
            }
        }

        /// <summary>
        /// A profile group setting saved again under a new id, its key in another case, replaces the old row.
        /// </summary>
        [Fact]
        public void ProfileGroupSettingSavedAgainReplacesTheOldRow()
        {
            var file = LegacyDatabase.Create("CREATE TABLE profileGroupSetting (name nvarchar, value nvarchar, profileGpId nvarchar, profileGpSettingsId nvarchar PRIMARY KEY NOT NULL)");
            var provider = new ProfileGroupSettingProvider(LegacyDatabase.Helper(file), NullLogger<ProfileGroupSettingProvider>.Instance);

            Assert.True(provider.SaveProfileGroupSetting(new ProfileGroupSettingModel { Id = "1", ProfileGroupId = "g1", Name = "Password", Value = "old" }));
            Assert.True(provider.SaveProfileGroupSetting(new ProfileGroupSettingModel { Id = "2", ProfileGroupId = "g1", Name = "PASSWORD", Value = "new" }));

            var setting = Assert.Single(provider.SelectProfileGroupSettingByPgId("g1"));
            Assert.Equal("new", setting.Value);
        }

        /// <summary>
        /// A workflow comes back with its steps (the model's Workflow-WorkflowStep association).
        /// </summary>
        [Fact]
        public async Task WorkflowComesBackWithItsSteps()
        {
            var file = LegacyDatabase.Create(
                "CREATE TABLE Workflow (Uuid TEXT NOT NULL PRIMARY KEY, Name TEXT, Type TEXT NOT NULL, Comment TEXT, Version TEXT NOT NULL, StartAt TEXT NOT NULL, SchemaVersion TEXT NOT NULL)",
                "CREATE TABLE WorkflowStep (Uuid TEXT PRIMARY KEY NOT NULL, Name TEXT NOT NULL, Type TEXT NOT NULL, WorkflowUuid TEXT REFERENCES Workflow (Uuid) NOT NULL, Resource TEXT, Children TEXT, Parameters TEXT, Next TEXT, [End] BOOLEAN NOT NULL, Scope TEXT, Retries TEXT, Catches TEXT, TimeoutSeconds Integer NOT NULL default 0, TimeWindowPolicy TEXT)");
            var repository = new WorkflowRepository(LegacyDatabase.Helper(file));
            var workflowUuid = Guid.NewGuid();
            var stepUuid = Guid.NewGuid();

            Assert.True(await repository.SaveWorkflowAsync(new Workflow
            {
                WorkflowUuid = workflowUuid,
                WorkflowName = "install",
                Version = "1",
                SchemaVersion = "1",
                StartAt = stepUuid,
                Steps = new List<WorkflowStep> { new WorkflowStep { StepUuid = stepUuid, StepName = "first", WorkflowUuid = workflowUuid, End = true, TimeoutSeconds = 30 } }
            }));

            var workflow = await repository.GetWorkflowAsync(workflowUuid);
            var step = Assert.Single(workflow.Steps);
            Assert.Equal("install", workflow.WorkflowName);
            Assert.Equal(stepUuid, step.StepUuid);
            Assert.True(step.End);
            Assert.Equal(30, step.TimeoutSeconds);
            Assert.Null(await repository.GetWorkflowAsync(Guid.NewGuid()));
        }

        /// <summary>
        /// The sensor samples taken after a reference sample come back, in time order across a year's end
        /// (the timestamps are stored month first).
        /// </summary>
        [Fact]
        public void CustomQueriesAfterAReferenceSampleComeBack()
        {
            var file = LegacyDatabase.Create(
                "CREATE TABLE InterrogatorHash (TransactionIdentifier nvarchar PRIMARY KEY, SampleType nvarchar, [Timestamp] nvarchar)",
                "CREATE TABLE CustomQuerySampleHashMapping (SampleHash nvarchar PRIMARY KEY, DeviceAttributes nvarchar)",
                "INSERT INTO InterrogatorHash VALUES ('before', 'custom', '12/30/2025 08:00:00'), ('reference', 'custom', '12/31/2025 08:00:00'), ('after', 'custom', '01/02/2026 08:00:00')",
                "INSERT INTO CustomQuerySampleHashMapping VALUES ('before', 'a'), ('after', 'c')");

            var queries = new CustomQueryProvider(LegacyDatabase.Helper(file)).GetCustomQueriesFromReferencePoint("reference");

            Assert.Equal(new[] { "c" }, queries);
        }

        /// <summary>
        /// Each saved sensor keeps its own last reported value, under the id of its own row.
        /// </summary>
        [Fact]
        public void SavedSensorsKeepTheirOwnLastReportedValues()
        {
            var file = LegacyDatabase.Create(
                "CREATE TABLE CustomQueryDetails (Id INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, Uuid nvarchar NOT NULL, QueryType nvarchar, AttributeGroup nvarchar, ValueDataType nvarchar, IncludeInSmartGroups boolean, UseAsLookupValue boolean, [MaxLength] int, CommandDefinition nvarchar, ExecutionContext nvarchar, [Timeout] int, SampleTrigger int, TriggerEvent nvarchar, TriggerSchedule nvarchar, Name VARCHAR, OrganizationGroupUuid VARCHAR, ExecutionArchitecture nvarchar, ScriptUuid VARCHAR (255))",
                "CREATE TABLE CustomQueryLatestValues (AttributeId int PRIMARY KEY, [Value] nvarchar)");
            var provider = new CustomQueryProvider(LegacyDatabase.Helper(file));

            Assert.True(provider.SaveCustomQuery(new CustomQueryDetailModel { Uuid = "disk-uuid", Name = "disk", SubscribedEvents = new List<CustomQueryEvent>(), LastReportedValue = "10" }));
            Assert.True(provider.SaveCustomQuery(new CustomQueryDetailModel { Uuid = "memory-uuid", Name = "memory", SubscribedEvents = new List<CustomQueryEvent>(), LastReportedValue = "20" }));

            using (var connection = new SQLiteConnection("data source=" + file))
            {
                connection.Open();
                var value = "select v.[Value] from CustomQueryLatestValues v join CustomQueryDetails d on d.Id = v.AttributeId where d.Uuid = ";
                Assert.Equal("10", new SQLiteCommand(value + "'disk-uuid'", connection).ExecuteScalar());
                Assert.Equal("20", new SQLiteCommand(value + "'memory-uuid'", connection).ExecuteScalar());
            }
        }

        /// <summary>
        /// A look-up value is found by its name.
        /// </summary>
        [Fact]
        public async Task LookUpValueIsFoundByName()
        {
            var file = LegacyDatabase.Create(
                "CREATE TABLE LookUpValue (Id nvarchar PRIMARY KEY NOT NULL, Name nvarchar, Value nvarchar)",
                "INSERT INTO LookUpValue VALUES ('1', 'DeviceName', 'pc-1')");

            Assert.Equal("pc-1", await new LookUpValueProvider(LegacyDatabase.Helper(file)).GetLookUpValueAsync("DeviceName"));
        }

        /// <summary>
        /// A second device's status of a step that another device already reported is stored, and read back by step.
        /// </summary>
        [Fact]
        public async Task StepStatusOfASecondDeviceIsStored()
        {
            var file = LegacyDatabase.Create(
                "CREATE TABLE WorkflowStatus (WorkflowUuid TEXT NOT NULL, ContextIdentifier TEXT NOT NULL, Status TEXT, LastModifiedOn DATETIME NOT NULL, PRIMARY KEY (WorkflowUuid, ContextIdentifier))",
                "CREATE TABLE WorkflowStepStatus (StepUuid TEXT NOT NULL, ContextIdentifier TEXT NOT NULL, Status TEXT NOT NULL, Reason TEXT, LastModifiedOn DATETIME NOT NULL, Input TEXT, Output TEXT, ExecutionErrorCode TEXT, IsErrorCaught BOOLEAN NOT NULL DEFAULT 0, AttemptedRetryPlan TEXT, PRIMARY KEY (StepUuid, ContextIdentifier))");
            var repository = new WorkflowStatusRepository(LegacyDatabase.Helper(file));
            var stepUuid = Guid.NewGuid();
            var secondDevice = Guid.NewGuid();

            Assert.True(await repository.AddOrUpdateWorkflowStepStatusAsync(new[] { new DeviceWorkflowStep { StepUuid = stepUuid, DeviceUuid = Guid.NewGuid() } }));
            Assert.True(await repository.AddOrUpdateWorkflowStepStatusAsync(new[] { new DeviceWorkflowStep { StepUuid = stepUuid, DeviceUuid = secondDevice } }));

            var status = Assert.Single(await repository.GetWorkflowStepsStatusesAsync(new[] { stepUuid }, secondDevice));
            Assert.Equal(stepUuid, status.StepUuid);
        }

        /// <summary>
        /// The provision jobs come back with their products (read under the database lock their reader holds).
        /// </summary>
        [Fact]
        public void ProvisionJobsComeBackWithTheirProducts()
        {
            var file = LegacyDatabase.Create(
                "CREATE TABLE productProvisionJob (Id nvarchar PRIMARY KEY NOT NULL, Name nvarchar, Status int NOT NULL, ResultCode int NOT NULL, Logs nvarchar, ConditionsPayload nvarchar, ProcessDateTime datetime, Description nvarchar, Frequency int NOT NULL, InterrrogaterSent bit NOT NULL, PauseResume int NOT NULL, RetryCount int NOT NULL, LogFileHash nvarchar)",
                "CREATE TABLE FileAndAction (Id nvarchar PRIMARY KEY NOT NULL, Status int NOT NULL, Version int NOT NULL, Payload nvarchar, ProvisionJobId int NOT NULL, Name nvarchar, IsPersistant int NOT NULL)",
                "INSERT INTO productProvisionJob VALUES ('7', 'job', 0, 0, NULL, NULL, NULL, NULL, 0, 0, 0, 0, NULL)",
                "INSERT INTO FileAndAction VALUES ('12', 0, 1, NULL, 7, 'files', 0)");

            var read = Task.Run(() => new ProvisionJobProvider(LegacyDatabase.Helper(file)).SelectAllProvisionJobs());

            Assert.True(read.Wait(TimeSpan.FromSeconds(30)), "the read did not end");
            Assert.Single(Assert.Single(read.Result).Products);
        }
    }

    /// <summary>
    /// A legacy SQLite file made for a test, and the agent's helper naming it.
    /// </summary>
    internal static class LegacyDatabase
    {
        public static string Create(params string[] schema)
        {
            // The test runner loads System.Data.SQLite from a shadow copy, where Mono then looks for the native
            // SQLite.Interop.dll that the program finds in its own folder.
            var shadowFolder = Path.GetDirectoryName(typeof(SQLiteConnection).Assembly.Location);
            var nativeLibrary = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite.Interop.dll");
            if (File.Exists(nativeLibrary) && !File.Exists(Path.Combine(shadowFolder, "SQLite.Interop.dll")))
                File.Copy(nativeLibrary, Path.Combine(shadowFolder, "SQLite.Interop.dll"));

            var folder = Path.Combine(Path.GetTempPath(), "legacydb_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "awWindowsAgentProviderDb_Sqlite.sqlite");
            using (var connection = new SQLiteConnection("data source=" + file))
            {
                connection.Open();
                foreach (var statement in schema)
                    new SQLiteCommand(statement, connection).ExecuteNonQuery();
            }

            return file;
        }

        /// <summary>
        /// The helper gives the connection string without the database key: the Linux build of SQLite.Interop has no
        /// encryption (its sqlite3_key is missing).
        /// </summary>
        public static IHelper Helper(string file) => (IHelper)new HelperStandIn("data source=" + file).GetTransparentProxy();

        private sealed class HelperStandIn : RealProxy
        {
            private readonly string connectionString;

            public HelperStandIn(string connectionString)
                : base(typeof(IHelper))
            {
                this.connectionString = connectionString;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return call.MethodName == "get_" + nameof(IHelper.ConnectionString)
                    ? new ReturnMessage(connectionString, null, 0, call.LogicalCallContext, call)
                    : new ReturnMessage(new NotSupportedException(call.MethodName), call);
            }
        }
    }
}
