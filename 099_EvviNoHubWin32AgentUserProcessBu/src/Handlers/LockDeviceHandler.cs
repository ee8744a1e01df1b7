using System;
using System.Runtime.InteropServices;
using VELVEREN.Win32.Agent.Entity.Ipc;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Locks the user's workstation (LockDevice); the response tells whether it worked.
    /// </summary>
    public class LockDeviceHandler : IIpcHandler
    {
        private readonly ILogger<LockDeviceHandler> logger;

        public LockDeviceHandler(ILogger<LockDeviceHandler> logger)
        {
            this.logger = logger;
        }

        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            try
            {
                var locked = LockWorkStation();
                return new IpcResponse(!locked, locked);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to lock the device.");
                return new IpcResponse(true, false);
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool LockWorkStation();
    }
}
