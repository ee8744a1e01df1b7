using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Win32Agent.DI;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.WindowsServicesManagement;
using Xunit;

namespace Agent.Tests.AgentHandler
{
    /// <summary>
    /// The services come from the registry-backed device-management mock (HKLM\SOFTWARE\LANVAREN\Mocks\Service,
    /// switched on by Feature.MockDeviceManagement); the sample goes to a sender that keeps what it is given.
    /// Their collection runs alone, after the parallel ones, as other tests rewrite the same mock keys.
    /// </summary>
    [Collection(nameof(WindowsServicesSampleTests))]
    public class WindowsServicesSampleTests : IDisposable
    {
        private const string ServicesPath = @"SOFTWARE\LANVAREN\Mocks\Service";
        private readonly RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        private readonly CapturingSender sender = new CapturingSender();

        public WindowsServicesSampleTests()
        {
            baseKey.DeleteSubKeyTree(ServicesPath, false);
        }

        public void Dispose()
        {
            baseKey.DeleteSubKeyTree(ServicesPath, false);
        }

        [Fact]
        public async Task ServicesOfTheDeviceAreSentAsOneSample()
        {
            WriteService("w32time", ("Name", "w32time"), ("DisplayName", "Windows Time"), ("State", "Stop Pending"), ("StartMode", "Auto"));
            WriteService("odd", ("Name", "odd"), ("State", "Sleeping"));

            Assert.True(await Sample(enabled: true).SendSampleAsync());

            var sample = Assert.Single(sender.Sent.WindowsServiceListSamples);
            var time = sample.WindowsServiceEntries.Single(s => s.Name == "w32time");
            Assert.Equal(("Windows Time", WindowsServiceState.STOP_PENDING, "Auto"), (time.DisplayName, time.State, time.StartMode));
            Assert.Equal(WindowsServiceState.UNKNOWN, sample.WindowsServiceEntries.Single(s => s.Name == "odd").State);
        }

        [Fact]
        public async Task NothingIsSentWhenDisabledOrWithoutServices()
        {
            Assert.False(await Sample(enabled: true).SendSampleAsync());
            WriteService("w32time", ("Name", "w32time"));
            Assert.False(await Sample(enabled: false).SendSampleAsync());
            Assert.Null(sender.Sent);
        }

        private WindowsServicesSample Sample(bool enabled)
        {
            var services = new ServiceCollection()
                .AddLogging()
                .AddSingleton<IRegistryManager, RegistryManager>()
                .AddSingleton<IFeatureHelperInternal, FeatureHelperInternal>()
                .AddSingleton<IInterrogatorCollectionSender>(sender)
                .AddSingleton<IWindowsServicesManagementUtility>(new Management(enabled));
            services.AddDeviceManagement();
            services.AddInterrogatorToCollection();
            var provider = services.BuildServiceProvider();
            provider.GetService<IFeatureHelperInternal>().SetFeatureKeyValue("Feature.MockDeviceManagement", true);
            return provider.GetRequiredService<WindowsServicesSample>();
        }

        private void WriteService(string name, params (string name, object value)[] values)
        {
            using var key = baseKey.CreateSubKey(ServicesPath + "\\" + name);
            foreach (var (valueName, value) in values)
            {
                key.SetValue(valueName, value);
            }
        }

        private sealed class CapturingSender : IInterrogatorCollectionSender
        {
            public InterrogatorCollection Sent { get; private set; }

            public Task<bool> SendSampleAsync(InterrogatorCollection interrogatorCollection, bool performDoubleWrite)
            {
                Sent = interrogatorCollection;
                return Task.FromResult(true);
            }
        }

        private sealed class Management : IWindowsServicesManagementUtility
        {
            private readonly bool enabled;

            public Management(bool enabled) => this.enabled = enabled;

            public Task<bool> IsWindowsServicesManagementEnabledAsync() => Task.FromResult(enabled);
        }
    }

    [CollectionDefinition(nameof(WindowsServicesSampleTests), DisableParallelization = true)]
    public sealed class WindowsServicesSampleCollection
    {
    }
}
