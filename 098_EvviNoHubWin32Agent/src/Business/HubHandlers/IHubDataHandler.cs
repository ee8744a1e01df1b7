using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Business.HubHandlers
{
    public interface IHubDataHandler<T>
    {
        Task HandleDataChangeAsync(string messageId, string cacheName, string dataName, string dataHash, T data);
    }
}
