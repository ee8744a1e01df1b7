using System.Collections.Generic;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.AppXBusiness.HubUI;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.UserProcess.Business;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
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
