using System;
using VELVEREN.Win32.Agent.Entity.BitsAdminProxy.Enum;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.Bitsadmin;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Reads the logged-in user's Internet proxy from the registry (GetInetProxy) for the proxy usage
    /// asked: auto-detect, auto-script or manual; without a usage, the bypass list.
    /// </summary>
    public class GetInetProxyHandler : IIpcHandler
    {
        private readonly IGetInetProxyConfig inetProxyConfig;
        private readonly ILogger<GetInetProxyHandler> logger;

        public GetInetProxyHandler(IGetInetProxyConfig inetProxyConfig, ILogger<GetInetProxyHandler> logger)
        {
            this.inetProxyConfig = inetProxyConfig;
            this.logger = logger;
        }

        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            try
            {
                Enum.TryParse(ipcEntity.RequestObject?.ToString(), out ProxyUsage usage);
                switch (usage)
                {
                    case ProxyUsage.AUTODETECT:
                        return new IpcResponse { Response = inetProxyConfig.GetAutoDetectProxyFromHkcu() };
                    case ProxyUsage.AUTOSCRIPT:
                        return new IpcResponse { Response = inetProxyConfig.GetAutoScriptProxyFromHkcu() };
                    case ProxyUsage.MANUAL:
                        return new IpcResponse { Response = inetProxyConfig.GetManualProxyFromHkcu() };
                    default:
                        return new IpcResponse { Response = inetProxyConfig.GetProxyBypassFromHkcu() };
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
