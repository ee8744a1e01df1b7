using System;
using Microsoft.Win32;
using VELVEREN.Win32.Agent.Entity.Ipc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Reads, writes and deletes values under the logged-in user's HKEY_CURRENT_USER for the system
    /// process (RegistryRead): a read answers the value, a write "Success", a delete true or false.
    /// </summary>
    public class CurrentUserRegistryHandler : IIpcHandler
    {
        private readonly ILogger<CurrentUserRegistryHandler> logger;

        public CurrentUserRegistryHandler(ILogger<CurrentUserRegistryHandler> logger)
        {
            this.logger = logger;
        }

        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            try
            {
                var request = JsonConvert.DeserializeObject<IpcRegistryObject>(ipcEntity.RequestObject.ToString());
                switch (request.OperationType)
                {
                    case IpcRegistryOperationType.Get:
                        using (var key = Registry.CurrentUser.OpenSubKey(request.SubkeyGeneral))
                        {
                            return new IpcResponse { Response = Convert.ToString(key?.GetValue(request.Key)) };
                        }

                    case IpcRegistryOperationType.Update:
                        using (var key = Registry.CurrentUser.CreateSubKey(request.SubkeyGeneral))
                        {
                            key.SetValue(request.Key, request.Value, request.Type);
                            return new IpcResponse { Response = "Success" };
                        }

                    case IpcRegistryOperationType.Delete:
                        using (var key = Registry.CurrentUser.OpenSubKey(request.SubkeyGeneral, true))
                        {
                            if (key?.GetValue(request.Key) == null)
                            {
                                return new IpcResponse { Response = false };
                            }

                            key.DeleteValue(request.Key);
                            return new IpcResponse { Response = true };
                        }
                }

                logger.LogError("Unsupported registry operation {operation}", request.OperationType);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Current user registry operation failed.");
            }

            return new IpcResponse(true);
        }
    }
}
