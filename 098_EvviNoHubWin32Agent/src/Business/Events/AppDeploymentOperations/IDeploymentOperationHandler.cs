using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations
{
    public interface IDeploymentOperationHandler
    {
        Task HandleHubDataChangeAsync(string messageid, string cacheName, DeploymentOperation? data);
    }
}
