using EvviNo.Hub.Sdk.ClientPlatform.Api;
using VELVEREN.Win32.Agent.Entity.Ipc;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting
{
    public partial class CommunicationSettingHandler
    {
        /// <summary>
        /// A client's settings request travels in the IPC request object as the base64 text of the
        /// protobuf message; null when the entity carries none.
        /// </summary>
        private ClientSettingsRequest ExtractRequestFromEntity(IpcEntity request)
        {
            var encodedRequest = request?.RequestObject?.ToString();
            return string.IsNullOrEmpty(encodedRequest) ? null : ClientSettingsRequest.Parser.ParseFrom(Convert.FromBase64String(encodedRequest));
        }
    }
}
