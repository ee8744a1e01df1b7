/*
 * Declares two awaitable entry points, one taking a deployment operation and one taking
 * application data, each handling a single item per call.
 */
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations
{
    public interface IAppAlertChangeCoordinator
    {
        Task EnqueueDeploymentOperationAlertAsync(DeploymentOperation data);

        Task EnqueueApplicationDataAlertAsync(ApplicationData data);
    }
}
