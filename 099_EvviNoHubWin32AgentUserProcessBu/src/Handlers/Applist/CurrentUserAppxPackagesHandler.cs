namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.Applist
{
    using System;
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
    using Microsoft.Extensions.Logging;
    using Microsoft.Win32;
    using EvviNo.Hub.Logging;

    /// <summary>
    /// Handles the request to get appx packages in user context.
    /// </summary>
    public class CurrentUserAppxPackagesHandler : IIpcHandler
    {
        private readonly IAppxRegistryHelper appxPackageRegistryProvider;
        private readonly ILogger<CurrentUserAppxPackagesHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentUserAppxPackagesHandler"/> class.
        /// </summary>
        /// <param name="appxPackageRegistryProvider">The instance of a <see cref="IAppxRegistryHelper"/>.</param>
        public CurrentUserAppxPackagesHandler(IAppxRegistryHelper appxPackageRegistryProvider)
            : this(appxPackageRegistryProvider, Log.CreateLogger<CurrentUserAppxPackagesHandler>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentUserAppxPackagesHandler"/> class.
        /// </summary>
        /// <param name="appxPackageRegistryProvider">The instance of a <see cref="IAppxRegistryHelper"/>.</param>
        public CurrentUserAppxPackagesHandler(IAppxRegistryHelper appxPackageRegistryProvider, ILogger<CurrentUserAppxPackagesHandler> logger)
        {
            this.appxPackageRegistryProvider = appxPackageRegistryProvider;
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
                var appxPackages = this.appxPackageRegistryProvider.GetAppxPackages();

                return new IpcResponse(isFailed: false, response: appxPackages);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Error while loading the appx packages from the registry.");

                return new IpcResponse(response: null, isFailed: true);
            }
        }
    }
}
