using VELVEREN.Win32.Utilities.Hub;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting.Handlers
{
    /// <summary>
    /// Handler which updates Win32Agent's settings from ClientSettings received.
    /// </summary>
    /// <remarks>
    /// No processing of ClientSettings is required. Clients are supplied with IHostPipeComponent instance which
    /// provides the uac information in the path provided.
    /// </remarks>
    internal class Win32AgentSettingsHandler : IClientSettingsHandler
    {
        /// <summary>
        /// Updates Win32Agent's settings.
        /// </summary>
        /// <param name="settingsResponse">Client's settings received from host.</param>
        /// <param name="clientProcessId">ProcessId (PID) of client calling the connection setup.</param>
        /// <returns>Boolean status indicating success or failure.</returns>
        public Task<bool> UpdateSettingsAsync(ClientSettingsResponse settingsResponse, uint clientProcessId)
        {
            // Always reports success and never reads its arguments, because this client gets its
            // data through the host pipe component instead.
            return Task.FromResult(true);
        }
    }
}
