/*
 * Removes an older health-monitoring installation: its scheduled task, its Windows service and its
 * folders under the recovery-service install location. CleanUpLegacyService runs the steps in a
 * fixed order. It removes the task first. Only if the service is installed does it reset the
 * service properties, stop the process and uninstall. It then deletes the Service, Shadow and
 * Maintenance subfolders through DeleteDirectory. An exception in the main method is logged and
 * skips the remaining steps, while each folder deletion catches its own failure.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity.Service;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.TaskSchedulerJob;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation
{
    /// <summary>
    /// Clean up's the legacy health monitoring
    /// </summary>
    public class LegacyHealthMonitoringCleaner : ILegacyHealthMonitoringCleaner
    {
        private readonly IFileSystemWrapper fileSystemWrapper;

        private readonly IPerformFileActions fileActions;

        private readonly IManageMsftTaskSchedulerJobs manageMsftTaskSchedulerJobs;

        private readonly ILogger<LegacyHealthMonitoringCleaner> logger;

        private readonly IServiceInstallHelper serviceInstallHelper;

        private readonly IProcessWrapper processWrapper;

        public LegacyHealthMonitoringCleaner(IFileSystemWrapper fileSystemWrapper, IPerformFileActions fileActions,
            IManageMsftTaskSchedulerJobs manageMsftTaskSchedulerJobs, IServiceInstallHelper serviceInstallHelper, IProcessWrapper processWrapper,
            ILogger<LegacyHealthMonitoringCleaner> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.fileActions = fileActions;
            this.manageMsftTaskSchedulerJobs = manageMsftTaskSchedulerJobs;
            this.serviceInstallHelper = serviceInstallHelper;
            this.processWrapper = processWrapper;
            this.logger = logger;
        }

        public void CleanUpLegacyService()
        {
            try
            {
                logger.LogInformation($"Removing Legacy Health monitoring Task scheduler job....");
                // Runs first and unconditionally, so an exception here skips the service and
                // folder removal that follow.
                manageMsftTaskSchedulerJobs.RemoveJobFromTaskScheduler(Constants.LegacyTaskSchedulerJobName);

                logger.LogDebug($"Cleaning up Legacy Health monitoring service if it exists");
                if (serviceInstallHelper.IsServiceInstalled(Constants.LegacyHealthMonitoringServiceName))
                {
                    logger.LogInformation($"Uninstalling Legacy Health monitoring Recovery Service....");
                    // The service properties are reset and the process is stopped before Uninstall
                    // is called; the three calls keep this order.
                    serviceInstallHelper.SetServiceProperties(Constants.LegacyHealthMonitoringServiceName, ScActionType.None, Constants.LegacyServiceFolder, Constants.LegacyHealthMonitoringServiceProcessName);
                    processWrapper.StopRecoveryProcessForMaintenance(Constants.LegacyHealthMonitoringExecutableName);
                    serviceInstallHelper.Uninstall(Constants.LegacyHealthMonitoringServiceName);
                }

                string installLocation = fileActions.GetRecoveryServiceInstallLocation();
                // The folder names are literals joined onto the install location, so a location of
                // C:\X gives C:\X\Service, C:\X\Shadow and C:\X\Maintenance.
                string serviceFolder = Path.Combine(installLocation, "Service");
                string shadowFolder = Path.Combine(installLocation, "Shadow");
                string maintenanceFolder = Path.Combine(installLocation, "Maintenance");

                logger.LogDebug($"Removing Legacy Health monitoring directories if it exists");
                // Each call has its own try/catch, so a failure on one folder is logged and the
                // next folder is still tried.
                DeleteDirectory(serviceFolder);
                DeleteDirectory(shadowFolder);
                DeleteDirectory(maintenanceFolder);

                logger.LogDebug($"Clean up of Legacy Health monitoring service and task is done");
            }
            catch (Exception e)
            {
                // Reached if task removal, the service steps or the install-location lookup
                // throws; the exception is logged and not rethrown, so callers see no failure.
                logger.LogError(e, $"Failed to Clean up Legacy Health monitoring service");
            }
        }

        private void DeleteDirectory(string path)
        {
            try
            {
                // A missing folder is skipped, so running the cleanup again after it has succeeded
                // changes nothing here.
                if (fileSystemWrapper.IsDirectoryExists(path))
                {
                    logger.LogDebug($"Removing Folder : {{path}}", path);
                    fileSystemWrapper.DeleteDirectory(path, true);
                }
            }
            catch (Exception e)
            {
                // The doubled braces in the interpolated string leave a literal {path}
                // placeholder, which the logger fills from the path argument as a structured
                // property.
                logger.LogError(e, $"Failed to delete the Directory {{path}}", path);
            }
        }
    }
}
