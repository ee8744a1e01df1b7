using System;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.DI;
using EvviNo.Hub.Win32Agent.DI;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Agent.Tests.DeviceManagementResources
{
    /// <summary>
    /// The workflow's registry check ("Windows10.RegistryProvider"), resolved by name as
    /// AddDeviceManagementResources registers it, over Mono's registry (which keeps value names in lower case).
    /// </summary>
    public class RegistryChoiceValueTests : IDisposable
    {
        private readonly string subKey = @"SOFTWARE\LANVAREN\ChoiceTest_" + Guid.NewGuid().ToString("N");
        private readonly RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

        public void Dispose() => baseKey.DeleteSubKeyTree(subKey, false);

        [Fact]
        public async Task RegistryChoice_ReportsTheValueUnderThePathAsked_AndNothingForAMissingKey()
        {
            using (var key = baseKey.CreateSubKey(subKey))
            {
                key.SetValue("mode", "kiosk");
            }

            var services = new ServiceCollection().AddLogging().AddWin32UtilitiesCore();
            services.AddDeviceManagementResources();
            var registry = services.BuildServiceProvider().GetService<IChoiceValueProvider>("Windows10.RegistryProvider");
            var context = new StepExecutionContext(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), "CheckRegistry", JValue.CreateNull(), Guid.NewGuid(), 60);

            var found = Assert.Single((JArray)(await registry.GetValueAsync(context, @"HKLM\" + subKey, "Mode"))["value"]);
            Assert.Equal(("mode", "kiosk", @"HKLM\" + subKey), ((string)found["name"], (string)found["data"], (string)found["path"]));
            Assert.Null((await registry.GetValueAsync(context, @"HKLM\" + subKey + @"\Missing", "Mode"))["value"]);
        }
    }
}
