using System;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.Applist
{
    /// <summary>
    /// Handles the request to get appx packages in user context.
    /// </summary>
    public class CurrentUserAppxPackagesInUserContextHandler : IIpcHandler
    {
        private readonly IAppxPackageProvider appxPackageProvider;
        private readonly ILogger<CurrentUserAppxPackagesInUserContextHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentUserAppxPackagesInUserContextHandler"/> class.
        /// </summary>
        /// <param name="appxPackageProvider">The instance of a <see cref="IAppxPackageProvider"/>.</param>
        public CurrentUserAppxPackagesInUserContextHandler(
            IAppxPackageProvider appxPackageProvider,
            ILogger<CurrentUserAppxPackagesInUserContextHandler> logger)
        {
            this.appxPackageProvider = appxPackageProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Processes an IPC request to get details about the appx packages.
        /// </summary>
        /// <param name="ipcEntity">The IPC entity to process.</param>
        /// <returns>IpcResponse containing the result of the operation.</returns>
        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            try
            {
                var userSid = ipcEntity.RequestObject?.ToString() ?? string.Empty;
                var result = this.appxPackageProvider.GetAppxPackagesExtended(userSid);

                if (result.IsSuccess)
                {
                    return new IpcResponse(isFailed: false, response: result.Value);
                }
                else
                {
                    this.logger.LogWarning("Failed to get extended appx packages for user {UserSid}", userSid);
                    return new IpcResponse(response: null, isFailed: true);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Error while loading the appx packages in user context.");
                return new IpcResponse(response: null, isFailed: true);
            }
        }
    }
}
