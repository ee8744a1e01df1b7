using System;
using System.Collections.Generic;
using EvviNo.Hub.Sdk.Serialization;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Hub.Sdk.Storage;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.HubSdk
{
    public class SettingsCacheTests
    {
        private readonly MemoryStorage storage = new MemoryStorage();

        private SettingsCache NewCache() => new SettingsCache(NullLogger<SettingsCache>.Instance, storage);

        [Fact]
        public void Set_StoresJson_ThatAFreshCacheReadsBack()
        {
            NewCache().Set("Count", 42);

            Assert.Equal("42", storage.Values["Count"]);
            Assert.Equal(42, NewCache().Get<int>("Count"));
        }

        [Fact]
        public void Get_ReadsAnOlderXmlValue_AndStoresItAgainAsJson()
        {
            storage.Values["Names"] = XmlObjectSerializer.OnSerialize(new List<string> { "a", "b" });

            Assert.Equal(new[] { "a", "b" }, NewCache().Get<List<string>>("Names"));
            Assert.Equal("[\"a\",\"b\"]", storage.Values["Names"]);
        }

        [Fact]
        public void SettingNull_RemovesTheStoredValue()
        {
            var cache = NewCache();
            cache.Set("Token", "abc");

            cache.Set<string>("Token", null);

            Assert.False(storage.Values.ContainsKey("Token"));
            Assert.Null(NewCache().Get<string>("Token"));
        }

        [Fact]
        public void ReadingAsAnotherType_KeepsTheCachedValue()
        {
            var cache = NewCache();
            cache.Set("Count", 42);

            cache.Get<string>("Count");

            Assert.Equal(42, cache.Get<int>("Count"));
        }

        [Fact]
        public void DeviceSettings_UdidPrefersTheMdmUdid()
        {
            var settings = new Settings(NewCache()) { DeviceUdid = "device" };
            Assert.Equal("device", settings.Udid);

            settings.MdmUdid = "mdm";
            Assert.Equal("mdm", settings.Udid);
        }

        private class Settings : DeviceSettings
        {
            public Settings(ISettingsCache cache) : base(NullLogger<DeviceSettings>.Instance, cache)
            {
            }

            public override string BundleId => "bundle";
        }

        private class MemoryStorage : IIsolatedStorage
        {
            public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

            public string Get(string key) => Values.TryGetValue(key, out var value) ? value : string.Empty;

            public T Get<T>(string key) => throw new NotSupportedException();

            public bool Remove(string key) => Values.Remove(key);

            public bool Set<T>(string key, T value) => throw new NotSupportedException();

            public bool Set(string key, string value)
            {
                Values[key] = value;
                return true;
            }
        }
    }
}
