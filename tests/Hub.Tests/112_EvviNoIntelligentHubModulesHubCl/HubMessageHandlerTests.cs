using System;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers;
using EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using Hub.Tests.InfraLogic;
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

        [Fact]
        public async Task RequestWhoseHandlerFailsIsAnsweredAsAClientError()
        {
            // The handler fails a moment after it starts, as a real step does.
            var handler = Fake<IHubMessageHandler>.With((_, _) => { Thread.Sleep(50); throw new InvalidOperationException("step failed"); });
            var factory = Fake<IHubMessageHandlerFactory>.With((_, _) => handler);
            using var service = new HubMessageService(NullLogger<HubMessageService>.Instance, new HubMessageQueue(), factory, new WeakReferenceMessenger());

            var response = await service.HandleHubMessage(new HubMessage { Id = "request-1", Name = "Evteto.Hub.Enrollment" }).WaitAsync(TimeSpan.FromSeconds(30));

            Assert.Equal(MessageStatus.ClientError, response.Status);
        }
    }
}
