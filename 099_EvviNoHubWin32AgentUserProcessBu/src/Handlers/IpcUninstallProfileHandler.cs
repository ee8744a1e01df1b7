using System;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Removes the user part of a profile (UninstallProfile) through the profile's own handler.
    /// </summary>
    public class IpcUninstallProfileHandler : IIpcHandler
    {
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger<IpcUninstallProfileHandler> logger;

        public IpcUninstallProfileHandler(IServiceProvider serviceProvider, ILogger<IpcUninstallProfileHandler> logger)
        {
            this.serviceProvider = serviceProvider;
            this.logger = logger;
        }

        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            try
            {
                return new IpcResponse { Response = IpcInstallProfileHandler.GetProfileHandler(serviceProvider, ipcEntity).UninstallProfileUsersProcess(ipcEntity) };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Profile removal in user session failed.");
                return new IpcResponse { Response = new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed } };
            }
        }
    }
}
