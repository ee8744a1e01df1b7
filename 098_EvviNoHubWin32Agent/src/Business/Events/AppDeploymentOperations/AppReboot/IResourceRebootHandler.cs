using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.HubApi.TargetedUpdates;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppReboot
{
    public interface IResourceRebootHandler
    {
        Task<bool> HandleRebootsAsync(ApplicationData applicationData, DeploymentOperation deploymentOperation);

        Task<bool> HandleRebootsAsync(ApplicationData applicationData);

        Task<bool> HandleRebootsAsync(TargetedSystemUpdateData updateData);
    }
}
