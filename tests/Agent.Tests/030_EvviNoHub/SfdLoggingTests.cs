using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvviNo.Hub.SfdAgent.Logging;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Agent.Tests.SfdLogging
{
    [Collection("HubLogging")]
    public class SfdLoggingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "sfdlog_" + Guid.NewGuid().ToString("N"));

        public SfdLoggingTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private class RecordingTcpClient : ITcpClientWrapper
        {
            public string Target { get; private set; }

            public void Connect(string hostname, int port) => Target = hostname + ":" + port;

            public void Dispose()
            {
            }
        }

        [Fact]
        public void SfdLoggerWritesItsFileWithTheConfiguredLimits()
        {
            var settingsFile = Path.Combine(folder, "Logging.Sfd.json");
            File.WriteAllText(settingsFile, "{ \"Serilog\": { \"MinimumLevel\": { \"Default\": \"Information\" } }, \"SfdLog\": { \"FileSizeLimitBytes\": 1000000, \"RetentionDays\": 7 } }");

            var services = new ServiceCollection();
            var (retentionDays, fileSize) = services.ConfigureLogger(folder, "sfd-.log", false, null, settingsFile);
            using (var provider = services.BuildServiceProvider())
            {
                var logger = provider.GetRequiredService<ILogger<SfdLoggingTests>>();
                logger.LogInformation("Deployment {Name} started", "app1");
                logger.LogDebug("Below the configured level");
            }

            Assert.Equal((7, 1000000L), (retentionDays, fileSize));
            var log = string.Join("\n", Directory.GetFiles(folder, "sfd-*.log").Select(File.ReadAllText));
            Assert.Matches(@"\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} \[\d+ : \d+\] \[INF\]   Deployment ""app1"" started", log);
            Assert.DoesNotContain("Below the configured level", log);
        }

        [Theory]
        [InlineData("{ \"SfdLog\": { \"FileSizeLimitBytes\": 1000, \"RetentionDays\": 3 } }", 3, 1000L)]
        [InlineData("{ \"SfdLog\": { \"FileSizeLimitBytes\": 1000 } }", 14, 52428800L)]
        public void SfdLogLimitsAreReadOnlyWhenBothAreGiven(string json, int days, long size)
        {
            var file = Path.Combine(folder, "limits.json");
            File.WriteAllText(file, json);
            var configuration = new ConfigurationBuilder().AddJsonFile(file).Build();

            Assert.Equal((days, size), ServiceCollectionExtensions.LoadHubwLogConfiguration(configuration));
        }

        [Fact]
        public void UnreadableSettingsAreReplacedByTheDefaults()
        {
            var settingsFile = Path.Combine(folder, "Logging.Bad.json");
            File.WriteAllText(settingsFile, "{ not json");

            var (_, level, days, size) = ServiceCollectionExtensions.LoadConfigFile(new Serilog.LoggerConfiguration(), settingsFile);

            Assert.Equal((LogLevel.Debug, 14, 52428800L), (level, days, size));
            Assert.Contains("\"Default\" : \"Debug\"", File.ReadAllText(settingsFile));
        }

        [Fact]
        public void ASerilogLevelNameIsReadAndTheFileKept()
        {
            var settingsFile = Path.Combine(folder, "Logging.Verbose.json");
            const string json = "{ \"Serilog\": { \"MinimumLevel\": { \"Default\": \"Verbose\" } } }";
            File.WriteAllText(settingsFile, json);

            var (_, level, _, _) = ServiceCollectionExtensions.LoadConfigFile(new Serilog.LoggerConfiguration(), settingsFile);

            Assert.Equal(LogLevel.Trace, level);
            Assert.Equal(json, File.ReadAllText(settingsFile));
        }

        [Fact]
        public void ExpiredLogsAreDeletedOneFolderDeep()
        {
            var sub = Directory.CreateDirectory(Path.Combine(folder, "sub", "deeper")).Parent.FullName;
            var old = DateTime.Now.AddDays(-20);
            string Make(string path, DateTime time)
            {
                File.WriteAllText(path, "x");
                File.SetLastWriteTime(path, time);
                return path;
            }

            var oldLog = Make(Path.Combine(folder, "a.log"), old);
            var newLog = Make(Path.Combine(folder, "b.log"), DateTime.Now);
            var oldText = Make(Path.Combine(folder, "c.txt"), old);
            var oldEtl = Make(Path.Combine(sub, "d.etl"), old);
            var deepLog = Make(Path.Combine(sub, "deeper", "e.log"), old);

            LogDirectoryManager.DeleteExpiredLogs(folder, TimeSpan.FromDays(14));

            Assert.False(File.Exists(oldLog));
            Assert.False(File.Exists(oldEtl));
            Assert.True(File.Exists(newLog));
            Assert.True(File.Exists(oldText));
            Assert.True(File.Exists(deepLog));
        }

        [Theory]
        [InlineData("http://seq.local:8080", "seq.local:8080", true)]
        [InlineData("seq.local", "localhost:5341", true)]
        [InlineData(null, null, false)]
        public void SeqIsAddedOnlyForAReachableServer(string url, string target, bool added)
        {
            var tcp = new RecordingTcpClient();
            Assert.Equal(added, ServiceCollectionExtensions.TryWriteToSeqServer(url, new Serilog.LoggerConfiguration(), tcp));
            Assert.Equal(target, tcp.Target);
        }
    }
}
