using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication
{
    /// <summary>
    /// The queue of hub messages from the client platform and the responses the views give them.
    /// </summary>
    public interface IHubMessageQueue : IHubClientQueue<HubMessage, HubResponse>
    {
    }
}
