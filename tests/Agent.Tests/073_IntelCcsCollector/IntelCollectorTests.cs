using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Collector;
using Intel.Ccs.Collector.Services;
using Intel.Ccs.Collector.Utils;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Agent.Tests.IntelCcsCollector
{
    public class IntelCollectorTests
    {
        private const string FeatureA = @"{""_rev"":6,""_ver"":2,""cpu.block"":true,""os.block"":true,
            ""Platform.AMT.field.block"":[""a"",""b""],""cpu.manufacturer.collect"":[""intel""],
            ""ipf_config"":{""schema_type"":""platform_config"",""schema_revision"":4,""body"":{""modules"":[""A.dll""],
            ""namespace"":{""name"":""Platform"",""class"":""Container"",""children"":[{""name"":""Extension"",""class"":""Container"",
            ""children"":[{""name"":""AMT"",""class"":""Manageability.AMT""}]}]}}}}";

        private const string FeatureB = @"{""_rev"":6,""_ver"":2,""cpu.block"":true,""os.block"":false,
            ""Platform.AMT.field.block"":[""b"",""c""],""cpu.manufacturer.collect"":[""amd""],
            ""ipf_config"":{""schema_type"":""platform_config"",""schema_revision"":4,""body"":{""modules"":[""B.dll""],
            ""namespace"":{""name"":""Platform"",""class"":""Container"",""children"":[{""name"":""Extension"",""class"":""Container"",
            ""children"":[{""name"":""ME"",""class"":""Manageability.ME""}]}]}}}}";

        private const string OtherRevision = @"{""_rev"":7,""_ver"":2,""cpu.block"":false}";

        private static Settings SettingsOf(params (string name, string collectorConfig, bool enabled)[] features)
        {
            var featureSettings = features
                .Select(f => new FeatureSettings(f.name, new Dictionary<string, object>
                {
                    ["collector_config"] = System.Text.Json.JsonDocument.Parse(f.collectorConfig).RootElement
                }, f.enabled))
                .ToList();
            return new Settings(new Dictionary<string, object>(), featureSettings, new Dictionary<string, object>(), 1);
        }

        private static string CollectorConfig(Settings settings) =>
            new ConfigurationService(new NullLogger(), new JsonMerger(new NullLogger()), new JsonConvertWrapperProxy()).GetCollectorConfig(settings);

        [Fact]
        public void CollectorConfig_MergesTheEnabledFeatures()
        {
            var json = JObject.Parse(CollectorConfig(SettingsOf(("a", FeatureA, true), ("b", FeatureB, true), ("off", OtherRevision, false))));

            Assert.True((bool)json["cpu.block"]);
            Assert.False((bool)json["os.block"]);
            Assert.Equal(new[] { "b" }, json["Platform.AMT.field.block"].ToObject<string[]>());
            Assert.Equal(new[] { "intel", "amd" }, json["cpu.manufacturer.collect"].ToObject<string[]>());
            Assert.Equal(new[] { "A.dll", "B.dll" }, json["ipf_config"]["body"]["modules"].ToObject<string[]>());
            var extension = (JArray)json["ipf_config"]["body"]["namespace"]["children"];
            Assert.Single(extension);
            Assert.Equal(new[] { "AMT", "ME" }, extension[0]["children"].Select(c => (string)c["name"]).ToArray());
        }

        [Fact]
        public void CollectorConfig_IsEmpty_WhenEnabledFeaturesDifferInRevision()
        {
            Assert.Equal(string.Empty, CollectorConfig(SettingsOf(("a", FeatureA, true), ("other", OtherRevision, true))));
        }

        [Fact]
        public void CollectorConfig_IsEmpty_WhenALaterFeatureFollowsAFailedMerge()
        {
            Assert.Equal(string.Empty, CollectorConfig(SettingsOf(("a", FeatureA, true), ("other", OtherRevision, true), ("b", FeatureB, true))));
        }

        [Fact]
        public void CollectorConfig_KeepsTheProviderParametersBothFeaturesShare()
        {
            const string parameters = @"{""_rev"":6,""_ver"":2,""Platform.AMT.provider_parameters"":{""timeout"":5,""options"":{""mode"":""fast""}}}";

            var json = JObject.Parse(CollectorConfig(SettingsOf(("a", parameters, true), ("b", parameters, true))));

            Assert.Equal(5, (int)json["Platform.AMT.provider_parameters"]["timeout"]);
            Assert.Equal("fast", (string)json["Platform.AMT.provider_parameters"]["options"]["mode"]);
        }

        [Fact]
        public async Task Execute_BuildsTheConfigAndStopsAtTheMissingCollectorLibrary()
        {
            var module = new IntelInsightsManifest(NoService.Create(), new MemoryStorage(), new NullLogger(),
                new FixedSettings(SettingsOf(("a", FeatureA, true))));

            var result = await module.ExecuteAsync(new Args(forced: false), CancellationToken.None);

            Assert.False(result.Success);
            Assert.Equal("Could not load dependencies.", result.ResultDetails);
        }

        [Fact]
        public async Task Execute_WaitsForTheScheduledTime_UnlessForced()
        {
            var storage = new MemoryStorage();
            await storage.UpsertAsync("NextExecutionDate", DateTime.UtcNow.AddDays(2));
            var module = new IntelInsightsManifest(NoService.Create(), storage, new NullLogger(),
                new FixedSettings(SettingsOf(("a", FeatureA, true))));

            var skipped = await module.ExecuteAsync(new Args(forced: false), CancellationToken.None);
            Assert.False(skipped.Success);
            Assert.Contains("Skipping", skipped.ResultDetails);
            Assert.True(skipped.NextExecution > TimeSpan.FromDays(1));

            var forced = await module.ExecuteAsync(new Args(forced: true), CancellationToken.None);
            Assert.Equal("Could not load dependencies.", forced.ResultDetails);
        }

        // The module's own serializer wrapper is internal; this one does the same.
        private sealed class JsonConvertWrapperProxy : Intel.Ccs.Collector.Interfaces.IJsonConvertWrapper
        {
            public string SerializeObject(object value, Newtonsoft.Json.Formatting format) =>
                Newtonsoft.Json.JsonConvert.SerializeObject(value, format);
        }

        private sealed class NullLogger : ILogger
        {
            public void LogMessage(LogLevel severity, string message, DateTime timestamp, string source = null) { }

            public void LogMessage(LogLevel severity, string message, string source = null) { }

            public void LogException(string message, Exception ex, string source = null) { }
        }

        private sealed class FixedSettings : ISettingsProvider
        {
            private readonly Settings settings;

            public FixedSettings(Settings settings) => this.settings = settings;

            public Task<Settings> GetSettingsAsync(CancellationToken cancellationToken) => Task.FromResult(settings);
        }

        private sealed class MemoryStorage : IStorage
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public bool Contains(string key) => values.ContainsKey(key);

            public Task<T> GetAsync<T>(string key) => Task.FromResult((T)values[key]);

            public IEnumerable<string> GetAllKeys() => values.Keys;

            public Task UpsertAsync<T>(string key, T value)
            {
                values[key] = value;
                return Task.CompletedTask;
            }

            public void Remove(string key) => values.Remove(key);
        }

        private sealed class Args : IModuleArgs, IModuleExecutionProperties
        {
            public Args(bool forced) => IsForcedExecution = forced;

            public Uri TargetApi => new Uri("http://localhost/");
            public string DeviceId => "tenant.device.001";
            public bool IsForcedExecution { get; }
            public LogLevel LogLevel => LogLevel.Debug;
            public IModuleExecutionProperties Properties => this;
            public IBearerToken BearerToken => null;

            public bool TryGetValue(string key, out string value)
            {
                value = null;
                return false;
            }

            public bool ContainsKey(string key) => false;
            public string GetValue(string key) => null;
            public IReadOnlyDictionary<string, string> GetAll() => new Dictionary<string, string>();
        }

        // The module reaches no service in these runs; a proxy stands for it without naming the HTTP types.
        private sealed class NoService : System.Runtime.Remoting.Proxies.RealProxy
        {
            public NoService() : base(typeof(IService))
            {
            }

            public static IService Create() => (IService)new NoService().GetTransparentProxy();

            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg) =>
                throw new InvalidOperationException("No service call is expected.");
        }
    }
}
