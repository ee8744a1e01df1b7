using EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.DI;
using EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Toolkit.Mvvm.Messaging;
using Xunit;

namespace Hub.Tests.HubClientCommunicationPlatform
{
    public class HubClientCommunicationPlatformModuleTests
    {
        [Theory]
        [InlineData("Evteto.Hub.CloseApp", typeof(CloseAppHandler))]
        [InlineData("LORDADEX.Hub.Audit", typeof(ResourceEventHandler))]
        public void AgentMessageNameGetsItsHandlerFromTheModule(string messageName, System.Type handlerType)
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddSingleton<IMessenger>(new WeakReferenceMessenger());
            services.RegisterHubClientCommunicationPlatformModuleType();

            var factory = services.BuildServiceProvider().GetRequiredService<IHubMessageHandlerFactory>();

            Assert.IsType(handlerType, factory.GetHandler(messageName));
        }
    }
}
