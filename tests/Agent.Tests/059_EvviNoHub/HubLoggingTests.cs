using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Agent.Tests.HubLogging
{
    [Collection("HubLogging")]
    public class HubLoggingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "hublog_" + Guid.NewGuid().ToString("N"));

        public HubLoggingTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string WriteSettings(int logFormat)
        {
            var settingsFile = Path.Combine(folder, "Logging.Test.json");
            File.WriteAllText(settingsFile, "{ \"Serilog\": { \"MinimumLevel\": { \"Default\": \"Debug\" }, \"LogFormat\": " + logFormat + " } }");
            return settingsFile;
        }

        private string ReadLog(string prefix) =>
            string.Join("\n", Directory.GetFiles(folder, prefix + "-*.log").Select(f => File.ReadAllText(f)));

        private ServiceProvider Configure(string settingsFile) =>
            new ServiceCollection()
                .ConfigureLogger(new[] { Log.CreateEntry(new[] { "Agent.Tests.Mapped" }, "mapped", LogRetentionType.Long) }, false, false, "main-.log", settingsFile, folder)
                .BuildServiceProvider();

        [Fact]
        public void LoggerSetupWritesEachSourceToItsOwnFile()
        {
            using (var provider = Configure(WriteSettings(1)))
            {
                var factory = provider.GetRequiredService<ILoggerFactory>();
                var general = factory.CreateLogger("Agent.Tests.General");
                general.LogInformation("General message from EvteTo agent");
                factory.CreateLogger("Agent.Tests.Mapped.Part").LogWarning("Mapped message");
                using (general.BeginLogFileScope("scoped"))
                    general.LogInformation("Scoped message");
            }

            var main = ReadLog("main");
            Assert.Contains("[INF]\tGeneral message from ** agent [\"Agent.Tests.General\"]", main);
            Assert.DoesNotContain("Mapped message", main);
            Assert.DoesNotContain("Scoped message", main);
            Assert.Contains("Mapped message", ReadLog("mapped"));
            Assert.Contains("Scoped message", ReadLog("scoped"));
        }

        [Fact]
        public void AnErrorWithoutTextWritesItsExceptionBelowTheHeader()
        {
            using (var provider = Configure(WriteSettings(1)))
            {
                provider.GetRequiredService<ILoggerFactory>().CreateLogger("Agent.Tests.General").LogError(new InvalidOperationException("Broken"), string.Empty);
            }

            Assert.Matches(@"\[ERR\]\t\r?\n {60}System\.InvalidOperationException: Broken", ReadLog("main"));
        }

        [Fact]
        public void TemplateFormatWritesEverythingToTheMainFileWithUtcTimes()
        {
            using (var provider = Configure(WriteSettings(0)))
            {
                var factory = provider.GetRequiredService<ILoggerFactory>();
                factory.CreateLogger("Agent.Tests.General").LogDebug("Template message");
                factory.CreateLogger("Agent.Tests.Mapped.Part").LogWarning("Mapped message");
            }

            var main = ReadLog("main");
            Assert.Matches(@"\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d\.\d{4}Z \[ *\d+: *\d+\] \[DBG\] Template message", main);
            Assert.Contains("Mapped message", main);
            Assert.Contains("Mapped message", ReadLog("mapped"));
        }

        [Fact]
        public void BrokenSettingsFileIsReplacedByTheDefaults()
        {
            var settingsFile = Path.Combine(folder, "Logging.Broken.json");
            File.WriteAllText(settingsFile, "{ not json");

            var (_, level) = ServiceCollectionExtensions.LoadConfigFile(new Serilog.LoggerConfiguration(), settingsFile);

            Assert.Equal(LogLevel.Debug, level);
            var settings = JObject.Parse(File.ReadAllText(settingsFile));
            Assert.Equal("Debug", (string)settings["Serilog"]["MinimumLevel"]["Default"]);
            Assert.Equal(1, (int)settings["Serilog"]["LogFormat"]);
        }

        [Fact]
        public void ASerilogLevelNameIsReadAndTheFileKept()
        {
            var settingsFile = Path.Combine(folder, "Logging.Verbose.json");
            const string json = "{ \"Serilog\": { \"MinimumLevel\": { \"Default\": \"Verbose\" }, \"LogFormat\": 1 } }";
            File.WriteAllText(settingsFile, json);

            var (_, level) = ServiceCollectionExtensions.LoadConfigFile(new Serilog.LoggerConfiguration(), settingsFile);

            Assert.Equal(LogLevel.Trace, level);
            Assert.Equal(json, File.ReadAllText(settingsFile));
        }

        [Fact]
        public void IpcDebugContextsFromSettingsSwitchOnTheirFlags()
        {
            var saved = Utils.DebugContextValue;
            try
            {
                Utils.DebugContextValue = 0;
                var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
                {
                    ["EvviNo:IpcDebugContexts:0"] = "HubHost",
                    ["EvviNo:IpcDebugContexts:1"] = "PipeHost",
                }).Build();

                ServiceCollectionExtensions.LoadDebugContext(configuration);

                Assert.Equal(2u | 16u, Utils.DebugContextValue);
                Assert.Equal(LogLevel.Debug, Utils.DebugContextToLogLevel(16u));
            }
            finally
            {
                Utils.DebugContextValue = saved;
            }
        }

        [Fact]
        public void CorrelationScopesRestoreTheOuterId()
        {
            var logger = Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
            using (logger.BeginCorrelationIdScope("outer"))
            {
                using (logger.BeginCorrelationIdScope("inner"))
                    Assert.Equal("inner", CorrelationContext.Current);
                Assert.Equal("outer", CorrelationContext.Current);

                using (logger.BeginCorrelationIdScope())
                    Assert.Equal("outer", CorrelationContext.Current);
            }

            Assert.Null(CorrelationContext.Current);
        }
    }
}
