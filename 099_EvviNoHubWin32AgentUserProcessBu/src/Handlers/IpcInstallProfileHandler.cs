using System;
using System.Threading.Tasks;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Installs the user part of a profile (InstallProfile): the profile handler registered under
    /// "ProfileConstants." and the entity's command type does the work.
    /// </summary>
    public class IpcInstallProfileHandler : IIpcHandlerAsync
    {
        private readonly IServiceProvider serviceProvider;
        private readonly ILogger<IpcInstallProfileHandler> logger;

        public IpcInstallProfileHandler(IServiceProvider serviceProvider, ILogger<IpcInstallProfileHandler> logger)
        {
            this.serviceProvider = serviceProvider;
            this.logger = logger;
        }

        public async Task<IpcResponse> ProcessRequestAsync(IpcEntity ipcEntity)
        {
            try
            {
                var result = await GetProfileHandler(serviceProvider, ipcEntity).InstallProfileUsersProcessAsync(ipcEntity).ConfigureAwait(false);
                return new IpcResponse { Response = result };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Profile install in user session failed.");
                return new IpcResponse { Response = new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed } };
            }
        }

        internal static IProfileHandler GetProfileHandler(IServiceProvider serviceProvider, IpcEntity ipcEntity)
        {
            var profile = JsonConvert.DeserializeObject<BaseProfileEntity>(ipcEntity.RequestObject.ToString());
            return serviceProvider.GetService<IProfileHandler>($"ProfileConstants.{profile.AwCommandType}")
                ?? throw new InvalidOperationException($"No profile handler for {profile.AwCommandType}");
        }
    }
}
