using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample
{
    public interface ISendManagedApplicationSample
    {
        Task ProcessAlertDataAsync(IReadOnlyDictionary<string, DeploymentOperation> alertdatadictionary);

        Task ProcessAlertDataAsync(IReadOnlyDictionary<string, ApplicationData> alertdatadictionary);

        Task SendSampleAsync(ManagedApplicationListSampleRequest managedApplicationListSampleRequest);
    }
}
