using System;
using EvviNo.Hub.Win32Agent.Common.Util;
using VELVEREN.Win32.Utilities.Hub;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Agent.Entity.Ipc;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.Hub 
{
    /// <summary>
    /// A handler class for Hub UI communication certificate push to the Hub container.
    /// </summary>
    public class HubUiCommunicationHandler : IIpcHandler
    {
        private readonly ILogger<HubUiCommunicationHandler> logger;
        private readonly IUwpUtils uwpUtils;

        /// <summary>
        /// Initializes a new instance of the <see cref="HubUiCommunicationHandler"/>
        /// </summary>
        /// <param name="uwpUtils">An instance of uwp utility module.</param>
        /// <param name="logger">An instance of logger.</param>
        public HubUiCommunicationHandler(IUwpUtils uwpUtils, ILogger<HubUiCommunicationHandler> logger)
        {
            this.uwpUtils = uwpUtils;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            if (ipcEntity.IpcTypes == IpcTypes.PushHubUiCommunication)
            {
                return this.HandlePushCommunicationSettings(ipcEntity);
            }

            this.logger.LogWarning("Unknown request type: {ipcTypes}", ipcEntity.IpcTypes);
            return new IpcResponse() { Response = "False" };
        }

        /// <summary>
        /// Handles push UI communication certs request.
        /// </summary>
        /// <param name="ipcEntity">Ipc entity</param>
        /// <returns>Returns Ipc response indicating the success/failure</returns>
        private IpcResponse HandlePushCommunicationSettings(IpcEntity ipcEntity)
        {
            var ipcResponse = new IpcResponse { Response = "False" };
            try
            {
                this.logger.LogInformation("Received request to push communication certs to App Container: {appFamilyName} ", "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4");

                var ipcEntityDeserialized = JsonConvert.DeserializeObject<IpcHubCommunicationEntity>(ipcEntity.RequestObject.ToString());
                ipcEntityDeserialized.AppFamilyName = "LanvaRenLLC.EvviNoIntelligentHub_htcwkw4rx2gx4";

                this.logger.LogInformation("Pushing Communication Certs to App Container: {appFamilyName} ", ipcEntityDeserialized.AppFamilyName);

                if (this.uwpUtils.SetContainerValue(ipcEntityDeserialized.AppFamilyName, 
                                                    "client.settings.response", 
                                                    Convert.FromBase64String(ipcEntityDeserialized.SettingsResponsePacket)))
                {
                    this.logger.LogInformation("Successfully set Communication Certs to App Container");
                    ipcResponse = new IpcResponse { Response = "True" };
                }
                else
                {
                    this.logger.LogError("Failed to Set Cert to App Container");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to set certificates in Hub.UI App container");
            }

            return ipcResponse;
        }
    }
}
