using EvviNo.Hub.Sdk.ClientPlatform.Client;

namespace VELVEREN.Win32.NortaRia.Hub
{
    public interface IAWProcessCommands : IClientPlugin
    {
        IClient Client { get; }
    }
}
