using System;
using System.Diagnostics;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Reads an attribute of the logged-in user (FetchUserInfo): runs whoami with the requested
    /// switch (e.g. /upn) in the user's session and answers its trimmed output.
    /// </summary>
    public class IpcFetchUserAttributeHandler : IIpcHandlerAsync
    {
        private readonly ILogger<IpcFetchUserAttributeHandler> logger;

        public IpcFetchUserAttributeHandler(ILogger<IpcFetchUserAttributeHandler> logger)
        {
            this.logger = logger;
        }

        public async Task<IpcResponse> ProcessRequestAsync(IpcEntity ipcEntity)
        {
            try
            {
                var attribute = JsonConvert.DeserializeObject<IpcCustomObject>(ipcEntity.RequestObject.ToString()).CustomObjectDetails[0];
                using (var process = Process.Start(new ProcessStartInfo("whoami", attribute)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                }))
                {
                    var output = await process.StandardOutput.ReadToEndAsync().ConfigureAwait(false);
                    process.WaitForExit();
                    if (process.ExitCode == 0)
                    {
                        return new IpcResponse(false, output.Trim());
                    }

                    logger.LogError("whoami {attribute} exited with {exitCode}", attribute, process.ExitCode);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to fetch the user attribute.");
            }

            return new IpcResponse(true);
        }
    }
}
