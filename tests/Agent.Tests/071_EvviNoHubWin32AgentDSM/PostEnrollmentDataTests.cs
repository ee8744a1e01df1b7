using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.Hub.Win32Agent.DSM.Handlers;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Agent.Tests.Dsm
{
    public class PostEnrollmentDataTests
    {
        [Fact]
        public void TheServicesPluginTakesThePostEnrollmentDataRequestHandler()
        {
            // As the agent service registers its plugin (TaskSchedulerServiceCollectionExtensions): its handlers are the
            // classes of its plugin type, IWin32Agent, which subscribe to their requests at the host.
            var services = new ServiceCollection();
            var pluginResolver = new PluginResolver(typeof(PostEnrollmentDataHandler).Assembly);
            pluginResolver.AddServiceCollection(nameof(IWin32Agent), services);
            services.AddHostCommunicationToCollection<IWin32Agent>(pluginResolver);

            Assert.Contains(services, d => d.ServiceType == typeof(IWin32Agent) && d.ImplementationType == typeof(PostEnrollmentDataHandler));
        }
    }
}
