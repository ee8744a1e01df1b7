using System.Threading.Tasks;
using IHelper = VELVEREN.Win32.Utilities.GenericHelper.IHelper;

namespace EvviNo.Hub.Win32Agent.Business.Utilities
{
    public interface IAutoLaunchHubHandler
    {
        Task LaunchHubAsync(bool isReassignmentCompleted = false, bool isSilentLaunch = false);

        Task RefreshHubAsync();

        Task SuspendLaunchHubAsync();
    }
}
