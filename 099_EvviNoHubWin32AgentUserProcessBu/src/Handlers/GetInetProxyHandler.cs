using System;
using Microsoft.Win32;
using VELVEREN.Win32.Agent.Entity.Ipc;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Reads the logged-in user's Internet proxy from the registry (GetInetProxy): the proxy server
    /// when the proxy is switched on, else an empty string.
    /// </summary>
    public class GetInetProxyHandler : IIpcHandler
    {
        private const string InternetSettingsKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
        private readonly ILogger<GetInetProxyHandler> logger;

        public GetInetProxyHandler(ILogger<GetInetProxyHandler> logger)
        {
            this.logger = logger;
        }

        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(InternetSettingsKey))
                {
                    var enabled = Convert.ToInt32(key?.GetValue("ProxyEnable") ?? 0) == 1;
                    return new IpcResponse { Response = enabled ? Convert.ToString(key.GetValue("ProxyServer")) : string.Empty };
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to read the Internet proxy.");
                return new IpcResponse(true, string.Empty);
            }
        }
    }
}
