using System;
using System.Collections.Generic;
using EvviNo.Hub.Application.Settings;
using EvviNo.Hub.Sdk.Console.Settings;
using EvviNo.Hub.Sdk.GreenBox.Enums;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Hub.Sdk.Storage;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.ApplicationSettings
{
    public class ApplicationSettingsTests
    {
        private readonly MemoryStorage storage = new MemoryStorage();

        private Settings NewSettings() => new Settings(new SettingsCache(NullLogger<SettingsCache>.Instance, storage));

        [Fact]
        public void Settings_AreStoredUnderTheirNames_AndReadBackByAFreshInstance()
        {
            IApplicationSettings settings = NewSettings();
            Assert.Equal(new Version("0.0.0.0"), settings.ConsoleVersion);
            Assert.Null(settings.GroupId);

            ((IConsoleSettings)settings).GroupId = "group-1";
            settings.ConsoleVersion = new Version(23, 10, 1, 0);
            ((IGreenBoxSettings)settings).AuthenticationProvider = AuthenticationProvider.Mdm;
            settings.Idp = "idp-1";

            Assert.Equal("\"group-1\"", storage.Values["GroupId"]);
            Assert.Equal("\"idp-1\"", storage.Values["Idp"]);
            var reread = NewSettings();
            Assert.Equal("group-1", reread.GroupId);
            Assert.Equal(new Version(23, 10, 1, 0), reread.ConsoleVersion);
            Assert.Equal(AuthenticationProvider.Mdm, reread.AuthenticationProvider);

            reread.Idp = null;
            Assert.False(storage.Values.ContainsKey("Idp"));
        }

        private class Settings : EvviNo.Hub.Application.Settings.ApplicationSettings
        {
            public Settings(ISettingsCache cache) : base(NullLogger<EvviNo.Hub.Application.Settings.ApplicationSettings>.Instance, cache)
            {
            }

            public override string BundleId => "com.test.hub";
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
