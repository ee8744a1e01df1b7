using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using EvviNo.Hub.Sdk.ClientPlatform.Api;


namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting;

/// <summary>
/// Handle communication setting
/// </summary>
public interface IHandleCommunicationSetting
{
    /// <summary>
    /// Update client settings
    /// </summary>
    Task<bool> UpdateClientSettingsAsync(uint clientProcessId, ClientSettingsRequest settingsRequest, ClientSettingsResponse settingsResponse = null);
    /// <summary>
    /// Applies communication settings carried in an IPC request for the given client process;
    /// settingsResponse is optional and defaults to null.
    /// </summary>
    Task<bool> UpdateCommunicationSettingAsync(IpcEntity request, uint clientProcessId, ClientSettingsResponse settingsResponse = null);
    /// <summary>
    /// Get client settings 
    /// </summary>
    Task<ClientSettingsResponse> GetClientSettingsAsync(ClientSettingsRequest settingsRequest);
}
