using System.Collections.Generic;
using System.IO;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.AppXBusiness.HubUI;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.UserProcess.Business;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Utilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Win32;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Xunit;

namespace Agent.Tests.TrayProgram
{
    /// <summary>
    /// The tray program (JalsaTro) as its Main registers it: the user task handler it starts is the IJalsaTro plugin,
    /// and the Hub app manager the user tasks use is one the AppX part registers.
    /// </summary>
    public class TrayProgramTests
    {
        [Fact]
        public void TheTrayRegistersItsUserTaskHandlerAsItsPluginAndResolvesTheHubAppManager()
        {
            var services = new ServiceCollection().AddLogging();
            JalsaTro.Program.RegisterServices(services, new PluginResolver(typeof(JalsaTro.Program).Assembly));

            // The user task handler itself is not made here: it opens a WinForms context, which needs a display.
            Assert.Contains(services, d => d.ServiceType == typeof(IJalsaTro) && d.ImplementationType == typeof(UserTaskHandler));
            Assert.Contains(services, d => d.ServiceType == typeof(IUserTaskHandler));

            // Not disposed: the tray disposes its container asynchronously, at exit.
            var provider = services.BuildServiceProvider();
            Assert.NotNull(provider.GetRequiredService<IManageHubUiUwpApp>());
        }

        [Fact]
        public void TheHubClientGetsTheUserTaskHandlerTheTrayStarts()
        {
            var services = new ServiceCollection().AddLogging();
            var pluginResolver = new PluginResolver(typeof(JalsaTro.Program).Assembly);
            JalsaTro.Program.RegisterServices(services, pluginResolver);
            // The tray's own icon needs an X display.
            services.Replace(ServiceDescriptor.Singleton<IProcessIcon, NoIcon>());
            var provider = services.BuildServiceProvider<IJalsaTro>(pluginResolver);

            // What the Hub client's StartPluginsAsync asks the resolver for, under the plugin type's name.
            var plugins = pluginResolver.GetServiceProvider(nameof(IJalsaTro)).GetRequiredService<IEnumerable<IJalsaTro>>();
            Assert.Same(provider.GetRequiredService<IUserTaskHandler>(), Assert.Single(plugins));
        }

        [Fact]
        public void TheTraysHubStatusReportListsTheAgentsServicesWithTheirState()
        {
            var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            using (var service = baseKey.CreateSubKey(@"SOFTWARE\LANVAREN\Mocks\Service\LanvarenService"))
            {
                service.SetValue("Name", "LanvarenService");
                service.SetValue("State", "Running");
                service.SetValue("StartMode", "Auto");
            }

            var services = new ServiceCollection().AddLogging();
            var pluginResolver = new PluginResolver(typeof(JalsaTro.Program).Assembly);
            JalsaTro.Program.RegisterServices(services, pluginResolver);
            var provider = services.BuildServiceProvider<IJalsaTro>(pluginResolver);
            provider.GetRequiredService<IFeatureHelperInternal>().SetFeatureKeyValue("Feature.MockDeviceManagement", true);
            try
            {
                // What Troubleshoot > "Hub status" runs.
                var report = provider.GetRequiredService<ITroubleshoot>().GenerateHubStatusReport();

                var html = File.ReadAllText(report);
                File.Delete(report);
                Assert.Contains("<h2>Services</h2>", html);
                Assert.Contains("<tr><th>LanvarenService</th><td>State: Running<br/>Start mode: Auto</td></tr>", html);
                Assert.Contains("<tr><th>ws1etlm</th><td>Not installed</td></tr>", html);
            }
            finally
            {
                baseKey.DeleteSubKeyTree(@"SOFTWARE\LANVAREN\Mocks", false);
                using (var feature = baseKey.OpenSubKey(FeatureHelperInternal.FeatureBaseRegKey, true))
                {
                    feature?.DeleteValue("Feature.MockDeviceManagement", false);
                }
            }
        }

        private sealed class NoIcon : IProcessIcon
        {
            public void DisplayIcon(bool displayDot)
            {
            }

            public bool ShowBalloonTip(string notificationTimeOut, string tipTitle, string tipText, ToolTipIcon toolTipIcon = ToolTipIcon.None) => true;

            public void Dispose()
            {
            }
        }
    }
}
