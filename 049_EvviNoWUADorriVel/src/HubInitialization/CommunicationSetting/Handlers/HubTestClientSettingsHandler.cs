/*
 * Passes client settings to a test client over a named pipe and reports that client's answer. When
 * the HubTestClientLocation feature key has a non-empty value, it returns true at once without
 * sending anything. Otherwise it Base64-encodes the protobuf bytes of the response into an
 * IpcEntity and sends it to the test client's pipe through the lightweight IPC helper.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Google.Protobuf;
using EvviNo.Hub.Common;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting.Handlers
{
    public class HubTestClientSettingsHandler : IClientSettingsHandler
    {
        private readonly IIpcHelperLite ipcHelperLite;
        private readonly IFeatureHelperInternal featureHelperInternal;

        public HubTestClientSettingsHandler(IIpcHelperLite ipcHelperLite, IFeatureHelperInternal featureHelperInternal)
        {
            Enforce.NotNull(ipcHelperLite, nameof(ipcHelperLite));
            Enforce.NotNull(featureHelperInternal, nameof(featureHelperInternal));

            this.ipcHelperLite = ipcHelperLite;
            this.featureHelperInternal = featureHelperInternal;
        }

        public async Task<bool> UpdateSettingsAsync(ClientSettingsResponse settingsResponse, uint clientProcessId)
        {
            //Return early if the test location feature is enabled
            if(!string.IsNullOrEmpty(this.featureHelperInternal.GetFeatureKeyValue("HubTestClientLocation",string.Empty)))
            {
                return true;
            }

            Enforce.NotNull(settingsResponse, nameof(settingsResponse));

            // The two IpcTypes flags are combined with bitwise OR, so both apply to this one
            // message.
            var ipcEntity = new IpcEntity
            {
                IpcTypes      = IpcTypes.UserIdToSessionId | IpcTypes.UseParentProcessId,
                RequestObject = System.Convert.ToBase64String(settingsResponse.ToByteArray())
            };

            var ipcResponse = await this.ipcHelperLite.SendIpcMessageAsync<IpcResponse>("HubTestClientPipe", ipcEntity, System.Threading.CancellationToken.None, 20000, true).ConfigureAwait(false);
            // No reply gives false. A reply's Response is unboxed to bool, so a null or
            // non-boolean payload throws to the caller instead of returning false.
            if(ipcResponse == null)
            {
                return false;
            }
            return (bool)ipcResponse.Response;
        }
    }
}
