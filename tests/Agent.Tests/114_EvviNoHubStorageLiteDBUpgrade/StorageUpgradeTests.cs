using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Core.Provider;
using EvviNo.Hub.Storage.LiteDB.Upgrade;
using EvviNo.Hub.Storage.LiteDB.Upgrade.DI;
using EvviNo.Hub.Storage.LiteDB.Upgrade.SqliteSchemaMigration;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Utilities.GenericHelper;
using Xunit;

namespace Agent.Tests.StorageLiteDbUpgrade
{
    public class StorageUpgradeTests
    {
        /// <summary>
        /// A legacy SQLite store left by an older agent is brought to the last SQLite schema and its rows land in hubagent.litedb.
        /// </summary>
        [Fact]
        public async Task LegacyRowsAreMovedIntoTheLiteDbStore()
        {
            var folder = Path.Combine(Path.GetTempPath(), "storageupgrade_" + Guid.NewGuid().ToString("N"));
            var sqliteFile = LegacyStore.Create(folder, 201000,
                "INSERT INTO AgentSetting (Id, [Key], [Value]) VALUES ('1', 'ServerUrl', 'https://uem.example')",
                "INSERT INTO AccessToken (Token) VALUES ('token-1')");
            var helper = new HelperStandIn(new Dictionary<string, object>
            {
                ["ConnectionString"] = "data source=" + sqliteFile,
                ["DbFilePath"] = Path.Combine(folder, "hubagent.litedb"),
                ["HubDbFilePath"] = Path.Combine(folder, "hubCacheDb.litedb"),
                ["AgentBinaryPath"] = folder,
                ["GetDecryptedDatabaseKey"] = "litedb-key",
                ["GetCurrentUserSid"] = "S-1-5-18",
                ["GetCurrentUserSidAsync"] = Task.FromResult("S-1-5-18"),
            });
            var services = new ServiceCollection().AddLogging().AddSingleton((IHelper)helper.GetTransparentProxy());
            using (var serviceProvider = services.AddProvider().AddWin32UtilitiesMinimum().AddUpgradeProviders().BuildServiceProvider())
            {
                var handler = serviceProvider.GetRequiredService<IStorageUpgradeHandler>();
                Assert.False(await handler.DataMigratedAsync());

                Assert.True(await handler.HandleStorageUpgradeAsync());

                Assert.True(await handler.DataMigratedAsync());
                Assert.Equal("https://uem.example", (await serviceProvider.GetRequiredService<IAgentSettingsProvider>().GetSettingsAsync("ServerUrl")).Value);
                Assert.Equal("token-1", (await serviceProvider.GetRequiredService<IAccessTokenProvider>().GetTokenAsync()).Token);
            }

            Assert.True(File.Exists(Path.Combine(folder, "hubagent.litedb")));
            Assert.Equal("210707", LegacyStore.Scalar(sqliteFile, "select VersionId from databaseVersion"));
        }

        /// <summary>
        /// A schema step that fails stops the upgrade before any row is moved.
        /// </summary>
        [Fact]
        public async Task AFailingSchemaStepStopsTheUpgrade()
        {
            var folder = Path.Combine(Path.GetTempPath(), "storageupgrade_" + Guid.NewGuid().ToString("N"));
            // At version 4 the next step alters a column, which SQLite cannot do.
            var sqliteFile = LegacyStore.Create(folder, 4, "INSERT INTO AgentSetting (Id, [Key], [Value]) VALUES ('1', 'ServerUrl', 'https://uem.example')");
            var helper = new HelperStandIn(new Dictionary<string, object>
            {
                ["ConnectionString"] = "data source=" + sqliteFile,
                ["DbFilePath"] = Path.Combine(folder, "hubagent.litedb"),
                ["GetDecryptedDatabaseKey"] = "litedb-key",
            });
            var services = new ServiceCollection().AddLogging().AddSingleton((IHelper)helper.GetTransparentProxy());
            using (var serviceProvider = services.AddProvider().AddWin32UtilitiesMinimum().AddUpgradeProviders().BuildServiceProvider())
            {
                var handler = serviceProvider.GetRequiredService<IStorageUpgradeHandler>();

                Assert.False(await handler.HandleStorageUpgradeAsync());

                Assert.False(await handler.DataMigratedAsync());
                Assert.Null(await serviceProvider.GetRequiredService<IAgentSettingsProvider>().GetSettingsAsync("ServerUrl"));
            }

            Assert.Equal("4", LegacyStore.Scalar(sqliteFile, "select VersionId from databaseVersion"));
        }
    }

