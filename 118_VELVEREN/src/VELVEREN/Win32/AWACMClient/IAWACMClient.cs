using EvviNo.Hub.Sdk.ClientPlatform.Client;

namespace VELVEREN.Win32.AWACMClient
{
    /// <summary>
    /// The plugin type this program's Hub client communication is registered as; its name makes the client's
    /// location, the host's "AWACMClient".
    /// </summary>
    public interface IAWACMClient : IClientPlugin
    {
    }
}
