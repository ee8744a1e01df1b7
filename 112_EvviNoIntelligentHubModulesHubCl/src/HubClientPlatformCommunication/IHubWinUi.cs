using EvviNo.Hub.Sdk.ClientPlatform.Client;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubClientPlatformCommunication
{
    /// <summary>
    /// The Hub app's plugin of the hub client: registers the app's handlers once connected.
    /// </summary>
    public interface IHubWinUi : IClientPlugin
    {
    }
}
