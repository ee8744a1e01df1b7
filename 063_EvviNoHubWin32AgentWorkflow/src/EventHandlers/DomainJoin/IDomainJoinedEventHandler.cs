/*
 * Contract for a client plugin that handles a domain join status message, given its message id,
 * cache name, data name, data hash and the status itself.
 */
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using VELVEREN.Win32.Utilities.OfflineDomainJoin;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.DomainJoin
{
    public interface IDomainJoinedEventHandler : IWin32Agent, IClientPlugin
    {
        Task HandleAsync(string messageid, string cacheName, string dataName, string dataHash, DomainJoinStatus data);
    }
}
