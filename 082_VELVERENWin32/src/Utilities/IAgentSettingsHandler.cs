using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.Utilities
{
    public interface IAgentSettingsHandler
    {
        Task<string> GetSettingsEndPointResponseAsync(SettingsEndpointConfigEnum settingsEndpointConfigEnum = SettingsEndpointConfigEnum.ForDevice);

        Task FetchAndSaveAllAgentSettingsSettingsEndPointAsync();

        Task<bool> FetchAndSaveSharedDeviceSettingsAsync();

        Task ExtractAndSaveSharedDeviceSettingsAsync(string sharedDevicesettings);

        Task<bool> IsSharedDeviceSettingsFetchedAsync();
    }
}
