using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Agent.Tests.DorriVel;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.AppXBusiness.HubUI;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.UserProcess.Business;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Utilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Implementation;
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
        public async Task TheTraysSendLogsItemsPublishTheEventsTheServiceRegisters()
        {
            var published = new List<string>();
            var services = new ServiceCollection().AddLogging();
            JalsaTro.Program.RegisterServices(services, new PluginResolver(typeof(JalsaTro.Program).Assembly));
            services.Replace(ServiceDescriptor.Singleton(StandIn<IHandleCommunication>.Of((name, args) =>
            {
                lock (published)
                {
                    published.Add(name + " " + args[0]);
                }

                return Task.CompletedTask;
            })));
            var manager = services.BuildServiceProvider().GetRequiredService<NotifyEventManager>();

            // The menu items' click handlers (the menu itself needs an X display).
            foreach (var click in new[] { "SendHubLogs_Click", "SendAdditionalLogs_Click" })
            {
                typeof(NotifyEventManager).GetMethod(click, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, new object[] { null, EventArgs.Empty });
            }

            for (var i = 0; i < 100 && published.Count < 2; i++)
            {
                await Task.Delay(50);
            }

            Assert.Equal(new[] { "PublishEventAsync LORDADEX.Hub.SendAdditionalLogs", "PublishEventAsync LORDADEX.Hub.SendHubLogs" }, published.OrderBy(p => p));
        }

        [Fact]
        public async Task TheTrayAnswersTheServicesLogCollectionRequestWithAZipOfTheAgentsLogs()
        {
            // The agent's folder is the test's own (no install folder stored), where the build puts Diagnostics.xml.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\LANVAREN"))
            {
                key.DeleteValue("INSTALLDIR", false);
            }

            var programData = Environment.GetEnvironmentVariable("ProgramData");
            var tmp = Environment.GetEnvironmentVariable("TMP");
            var folder = Path.Combine(Path.GetTempPath(), "tray-logs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "LanvaRen", "UnifiedAgent", "Logs"));
            File.WriteAllText(Path.Combine(folder, "LanvaRen", "UnifiedAgent", "Logs", "Agent-1.log"), "agent log");
            // An older report in a subfolder of the temporary folder, as Windows leaves one when a file is opened from a zip.
            Directory.CreateDirectory(Path.Combine(folder, "Temp1_old.zip", "Agents", "HubLogs"));
            File.WriteAllText(Path.Combine(folder, "Temp1_old.zip", "Agents", "HubLogs", "HubStatus.html"), "older report");
            var started = new List<ProcessStartInfo>();
            var services = new ServiceCollection().AddLogging();
            var pluginResolver = new PluginResolver(typeof(JalsaTro.Program).Assembly);
            JalsaTro.Program.RegisterServices(services, pluginResolver);
            services.Replace(ServiceDescriptor.Singleton<IProcessIcon, NoIcon>());
            services.Replace(ServiceDescriptor.Singleton(StandIn<IAwProcess>.Of((name, args) => { started.AddRange(args.OfType<ProcessStartInfo>()); return true; })));
            try
            {
                Environment.SetEnvironmentVariable("ProgramData", folder);
                // The device status report goes to its folder under the temporary folder, which the package names from %TMP%.
                Environment.SetEnvironmentVariable("TMP", Path.GetTempPath());
                var provider = services.BuildServiceProvider<IJalsaTro>(pluginResolver);
                // The collection's device status report reads the services from 108's mock (no CIM under Mono).
                provider.GetRequiredService<IFeatureHelperInternal>().SetFeatureKeyValue("Feature.MockDeviceManagement", true);
                var handler = (UserTaskHandler)provider.GetRequiredService<IUserTaskHandler>();

                var response = await handler.HandleHubIpcRequestAsync(new HubMessage { Name = "JalsaTroProcessor", Content = new IpcEntity { IpcTypes = IpcTypes.GenerateLogs }.ToHubData() });

                Assert.Equal(MessageStatus.Ok, response.Status);
                Assert.Equal(bool.TrueString, response.Content.ExtractValue<IpcResponse>().Response);
                var zip = started.Single().Arguments.Split('"')[1];
                using (var archive = ZipFile.OpenRead(zip))
                {
                    Assert.Contains(archive.Entries, e => e.FullName.Replace('\\', '/').EndsWith("/HubLogs/Agent-1.log"));
                    var report = Assert.Single(archive.Entries, e => e.FullName.Replace('\\', '/').EndsWith("/HubLogs/HubStatus.html"));
                    using (var reader = new StreamReader(report.Open()))
                    {
                        Assert.Contains("<h2>Services</h2>", reader.ReadToEnd());
                    }
                }

                File.Delete(zip);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ProgramData", programData);
                Environment.SetEnvironmentVariable("TMP", tmp);
                Directory.Delete(folder, true);
                using (var feature = Registry.LocalMachine.OpenSubKey(FeatureHelperInternal.FeatureBaseRegKey, true))
                {
                    feature?.DeleteValue("Feature.MockDeviceManagement", false);
                }
            }
        }

        [Fact]
        public async Task ALogCollectionWhoseCopyFailsReturnsNoZip()
        {
            var folder = Path.Combine(Path.GetTempPath(), "tray-copy-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Extracted"));
            var extracted = Path.Combine(folder, "Extracted", "Logs.zip");
            File.WriteAllText(extracted, "zip");
            try
            {
                var handler = new LogCollectionHandler(new FileSystemWrapper(), StandIn<ITroubleshoot>.Of((name, args) => extracted),
                    new ServiceCollection().BuildServiceProvider(), StandIn<IHelper>.Of((name, args) => null), NullLogger<LogCollectionHandler>.Instance);

                // The folder to save to is gone, so the copy fails: no zip is there to show a completion toast for.
                Assert.Equal(string.Empty, await handler.CollectLogsAsync(Path.Combine(folder, "Gone")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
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
