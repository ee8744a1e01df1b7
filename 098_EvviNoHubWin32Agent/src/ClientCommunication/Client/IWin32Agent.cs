using EvviNo.Hub.Sdk.ClientPlatform.Client;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Client
{
    public interface IWin32Agent : IClientPlugin
    {
        IClient Client { get; }
    }
}
