using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.AppXBusiness.HubUI;
using EvviNo.Hub.Win32Agent.UserProcess.Business;
using Microsoft.Extensions.DependencyInjection;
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
    }
}
