using VELVEREN.Win32.Agent.Entity.AppMetadata;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates
{
    public interface ITargetedSystemUpdateDetailsHandler
    {
        Task<(bool result, AppStatus status)> HandleRefreshTargetedSystemUpdateDetailsAsync(RefreshAppDetails request);
    }
}
