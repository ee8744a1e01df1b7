using System.Collections.Generic;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using Microsoft.Toolkit.Mvvm.Messaging;
using Xunit;

namespace Hub.Tests.InfraContract
{
    public class MessengerExtensionsTests
    {
        [Fact]
        public void TryRegister_RegistersOnce_AndTheEventCarriesItsValue()
        {
            var messenger = new WeakReferenceMessenger();
            var recipient = new List<NetworkAccessStatus>();

            messenger.TryRegister<List<NetworkAccessStatus>, NetworkStatusChangedEvent>(recipient, (r, m) => r.Add(m.Value));
            messenger.TryRegister<List<NetworkAccessStatus>, NetworkStatusChangedEvent>(recipient, (r, m) => r.Add(NetworkAccessStatus.None));
            messenger.Send(new NetworkStatusChangedEvent(NetworkAccessStatus.InternetAccess));

            Assert.Equal(new[] { NetworkAccessStatus.InternetAccess }, recipient);
        }
    }
}
