/*
 * Declares UpdateSettingsAsync, which takes a client settings response and a client process id and
 * returns a bool result.
 */
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting
{
    public interface IClientSettingsHandler
    {
        Task<bool> UpdateSettingsAsync(ClientSettingsResponse settingsResponse, uint clientProcessId);
    }
}
