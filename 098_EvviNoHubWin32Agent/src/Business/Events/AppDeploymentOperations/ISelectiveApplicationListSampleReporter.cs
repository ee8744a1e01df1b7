using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Entity;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations
{
    public interface ISelectiveApplicationListSampleReporter
    {
        Task SendInstallSampleAsync(IEnumerable<ApplicationData> applicationData);

        Task SendUnInstallSampleAsync(IEnumerable<ApplicationData> applicationData);

        Task SendSampleAsync(SelectiveApplicationListSampleRequest sampleRequest);
    }
}
