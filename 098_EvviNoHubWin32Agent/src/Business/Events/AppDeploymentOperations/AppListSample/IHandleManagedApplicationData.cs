using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample
{
    public interface IHandleManagedApplicationData
    {
        Task<ManagedApplicationInformationSampleModel> GetManagedAppSampleEntityAsync( DeploymentOperation data, ApplicationData applicationData);

        Task<ManagedApplicationInformationSampleModel> GetManagedAppSampleEntityAsync(ApplicationData applicationData);

        Task<ApplicationSampleV1Model> BuildUnifiedAppSample(DeploymentOperation data, ApplicationData applicationData);

        Task<ApplicationSampleV1Model> BuildUnifiedAppSample(ApplicationData data);
    }
}
