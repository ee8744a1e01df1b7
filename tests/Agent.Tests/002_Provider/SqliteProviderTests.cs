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
