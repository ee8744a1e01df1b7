using EvviNo.Hub.Sdk.ClientPlatform.Client;

namespace EvviNo.Hub.SfdAgent.Hub
{
    /// <summary>
    /// Plugin type of the SFD agent's Hub client: names its location and plugin container.
    /// </summary>
    public interface ISfdHubClientPlugin : IClientPlugin
    {
    }
}
