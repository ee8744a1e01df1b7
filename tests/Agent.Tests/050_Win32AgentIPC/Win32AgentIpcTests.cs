using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Settings;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using Microsoft.Extensions.DependencyInjection;
using Win32AgentIPC;
using Xunit;

namespace Agent.Tests.Win32AgentIpc
{
    /// <summary>
    /// The services Win32AgentIPC's Main registers.
    /// </summary>
    public class Win32AgentIpcTests
    {
        [Fact]
        public async Task MainsServices_StoreTheSensorLinks_AndReachTheServiceThroughTheHubClient()
        {
            var provider = Program.RegisterServices(new ServiceCollection().AddLogging(), new PluginResolver()).BuildServiceProvider();

            Assert.NotNull(provider.GetService<ICbLauncherSettings>());
            Assert.IsType<ClientCommunicationHandler<IWin32AgentIPC>>(provider.GetRequiredService<IHandleCommunication>());
            await provider.DisposeAsync();
        }
    }
}
