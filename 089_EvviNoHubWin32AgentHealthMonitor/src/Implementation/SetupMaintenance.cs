/*
 * Prepares recovery copies of the installed service: a maintenance folder refreshed from the
 * service folder, a shadow folder copied once, and a Task Scheduler job added if missing. Each
 * public method catches every exception, logs it and returns false, so callers see only a success
 * flag. Before touching the maintenance folder, the code waits for other running instances of the
 * health-monitoring executable to exit. All paths are built under the recovery install location
 * that the file-actions dependency returns.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.TaskSchedulerJob;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation
{
    public class SetupMaintenance : ISetupMaintenanceOperation
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IPerformFileActions fileActions;
        private readonly IManageMsftTaskSchedulerJobs taskSchedulerManager;
        private readonly IProcessWrapper processWrapper;
        private readonly ILogger<SetupMaintenance> logger;
        private readonly ITaskServiceWrapper taskService;

        public SetupMaintenance(IFileSystemWrapper fileSystemWrapper, IPerformFileActions fileActions, IManageMsftTaskSchedulerJobs taskSchedulerManager, IProcessWrapper processWrapper, ILogger<SetupMaintenance> logger, ITaskServiceWrapper taskService)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.fileActions = fileActions;
            this.taskSchedulerManager = taskSchedulerManager;
            this.processWrapper = processWrapper;
            this.logger = logger;
            this.taskService = taskService;
        }

        /// <summary>
        /// Returns true only when files were actually recopied. If the maintenance folder exists
        /// and passes the hash check, it also returns false, so false does not tell "already
        /// current" apart from failure.
        /// </summary>
        public bool SetupMaintenanceFolder()
        {
            try
            {
                if (WaitTillMaintenanceStops())
                {
                    var installationLocation = fileActions.GetRecoveryServiceInstallLocation();
                    var maintenancePath = Path.Combine(installationLocation, Constants.MaintenanceFolder);
                    var serviceFolderPath = Path.Combine(installationLocation, Constants.ServiceFolder);
                    // Recopies when the maintenance folder is missing or its files fail the hash
                    // comparison with the service folder. The || skips the hash check when the
                    // folder is absent.
                    if (!fileSystemWrapper.IsDirectoryExists(maintenancePath) || !fileActions.ValidateServiceFileHash(maintenancePath, serviceFolderPath))
                    {
                        if (CopyFolders(maintenancePath, serviceFolderPath))
                        {
                            logger.LogDebug("Succussfully Copying Files to Maintenance Folder");
                            return true;
                        }

                        // Caught just below, so a failed copy is logged as an error and reported
                        // as false.
                        throw new IOException("Error Occured While Copying files to Maintenance");
                    }
                }
                else
                {
                    // Reached when another instance did not exit within the wait. The method then
                    // returns false without copying.
                    logger.LogInformation("Health Monitoring maintenance executable is still running hence skipping copying of files.");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error Occured while setting up maintenance folder for Health Monitoring");
            }

            return false;
        }

        /// <summary>
        /// Copies only when the shadow folder does not exist yet. An existing shadow folder is left
        /// untouched and the result is false, the same as on error.
        /// </summary>
        public bool SetupShadowFolder()
        {
            try
            {
                var installationLocation = fileActions.GetRecoveryServiceInstallLocation();
                var shadowFolderPath = Path.Combine(installationLocation, Constants.ShadowFolder);
                if (!fileSystemWrapper.IsDirectoryExists(shadowFolderPath))
                {
                    logger.LogDebug("Copying to shadow folder");
                    var serviceFolderPath = Path.Combine(installationLocation, Constants.ServiceFolder);
                    var copyFromServiceToShadowFolder = fileActions.CopyDirectory(serviceFolderPath, shadowFolderPath);
                    if (copyFromServiceToShadowFolder)
                    {
                        logger.LogDebug("Successfully Copied Files to Shadow Folder");
                        return copyFromServiceToShadowFolder;
                    }

                    throw new IOException("Failed to set up Shadow folder");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error in setting up shadow folder");
            }

            return false;
        }

        /// <summary>
        /// Returns true when the job already exists or was just added. Returns false when
        /// AddJobForRecovery returns null or anything throws. jobName is used only for the
        /// existence check and logging; the job created is whatever AddJobForRecovery builds.
        /// </summary>
        public bool SetupMaintenanceJob(string jobName)
        {
            try
            {
                if (!taskService.IsTaskAvailable(jobName))
                {
                    var task = taskSchedulerManager.AddJobForRecovery();
                    if (task != null)
                    {
                        logger.LogInformation("Added {jobName} Task Scheduler Job", jobName);
                        return true;
                    }

                    logger.LogError("Failed to Add {jobName} Task Scheduler Job", jobName);
                }
                else
                {
                    logger.LogInformation("Task {jobName} already exists in TaskScheduler", jobName);
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Setup windows Task scheduler job {jobName}.", jobName);
            }

            return false;
        }

        /// <summary>
        /// Recursively deletes any existing maintenance folder first, so stale files do not survive
        /// the copy. If the service folder is missing, it is recreated from the running
        /// application's base directory, and a failed restore returns false before the maintenance
        /// copy.
        /// </summary>
        private bool CopyFolders(string maintenancePath, string serviceFolderPath)
        {
            if (fileSystemWrapper.IsDirectoryExists(maintenancePath))
            {
                logger.LogDebug("Maintenance Directory Exists. Deleting the folder");
                fileSystemWrapper.DeleteDirectory(maintenancePath, true);
            }

            if (!fileSystemWrapper.IsDirectoryExists(serviceFolderPath))
            {
                logger.LogWarning("Service directory does not exist. Backing up to service folder.");
                fileSystemWrapper.CreateDirectory(serviceFolderPath);
                var currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                if (!fileActions.CopyDirectory(currentDirectory, serviceFolderPath))
                {
                    return false;
                }
            }

            return fileActions.CopyDirectory(serviceFolderPath, maintenancePath);
        }

        /// <summary>
        /// Waits up to 300000 ms (five minutes) for each other process with the health-monitoring
        /// executable name to exit, one after another. Several instances can therefore stretch the
        /// total wait past five minutes. The first timeout returns false. The current process is
        /// skipped by id, so it never waits on itself.
        /// </summary>
        private bool WaitTillMaintenanceStops()
        {
            int currentProcessId;
            using (var currentProcess = Process.GetCurrentProcess())
            {
                currentProcessId = currentProcess.Id;
            }

            var processes = processWrapper.GetProcessesByName(Constants.HealthMonitoringExecutableName);
            foreach (var process in processes)
            {
                // Disposes each Process object once it has been checked.
                using (process)
                {
                    if (process.Id != currentProcessId)
                    {
                        var hasServiceStopped = process.WaitForExit(300000);
                        if (!hasServiceStopped)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
    }
}
