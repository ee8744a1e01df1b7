using VELVEREN.Win32.Utilities.Dem;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Dem
{
    /// <summary>
    /// Provides a service for ensuring that DEM is installed on the device.
    /// </summary>
    public class DemInstallService : IDemInstallService
    {
        /// <summary>
        /// Instance responsible for installing DEM.
        /// </summary>
        private readonly DemInstaller demInstaller;

        /// <summary>
        /// Logger instance for this service.
        /// </summary>
        private readonly ILogger<DemInstallService> logger;

        /// <summary>
        /// Constructor for the DemInstallService class.
        /// </summary>
        /// <param name="demInstaller">DEM installer used to perform installation.</param>
        /// <param name="logger">Logger instance for diagnostic output.</param>
        public DemInstallService(DemInstaller demInstaller, ILogger<DemInstallService> logger)
        {
            this.demInstaller = demInstaller;
            this.logger = logger;
        }

        /// <summary>
        /// Ensures that DEM is present on the device. Initiates DEM install.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        public Task EnsureInstalledAsync()
        {
            this.logger.LogInformation("Ensure DEM is Installed");
            return this.demInstaller.InstallAsync();
        }
    }
}
