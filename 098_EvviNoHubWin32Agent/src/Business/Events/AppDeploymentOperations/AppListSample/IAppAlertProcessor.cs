using System;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample
{
    public interface IAppAlertProcessor
    {
        bool IsSubscribedToAlertEvent { get; set; }

        Task ProcessAlertDataAsync();

        Task AddorUpdateAppAlertData( string productCode, DeploymentOperation data, Func<string, DeploymentOperation, DeploymentOperation> updateValueFactory);

        Task AddorUpdateAppAlertData( string productCode, ApplicationData data, Func<string, ApplicationData, ApplicationData> updateValueFactory);
    }
}
