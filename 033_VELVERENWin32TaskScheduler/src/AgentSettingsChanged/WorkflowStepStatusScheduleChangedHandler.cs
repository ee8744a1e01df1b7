/*
 * Reschedules workflow step status reporting when its interval setting changes. HandleAsync finds
 * the change entry and builds one timer configuration each from the old and new values, in minutes
 * with a random range of 1 to 240. On Add it schedules with the new configuration, or the old one
 * if the new value isn't numeric. For other actions it passes both configurations to the
 * scheduler, but only when IsWorkflowStepStatusReportIntervalChanged finds a difference.
 */
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Models;
using VELVEREN.Win32.Utilities.AgentSettingsTracker;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.TaskScheduler.AgentSettingsChanged
{
    public class WorkflowStepStatusScheduleChangedHandler : IAgentSettingsChangedHandler
    {
        private readonly IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler;
        private readonly ILogger<WorkflowStepStatusScheduleChangedHandler> logger;
        public WorkflowStepStatusScheduleChangedHandler(IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler, ILogger<WorkflowStepStatusScheduleChangedHandler> logger)
        {
            Enforce.NotNull(workflowStepStatusReportingScheduler, nameof(workflowStepStatusReportingScheduler));
            this.workflowStepStatusReportingScheduler = workflowStepStatusReportingScheduler;
            this.logger = logger;
        }

        public async Task HandleAsync(IEnumerable<AgentSettingsChangedArgs> agentSettingsChangedArgs)
        {
            // Only the first entry with this exact, case-sensitive key is used; if there is none,
            // nothing is scheduled.
            var settingChangedArgs = agentSettingsChangedArgs.FirstOrDefault(obj => obj.SettingsKey?.Equals("WinRTWorkflowStepStatusReportingInterval") ?? false);
            if (settingChangedArgs == null)
            {
                return;
            }
            ScheduleTimerConfiguration scheduleTimerConfiguration = null;
            ScheduleTimerConfiguration rescheduleTimerConfiguration = null;
            // A null or non-numeric old value leaves scheduleTimerConfiguration null.
            if (int.TryParse(settingChangedArgs.OldValue, out var oldWorkflowStepStatusRetryConfigurationTime))
            {
                scheduleTimerConfiguration = new ScheduleTimerConfiguration()
                {
                    Interval = oldWorkflowStepStatusRetryConfigurationTime,
                    RecurrenceIntervalUnit = LanvaRen.UEM.WorkflowEngine.Enums.RecurrenceIntervalUnit.Minutes,
                    RandomValueRangeStart = 1,
                    RandomValueRangeEnd = 1 * 60 * 4 // 240 minutes
                };
            }
            // A null or non-numeric new value leaves rescheduleTimerConfiguration null.
            if (int.TryParse(settingChangedArgs.NewValue, out var newWorkflowStepStatusRetryConfigurationTime))
            {
                rescheduleTimerConfiguration = new ScheduleTimerConfiguration()
                {
                    Interval = newWorkflowStepStatusRetryConfigurationTime,
                    RecurrenceIntervalUnit = LanvaRen.UEM.WorkflowEngine.Enums.RecurrenceIntervalUnit.Minutes,
                    RandomValueRangeStart = 1,
                    RandomValueRangeEnd = 1 * 60 * 4 // 240 minutes
                };
            }
            // Example: an Add with NewValue "30" schedules every 30 minutes; if neither value
            // parses, the scheduler receives null.
            if (settingChangedArgs.ChangeAction == AgentSettingsChangedArgs.AgentSettingsAction.Add)
            {
                var configureTimerConfiguration = rescheduleTimerConfiguration ?? scheduleTimerConfiguration;
                await workflowStepStatusReportingScheduler.ScheduleWorkflowStepStatusAsync(configureTimerConfiguration, null).ConfigureAwait(false);
            }
            else if (IsWorkflowStepStatusReportIntervalChanged(scheduleTimerConfiguration, rescheduleTimerConfiguration))
            {
                logger.LogInformation("Workflow step status reporting interval change detected from {OldInterval} to {NewInterval}", settingChangedArgs.OldValue, settingChangedArgs.NewValue);
                // Example: old "60" and new "120" reach this call, while old "60" and new "060"
                // both parse to 60 and are skipped.
                await workflowStepStatusReportingScheduler.ScheduleWorkflowStepStatusAsync(scheduleTimerConfiguration, rescheduleTimerConfiguration).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// If either configuration is null, meaning its value failed to parse, this logs an error
        /// and returns false. Both configurations share the unit and the random range, so in
        /// practice only Interval can differ.
        /// </summary>
        private bool IsWorkflowStepStatusReportIntervalChanged(
             ScheduleTimerConfiguration scheduleTimerConfiguration,
             ScheduleTimerConfiguration rescheduleTimerConfiguration
         )
        {
            if (scheduleTimerConfiguration == null || rescheduleTimerConfiguration == null)
            {
                logger.LogError("Workflow step status reporting interval agent setting access failure");
                return false;
            }
            return (scheduleTimerConfiguration.Interval != rescheduleTimerConfiguration.Interval ||
                    scheduleTimerConfiguration.RecurrenceIntervalUnit != rescheduleTimerConfiguration.RecurrenceIntervalUnit ||
                    scheduleTimerConfiguration.RandomValueRangeStart != rescheduleTimerConfiguration.RandomValueRangeStart ||
                    scheduleTimerConfiguration.RandomValueRangeEnd != rescheduleTimerConfiguration.RandomValueRangeEnd);
        }
    }
}
