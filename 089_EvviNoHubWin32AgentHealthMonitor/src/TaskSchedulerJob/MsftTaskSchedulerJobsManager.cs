using System;
using System.IO;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.TaskScheduler;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.TaskSchedulerJob
{
    /// <summary>
    /// Keeps the recovery job in the Windows Task Scheduler: it runs the maintenance copy of the
    /// health monitor as SYSTEM with the recovery argument, at startup and every hour, so that a
    /// stopped or missing monitor service is restored.
    /// </summary>
    public class MsftTaskSchedulerJobsManager : IManageMsftTaskSchedulerJobs
    {
        private readonly IPerformFileActions fileActions;
        private readonly ILogger<MsftTaskSchedulerJobsManager> logger;

        public MsftTaskSchedulerJobsManager(IPerformFileActions fileActions, ILogger<MsftTaskSchedulerJobsManager> logger)
        {
            this.fileActions = fileActions;
            this.logger = logger;
        }

        public Task AddJobForRecovery()
        {
            var executablePath = Path.Combine(fileActions.GetRecoveryServiceInstallLocation(), Constants.MaintenanceFolder, Constants.HealthMonitoringServiceProcessName);
            using (var taskService = new TaskService())
            {
                var definition = taskService.NewTask();
                definition.RegistrationInfo.Description = "Restores the Hub Health Monitoring service";
                definition.Principal.UserId = "SYSTEM";
                definition.Principal.LogonType = TaskLogonType.ServiceAccount;
                definition.Principal.RunLevel = TaskRunLevel.Highest;
                definition.Triggers.Add(new BootTrigger());
                definition.Triggers.Add(new TimeTrigger(DateTime.Now) { Repetition = new RepetitionPattern(TimeSpan.FromHours(1), TimeSpan.Zero) });
                definition.Actions.Add(new ExecAction(executablePath, Constants.TaskSchedulerJobArgument, Path.GetDirectoryName(executablePath)));
                logger.LogDebug("Registering {jobName} to run {path}", Constants.TaskSchedulerJobName, executablePath);
                return taskService.RootFolder.RegisterTaskDefinition(Constants.TaskSchedulerJobName, definition);
            }
        }

        public void RemoveJobFromTaskScheduler(string taskSchedulerJobName)
        {
            using (var taskService = new TaskService())
            {
                if (taskService.GetTask(taskSchedulerJobName) != null)
                {
                    taskService.RootFolder.DeleteTask(taskSchedulerJobName, false);
                    logger.LogInformation("Removed {jobName} from Task Scheduler", taskSchedulerJobName);
                }
            }
        }
    }
}