    /// <summary>
    /// A legacy SQLite store as an older agent left it: the first tables, then the upgrade steps up to a version.
    /// </summary>
    internal static class LegacyStore
    {
        private static readonly string[] FirstTables =
        {
            "CREATE TABLE databaseVersion (VersionId nvarchar PRIMARY KEY NOT NULL)",
            "CREATE TABLE AgentSetting (Id nvarchar PRIMARY KEY NOT NULL, [Key] nvarchar, [Value] nvarchar(255))",
            "CREATE TABLE productProvisionJob (Id nvarchar(100) PRIMARY KEY NOT NULL, Name nvarchar(100), Status int NOT NULL, ResultCode int NOT NULL, Logs nvarchar, ConditionsPayload nvarchar, ProcessDateTime datetime, Description nvarchar, Frequency int NOT NULL, InterrrogaterSent boolean NOT NULL)",
            "CREATE TABLE productProvisionPackage (Id nvarchar PRIMARY KEY NOT NULL, Version nvarchar, Name nvarchar, InstallType nvarchar, Payload nvarchar, InstalledStatus int, Priority int, PackageId int NOT NULL, FailureDescription nvarchar, Description nvarchar)",
            "CREATE TABLE profileGroup (name nvarchar, type nvarchar, profileId nvarchar, PGID nvarchar PRIMARY KEY NOT NULL)",
            "CREATE TABLE profileGroupSetting (name nvarchar, value nvarchar, profileGpId nvarchar, profileGpSettingsId nvarchar PRIMARY KEY NOT NULL)",
            "CREATE TABLE profilex (name nvarchar(200), uniqueId nvarchar(200), profileId nvarchar(40) PRIMARY KEY NOT NULL, Status nvarchar(255))",
            "CREATE TABLE FileAndAction (Id nvarchar(100) PRIMARY KEY NOT NULL, Status int NOT NULL, Version int NOT NULL, Payload nvarchar, ProvisionJobId int NOT NULL, Name varchar(200), IsPersistant int NOT NULL)",
            "CREATE TABLE CustomQueryLatestValues (AttributeId int PRIMARY KEY, [Value] nvarchar)",
        };

        public static string Create(string folder, int version, params string[] rows)
        {
            // The test runner loads System.Data.SQLite from a shadow copy, where Mono then looks for the native
            // SQLite.Interop.dll that the program finds in its own folder.
            var shadowFolder = Path.GetDirectoryName(typeof(SQLiteConnection).Assembly.Location);
            var nativeLibrary = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite.Interop.dll");
            if (File.Exists(nativeLibrary) && !File.Exists(Path.Combine(shadowFolder, "SQLite.Interop.dll")))
                File.Copy(nativeLibrary, Path.Combine(shadowFolder, "SQLite.Interop.dll"));

            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "awWindowsAgentProviderDb_Sqlite.sqlite");
            // Step 5 alters a column, which SQLite cannot do: the store is made as one that already had the wider column.
            var steps = SqliteSchemaUtils.UpgradeQueries.Where(step => step.Key <= version && step.Key != 5).OrderBy(step => step.Key).SelectMany(step => step.Value);
            using (var connection = new SQLiteConnection("data source=" + file))
            {
                connection.Open();
                foreach (var statement in FirstTables.Concat(steps).Concat(rows))
                    new SQLiteCommand(statement, connection).ExecuteNonQuery();
                new SQLiteCommand("INSERT INTO databaseVersion (VersionId) VALUES ('" + version + "')", connection).ExecuteNonQuery();
            }

            return file;
        }

        public static object Scalar(string file, string query)
        {
            using (var connection = new SQLiteConnection("data source=" + file))
            {
                connection.Open();
                return new SQLiteCommand(query, connection).ExecuteScalar();
            }
        }
    }

    /// <summary>
    /// The agent's helper naming the test's files (without the SQLite key: the Linux build of SQLite.Interop has no encryption).
    /// </summary>
    internal sealed class HelperStandIn : RealProxy
    {
        private readonly IDictionary<string, object> values;

        public HelperStandIn(IDictionary<string, object> values)
            : base(typeof(IHelper))
        {
            this.values = values;
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var name = call.MethodName.StartsWith("get_") ? call.MethodName.Substring(4) : call.MethodName;
            return values.TryGetValue(name, out var value)
                ? new ReturnMessage(value, null, 0, call.LogicalCallContext, call)
                : new ReturnMessage(new NotSupportedException(call.MethodName), call);
        }
    }
}
