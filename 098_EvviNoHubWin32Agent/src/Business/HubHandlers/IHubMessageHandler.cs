using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Win32Agent.Business.HubHandlers
{
    public interface IHubMessageHandler
    {
        Task HandleMessageAsync(HubMessage hubMessage);
    }
}
