using System;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The registry manager, the feature flags and the server name, against Mono's registry.
    /// </summary>
    public class RegistryTests : IDisposable
    {
        private readonly string testKey = @"SOFTWARE\LANVAREN\Tests-" + Guid.NewGuid().ToString("N");
        private readonly ServiceProvider services = new ServiceCollection().AddLogging().AddWin32UtilitiesCore().BuildServiceProvider();

        private IRegistryManager Registry => services.GetRequiredService<IRegistryManager>();

        public void Dispose()
        {
            Registry.DeleteSubKeyTree(testKey, false);
            services.Dispose();
        }

        [Fact]
        public void RegistryManager_StoresAndReadsTypedValuesUnderLocalMachine()
        {
            Registry.SetValue<int>(testKey, "Count", 7);
            Registry.SetValue<string>(testKey, "Enabled", true);

            Assert.True(Registry.CheckKeyExists(testKey));
            Assert.Equal(7, Registry.GetValue(testKey, "Count", 0));
            Assert.True(Registry.GetValue(testKey, "Enabled", false));
            Assert.Equal("True", Registry.GetValueFromRegistry(testKey, "Enabled"));
            using (var key = Registry.OpenSubKey(testKey, false))
            {
                Assert.Equal(RegistryValueKind.DWord, Registry.GetValueKind(key, "Count"));
                Assert.True(Registry.HasValue(key, "count"));
            }
        }

        [Fact]
        public void RegistryManager_MissingOrUnreadableValues_GiveTheDefault()
        {
            Registry.SetValue<string>(testKey, "Text", "not a number");

            Assert.Equal(5, Registry.GetValue(testKey, "Text", 5));
            Assert.Equal("fallback", Registry.GetValue(testKey + @"\Missing", "Text", "fallback"));
            Assert.False(Registry.HasValue(testKey, "Absent"));

            Registry.DeleteValue(testKey, "Text", false);
            Registry.DeleteValue(testKey + @"\Missing", "Text", false);
            Assert.False(Registry.HasValue(testKey, "Text"));
            Assert.Throws<ArgumentException>(() => Registry.DeleteValue(testKey + @"\Missing", "Text"));
        }

        [Fact]
        public void FeatureFlags_AreReadFromTheFeatureKey_AndANullValueRemovesThem()
        {
            var features = services.GetRequiredService<IFeatureHelperInternal>();
            const string Flag = "Feature.MockDeviceManagement";
            var before = Registry.GetValueFromRegistry(FeatureHelperInternal.FeatureBaseRegKey, Flag);
            try
            {
                Assert.True(features.SetFeatureKeyValue(Flag, true));
                Assert.True(features.GetFeatureKeyValue(Flag, false));
                Assert.Equal("True", Registry.GetValueFromRegistry(@"SOFTWARE\LANVAREN\Feature", Flag));

                Assert.True(features.SetFeatureKeyValue(Flag, null));
                Assert.False(features.TryGetFeatureKeyValue<bool>(Flag, out _));
                Assert.False(features.GetFeatureKeyValue(Flag, false));

                Assert.True(features.SetFeatureKeyValue(testKey, "Mode", 103));
                Assert.Equal(103, features.GetFeatureKeyValue(testKey, "Mode", 0));
            }
            finally
            {
                features.SetFeatureKeyValue(Flag, before);
            }
        }

        [Fact]
        public void ServerName_IsReadFromTheConsoleSettings()
        {
            const string ConsoleSettings = @"SOFTWARE\LANVAREN\BEACON\CONSOLE SETTINGS";
            var before = Registry.GetValueFromRegistry(ConsoleSettings, "Server");
            try
            {
                Registry.SetValue<string>(ConsoleSettings, "Server", "uem.example.test");

                Assert.Equal("uem.example.test", services.GetRequiredService<IRegistryHelper>().GetValueFromRegistry(ConsoleSettings, "Server"));
            }
            finally
            {
                if (before == null)
                {
                    Registry.DeleteValue(ConsoleSettings, "Server", false);
                }
                else
                {
                    Registry.SetValue<string>(ConsoleSettings, "Server", before);
                }
            }
        }
    }
}
