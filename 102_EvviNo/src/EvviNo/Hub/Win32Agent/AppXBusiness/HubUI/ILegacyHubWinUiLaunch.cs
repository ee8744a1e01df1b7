using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.HubUI
{
    /// <summary>
    /// This interface provides the method to WinUI Hub launch
    /// </summary>
    public interface ILegacyHubWinUiLaunch
    {
        Task<bool> TryLaunchLegacyHubAsync(string arguments);
    }
}
