/*
 * Contract for handlers that process a single hub message synchronously.
 */
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    public interface IHubMessageHandler
    {
        void HandleMessage(HubMessage hubMessage);
    }
}
