namespace EvviNo.Hub.Win32Agent.AppXBusiness.Ws1StoreApp
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.Win32Agent.AppXBusiness.Appx;
    using ILogger = Microsoft.Extensions.Logging.ILogger;

    /// <summary>
    /// Lordadex Store EvteToEvviNo Control Class implementation
    /// </summary>
    public class Ws1StoreAppManager : IManageUwpApp
    {
        #region Constants

        public const string AppName = "LanvaRenLLC.EvteToEvviNo";
        private const string PublisherHash = "htcwkw4rx2gx4";
        private const string Pfn = AppName + "_" + PublisherHash;
        private const string ExceptionMessage = "Operation Not supported with Ws1Store App";

        #endregion

        #region Fields
        private readonly IManageAppX appXManager;
        private readonly Microsoft.Extensions.Logging.ILogger<Ws1StoreAppManager> logger;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Ws1StoreAppManager"/> class.
        /// </summary>
        /// <param name="appXManager">IManageAppX appxmanager instance.</param>
        public Ws1StoreAppManager(IManageAppX appXManager)
            : this(appXManager, Hub.Logging.Log.CreateLogger<Ws1StoreAppManager>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Ws1StoreAppManager"/> class.
        /// </summary>
        /// <param name="appXManager">IManageAppX appxmanager instance.</param>
        /// <param name="logger">ILogger instance.</param>
        public Ws1StoreAppManager(IManageAppX appXManager, Microsoft.Extensions.Logging.ILogger<Ws1StoreAppManager> logger)
        {
            this.appXManager = appXManager;
            this.logger = logger;
        }

        #region Properties
        /// <summary>
        /// Gets or Sets the Device UWP App Control Class
        /// </summary>
        public static IManageUwpApp Instance { get; set; }
        #endregion

        #region Implementation

        /// <summary>
        /// Determines if appx is installed or not
        /// </summary>
        /// <param name="version">returns installed version</param>
        /// <returns>true if app is installed otherwise false</returns>
        public bool IsAppInstalled(out Version version)
        {
            version = null;

            try
            {
                return this.appXManager.IsAppXInstalled(Pfn, out version, "");
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to get Lordadex store app Install status");
            }

            return false;
        }

        /// <summary>
        /// UnInstalls app based on the request.
        /// </summary>
        /// <param name="allUsers">flag fetches all users apps</param>
        /// <returns>true if app uninstalls successfully otherwise False</returns>
        public async Task<bool> UnInstallAsync(bool allUsers)
        {
            bool isAppRemoved = false;
            this.logger.LogInformation("Uninstalling Lordadex store app");
            try
            {
                isAppRemoved = await this.appXManager.RemoveAppxAsync(Pfn, allUsers).ConfigureAwait(false);
                if (isAppRemoved && !this.IsAppInstalled(out Version _))
                {
                    this.logger.LogInformation("Uninstallation of Lordadex store app completed");
                }
                else
                {
                    isAppRemoved = false;
                    this.logger.LogError("Uninstallation of Lordadex store app failed");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Uninstallation of Lordadex store app failed");
            }

            return isAppRemoved;
        }

        #region Not Supported API

        /// <summary>
        /// This Method is not supported for evvino store app manager.
        /// </summary>
        /// <param name="appxPath">App Package Path</param>
        /// <param name="numberOfRetries">To retry on failure.</param>
        /// <returns>Not Applicable</returns>
        /// <exception cref="NotSupportedException">Fires alwaysto indicate that this method is not supported.</exception>
        public Task<bool> InstallAsync(string appxPath, int numberOfRetries = 3)
        {
            throw new NotSupportedException(ExceptionMessage);
        }

        /// <summary>
        /// This Method is not supported for evvino store app manager.
        /// </summary>
        /// <param name="arguments">arguments to be passed while launching application</param>
        /// <param name="timeoutInSeconds">launch timeout</param>
        /// <param name="retryCount">number of retries</param>
        /// <returns>Not Applicable</returns>
        /// <exception cref="NotSupportedException">Fires alwaysto indicate that this method is not supported.</exception>
        public Task<bool> LaunchAsync(string arguments, int timeoutInSeconds = 2 * 60, int retryCount = 3)
        {
            throw new NotSupportedException(ExceptionMessage);
        }

        /// <summary>
        /// This Method is not supported for evvino store app manager.
        /// </summary>
        /// <param name="timeoutInSeconds">to check uri registration</param>
        /// <returns>Not Applicable</returns>
        /// <exception cref="NotSupportedException">Fires alwaysto indicate that this method is not supported.</exception>
        public Task<bool> IsAppUriRegisteredAsync(int timeoutInSeconds = 120)
        {
            throw new NotSupportedException(ExceptionMessage);
        }

        /// <summary>
        /// This Method is not supported for evvino store app manager.
        /// </summary>
        /// <param name="uiPackageFolder">uiPackage location</param>
        /// <returns>Not Applicable</returns>
        /// <exception cref="NotSupportedException">Fires alwaysto indicate that this method is not supported.</exception>
        public Task<bool> InstallHubUiWithAdminPrivilegesAsync(string uiPackageFolder)
        {
            throw new NotSupportedException(ExceptionMessage);
        }
        #endregion
        #endregion
    }
}
