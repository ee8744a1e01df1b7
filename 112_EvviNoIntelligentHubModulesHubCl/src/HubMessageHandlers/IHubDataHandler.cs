/*
 * Contract for handling one changed cache item of type T, given a message id and cache name.
 */
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    public interface IHubDataHandler<in T>
    {
        Task HandleDataChangeAsync(string messageid, string cacheName, T data);
    }
}
