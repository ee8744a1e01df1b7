/*
 * Starts and stops the workflow step machinery in a fixed order. ScheduleWorkflowStepsAsync
 * initializes the workflow engine's scheduler, removes installed profiles through the profile
 * status monitor and then starts that monitor. UnScheduleWorkflowStepsAsync uninitializes the
 * scheduler and then stops the monitor. Both cast the injected IScheduler to the concrete
 * Scheduler type, so any other implementation throws InvalidCastException.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.TaskScheduler.Workflow;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;
using EvviNo.Hub.Win32Agent.Workflow.Scheduler;

namespace VELVEREN.Win32.TaskScheduler.Workflow
{
    /// <summary>
    /// Scheduler for the custom workflow steps
    /// </summary>
    public class WorkflowStepScheduler : IWorkflowStepScheduler
    {
        /// <summary>
        /// Workflow engine scheduler
        /// </summary>
        private readonly IScheduler scheduler;
        private readonly IProfileStatusMonitor profileStatusMonitor;
        private readonly ILogger<WorkflowStepScheduler> logger;

        ///<inheritdoc cref="WorkflowStepScheduler"/>
        public WorkflowStepScheduler(IScheduler scheduler, IProfileStatusMonitor profileStatusMonitor, ILogger<WorkflowStepScheduler> logger)
        {
            this.scheduler = scheduler;
            this.profileStatusMonitor = profileStatusMonitor;
            this.logger = logger;
        }

        ///<inheritdoc cref="IWorkflowStepScheduler.ScheduleWorkflowStepsAsync"/>
        public async Task ScheduleWorkflowStepsAsync()
        {
            // Profiles are removed only after the scheduler has finished initializing, and the
            // monitor starts only after the removal completes. An exception at any step stops all
            // later steps.
            Scheduler workflowScheduler = (Scheduler)this.scheduler;

            logger.LogInformation("Scheduling workflow steps");

            // initialize quartz scheduler
            await workflowScheduler.OnInitAsync().ConfigureAwait(false);

            logger.LogInformation("Removing installed profiles");

            //Remove the installed profiles
            await this.profileStatusMonitor.RemoveInstalledProfilesAsync();

            logger.LogInformation("Starting Profile Status Monitor");

            //Start the Profile monitor
            this.profileStatusMonitor.Start();
        }

        ///<inheritdoc cref="IWorkflowStepScheduler.UnScheduleWorkflowStepsAsync"/>
        public async Task UnScheduleWorkflowStepsAsync()
        {
            // The scheduler is shut down before the monitor is stopped, so if OnUnInitAsync
            // throws, the monitor keeps running.
            Scheduler workflowScheduler = (Scheduler)this.scheduler;

            logger.LogInformation("Un Scheduling workflow steps");

            // Cancel the quartz
            await workflowScheduler.OnUnInitAsync().ConfigureAwait(false);

            logger.LogInformation("Stopping Profile Status Monitor");

            //stop the Profile monitor
            this.profileStatusMonitor.Stop();
        }
    }
}
