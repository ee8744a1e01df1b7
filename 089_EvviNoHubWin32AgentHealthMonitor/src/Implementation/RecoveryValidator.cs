namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation
{
    using Microsoft.Extensions.Logging;

    using System;
    using System.IO;

    using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction;
    using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface;
    using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;
    using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity.Service;
    using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;

    /// <summary>
    /// Validates the Recovery Services.
    /// </summary>
    public class RecoveryValidator : IRecoveryValidator
    {

        /// <summary>
        /// The service install helper.
        /// </summary>
        private readonly IServiceInstallHelper serviceInstallHelper;

        /// <summary>
        /// The file system wrapper.
        /// </summary>
        private readonly IFileSystemWrapper fileSystemWrapper;

        /// <summary>
        /// The file actions.
        /// </summary>
        private readonly IPerformFileActions fileActions;

        private readonly IProcessWrapper processWrapper;

        /// <summary>
        /// The logger object.
        /// </summary>
        private readonly ILogger<RecoveryValidator> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RecoveryValidator"/> class.
        /// </summary>
        /// <param name="fileSystemWrapper">
        /// The file System Wrapper.
        /// </param>
        /// <param name="fileActions">
        /// The file Actions.
        /// </param>
        /// <param name="processWrapper">
        /// The process Wrapper.
        /// </param>
        /// <param name="serviceInstallHelper">
        /// The service Install Helper.
        /// </param>
        /// <param name="logger">
        /// The logger.
        /// </param>
        public RecoveryValidator(IFileSystemWrapper fileSystemWrapper, IPerformFileActions fileActions,
            IProcessWrapper processWrapper, IServiceInstallHelper serviceInstallHelper, ILogger<RecoveryValidator> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.fileActions = fileActions;
            this.processWrapper = processWrapper;
            this.serviceInstallHelper = serviceInstallHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Verifies if the service exists and is running.
        /// If it is not installed it reinstalls the service, if it is stopped it restores the service.
        /// </summary>
        public void VerifyAndInstallService()
        {
            try
            {
                var serviceState = this.serviceInstallHelper.GetServiceStatus(Constants.HealthMonitoringServiceName);
                this.logger.LogDebug($"Validating Recovery Service status : {{serviceStatus}}", serviceState);

                switch (serviceState)
                {
                    // Service is not installed.
                    case ServiceInstallState.NotInstalled:
                        this.CleanUpService();
                        this.RestoreAndReInstallService();
                        break;
                    // Service is installed on the machine.
                    case ServiceInstallState.Stopped:
                        this.RestoreService();
                        break;
                }

                this.CheckAndUpgradeRecoveryService();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to verify recovery.");
            }
        }

        private void CheckAndUpgradeRecoveryService()
        {
            try
            {
                string installLocation = fileActions.GetRecoveryServiceInstallLocation();
                var upgradeFolder = Path.Combine(installLocation, Constants.UpgradeFolder);
                var serviceFolder = Path.Combine(installLocation, Constants.ServiceFolder);
                var shadowFolder = Path.Combine(installLocation, Constants.ShadowFolder);

                if (fileSystemWrapper.IsDirectoryExists(upgradeFolder))
                {
                    var upgradePath = Path.Combine(upgradeFolder, Constants.HealthMonitoringServiceProcessName);
                    var fileHashesMatch = !fileSystemWrapper.IsFileExists(upgradePath);     // True if the file does not exist in the upgrade location

                    // If not skip the upgrade, else the upgrade flow will be carried out 
                    if (!fileHashesMatch)
                    {
                        var upgradeHash = fileActions.TryCalculateFileHash(upgradePath);
                        var hashServiceHm = fileActions.TryCalculateFileHash(Path.Combine(serviceFolder, Constants.HealthMonitoringServiceProcessName));
                        fileHashesMatch = upgradeHash.IsValid && hashServiceHm.IsValid && upgradeHash.Hash == hashServiceHm.Hash;    // True if the hash's match
                    }

                    if (fileHashesMatch)
                    {
                        logger.LogInformation($"Files in Service folder are same as Upgrade folder or Upgrade folder exists without {Constants.HealthMonitoringServiceProcessName}. Deleting Upgrade folder without copying.");
                        fileSystemWrapper.DeleteDirectory(upgradeFolder, true);
                    }
                    else
                    {
                        logger.LogInformation($"Found Upgrade folder. Copying files from Upgrade to Service");

                        serviceInstallHelper.SetServiceProperties(Constants.HealthMonitoringServiceName, ScActionType.None, Constants.ServiceFolder, Constants.HealthMonitoringServiceProcessName);
                        processWrapper.StopRecoveryProcessForMaintenance(Constants.HealthMonitoringExecutableName);

                        fileActions.DeleteDirectoryContent(serviceFolder);
                        fileSystemWrapper.CopyDirectory(upgradeFolder, serviceFolder);
                        logger.LogDebug($"Successfully copied upgrade folder to service");

                        if (serviceInstallHelper.StartInstalledService(Constants.HealthMonitoringServiceName))
                        {
                            // Only Copy Upgrade to Shadow if we can Start the new service successfully.
                            fileActions.DeleteDirectoryContent(shadowFolder);
                            fileSystemWrapper.CopyDirectory(upgradeFolder, shadowFolder);

                            // So that the HealthMonitoring doesn't retry the update.
                            fileSystemWrapper.DeleteDirectory(upgradeFolder, true);
                        }
                        else
                        {
                            logger.LogError($"Failed to Start service after copying files from upgrade folder to Service.");

                            // Revert the Service folder to the previous version.
                            processWrapper.StopRecoveryProcessForMaintenance(Constants.HealthMonitoringExecutableName);

                            fileActions.DeleteDirectoryContent(serviceFolder);
                            fileSystemWrapper.CopyDirectory(shadowFolder, serviceFolder);

                            serviceInstallHelper.StartInstalledService(Constants.HealthMonitoringServiceName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occured which upgrading recovery service");
            }
        }

        ///<summary>
        ///Restore Recovery Service to running state if it is in stopped state.
        ///If it fails, Cleanup service and restore the service files from Shadow.
        ///Start the service after restore.
        ///</summary>
        private void RestoreService()
        {
            try
            {
                logger.LogError($"Recovery Service is in stopped state.");
                if (!serviceInstallHelper.StartInstalledService(Constants.HealthMonitoringServiceName))
                {
                    logger.LogError($"Failed to start Recovery Service.");
                    var shadowFolder = Path.Combine(this.fileActions.GetRecoveryServiceInstallLocation(), Constants.ShadowFolder);
                    var serviceFolder = Path.Combine(fileActions.GetRecoveryServiceInstallLocation(), Constants.ServiceFolder);

                    if (fileSystemWrapper.IsDirectoryExists(serviceFolder))
                    {
                        logger.LogInformation($"Cleaning up Recovery Service folder");
                        fileActions.DeleteDirectoryContent(serviceFolder);
                        logger.LogInformation($"Done cleaning Recovery Service folder");
                    }

                    fileActions.CopyDirectory(shadowFolder, serviceFolder);
                    logger.LogInformation($"Done copying files from: {{source}} to: {{dest}}", shadowFolder, serviceFolder);

                    if (!serviceInstallHelper.StartInstalledService(Constants.HealthMonitoringServiceName))
                    {
                        logger.LogError($"Failed to restore service to runnning state.");
                        return;
                    }

                    logger.LogInformation($"Successfully Restored Health monitoring Service");
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, $"Failed to restore service to runnning state.");
            }
        }

        /// <summary>
        /// Stops the service and deletes it from service control manager if it exists.
        /// </summary>
        private void CleanUpService()
        {
            try
            {
                logger.LogDebug($"Cleaning up residual service if it exists");

                processWrapper.StopRecoveryProcessForMaintenance(Constants.HealthMonitoringExecutableName);

                logger.LogInformation($"Uninstalling Recovery Service If it exists....");
                serviceInstallHelper.Uninstall(Constants.HealthMonitoringServiceName);

                var serviceFolder = Path.Combine(fileActions.GetRecoveryServiceInstallLocation(), Constants.ServiceFolder);
                if (fileSystemWrapper.IsDirectoryExists(serviceFolder))
                {
                    logger.LogDebug($"Cleaning up Recovery Service folder");
                    fileActions.DeleteDirectoryContent(serviceFolder);
                }

                logger.LogDebug($"Successfully Cleaned up Recovery Service during maintenance");
            }
            catch (Exception exception)
            {
                logger.LogError(exception, $"Failed to Clean up Recovery Service during Maintance");
            }
        }

        /// <summary>
        /// Moves the recovery files from shadow to service folder and installs the service.
        /// </summary>
        private void RestoreAndReInstallService()
        {
            try
            {
                var shadowFolder = Path.Combine(fileActions.GetRecoveryServiceInstallLocation(), Constants.ShadowFolder);
                var serviceFolder = Path.Combine(fileActions.GetRecoveryServiceInstallLocation(), Constants.ServiceFolder);
                fileActions.CopyDirectory(shadowFolder, serviceFolder);

                var isInstallSuccesful = serviceInstallHelper.InstallAndStart(
                    Constants.HealthMonitoringServiceName,
                    Constants.HealthMonitoringServiceName,
                    Path.Combine(serviceFolder, Constants.HealthMonitoringServiceProcessName));

                if (!isInstallSuccesful)
                {
                    logger.LogError($"Failed to install service.. Will retry after sometime..");
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to Restore And Re-Install service");
            }
        }
    }
}
