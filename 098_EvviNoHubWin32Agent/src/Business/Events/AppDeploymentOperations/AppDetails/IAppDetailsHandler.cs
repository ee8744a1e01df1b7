using VELVEREN.Win32.Agent.Entity.AppMetadata;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppDetails
{
    public interface IAppDetailsHandler
    {
        Task<(bool result, AppStatus appStatus)> HandleRefreshAppDetailsAsync(RefreshAppDetails request);

        Task<bool> IsRefreshDetailsEnabledAsync();
    }
}
