/*
 * Delivers client settings to the user-facing hub app by delegating an IPC request of type
 * RequestHubCommunication. The response is serialized to protobuf, Base64-encoded, and wrapped
 * together with a fixed app family name in an IpcHubCommunicationEntity.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting.Handlers
{
    public class HubUiSettingsHandler : IClientSettingsHandler
    {
        private readonly IIpcHelper ipcHelper;
        private readonly ILogger<HubUiSettingsHandler> logger;

        public HubUiSettingsHandler(IIpcHelper ipcHelper, ILogger<HubUiSettingsHandler> logger)
        {
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        public async Task<bool> UpdateSettingsAsync(ClientSettingsResponse settingsResponse, uint clientProcessId)
        {
            Enforce.NotNull(settingsResponse, nameof(settingsResponse));

            try
            {
                this.logger.LogInformation("Sending UI settings to IPC user process to be set.");
                var ipcRequest   = new IpcHubCommunicationEntity
                {
                    AppFamilyName          = "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4",
                    SettingsResponsePacket = System.Convert.ToBase64String(settingsResponse.ToByteArray())
                };
                var ipcResponse = await this.ipcHelper.DelegateToIpcAsync(new IpcEntity
                {
                    IpcTypes      = IpcTypes.RequestHubCommunication,
                    RequestObject = ipcRequest
                }).ConfigureAwait(false);
                // Success means only that some response came back; its content is not inspected,
                // and exceptions from the delegation are logged and give false.
                return null != ipcResponse;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Exception attempting to send settings response JalsaTro.");
            }

            return false;
        }
    }
}
