using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.HubApi.Common
{
    /// <summary>
    /// Sends a settings request to the agent's IPC processor; true when the agent accepted it.
    /// </summary>
    public class ClientSetup : IClientSetup
    {
        private const string IpcPipeName = "TaskSchedulerIpcProcessor";

        private readonly IIpcHelperLite ipcHelper;
        private readonly ILogger<ClientSetup> logger;

        public ClientSetup(IIpcHelperLite ipcHelper, ILogger<ClientSetup> logger)
        {
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        /// <summary>
        /// When set, a request is sent only while the agent's pipe is there.
        /// </summary>
        public bool VerifyWin32AgentRunning { get; set; } = true;

        public async Task<bool> RequestSettingsAsync(ClientSettingsRequest settingsRequest, CancellationToken cancellation)
        {
            try
            {
                if (VerifyWin32AgentRunning && !File.Exists($@"\\.\pipe\{IpcPipeName}"))
                {
                    logger?.LogWarning("Agent IPC pipe not found.");
                    return false;
                }

                var request = new IpcEntity
                {
                    IpcTypes = IpcTypes.ClientSettings,
                    RequestObject = Convert.ToBase64String(settingsRequest.ToByteArray()),
                };
                var response = await ipcHelper.SendIpcMessageAsync<IpcResponse>(IpcPipeName, request, cancellation).ConfigureAwait(false);
                return response != null && !response.IsFailed && response.Response != null &&
                       bool.TryParse(response.Response.ToString(), out var accepted) && accepted;
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, nameof(RequestSettingsAsync));
                return false;
            }
        }
    }
}
