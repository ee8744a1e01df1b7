using Core.Enum;
using Core.Helper;
using Core.Provider;
using EvviNo.Hub.Sdk.ClientPlatform.Client.Logging;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.ClientApi
{
    public class ForceAssemblyLoader
    {
    }
}
