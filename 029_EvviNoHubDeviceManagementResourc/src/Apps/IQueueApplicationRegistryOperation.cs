/*
 * Registry work for queued apps, keyed by the enrolled user's SID: updates a common registry area
 * and adds an application's apps to tracked resources.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    public interface IQueueApplicationRegistryOperation
    {
        Task CheckAndUpdateSfdCommonRegistryAsync(string enrolledUserSid);
        Task AddAllAppsToTrackedResourcesAsync(ApplicationResponse application, string enrolledUserSid);
    }
}
