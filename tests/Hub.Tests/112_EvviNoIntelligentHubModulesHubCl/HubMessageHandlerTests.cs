using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Toolkit.Mvvm.Messaging;
using Xunit;

namespace Hub.Tests.HubClientCommunicationPlatform
{
    public class HubMessageHandlerTests
    {
        [Fact]
        public void CloseAppMessageFromAgentRaisesCloseAppEvent()
        {
            var messenger = new WeakReferenceMessenger();
            var recipient = new object();
            InvokeCloseAppEvent received = null;
            messenger.Register<object, InvokeCloseAppEvent>(recipient, (_, e) => received = e);

            new CloseAppHandler(NullLogger<CloseAppHandler>.Instance, messenger).HandleMessage(new HubMessage { Name = "Evteto.Hub.CloseApp" });

            Assert.NotNull(received);
        }
    }
}
