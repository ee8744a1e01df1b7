using EvviNo.Hub.Sdk.ClientPlatform.Client;

namespace Win32AgentIPC
{
    /// <summary>
    /// The plugin type this program's Hub client communication is registered as; its name makes the client's location.
    /// </summary>
    public interface IWin32AgentIPC : IClientPlugin
    {
    }
}
