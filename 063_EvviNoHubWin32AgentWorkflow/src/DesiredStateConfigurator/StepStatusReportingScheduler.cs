/*
 * Reads the step status reporting interval from agent settings. When that value parses as an
 * integer, it passes a recurring timer configuration counted in minutes to the workflow engine's
 * step status reporting scheduler. A missing or non-numeric setting only logs a warning, and
 * nothing is scheduled.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Models;
using Core.Business;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    public class StepStatusReportingScheduler : IStepStatusReportingScheduler
    {
        private readonly IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler;
        private readonly IAgentSettingBusiness agentSettingsBusiness;
        private readonly ILogger<StepStatusReportingScheduler> logger;

        public StepStatusReportingScheduler(IWorkflowStepStatusReportingScheduler workflowStepStatusReportingScheduler, IAgentSettingBusiness agentSettingsBusiness, ILogger<StepStatusReportingScheduler> logger)
        {
            this.workflowStepStatusReportingScheduler = workflowStepStatusReportingScheduler;
            this.agentSettingsBusiness = agentSettingsBusiness;
            this.logger = logger;
        }

        public async Task ScheduleStepStatusReporting()
        {
            logger.LogInformation("Retrieving WorkflowStepStatusReportInterval data from Agent Setting.");
            var workflowStepStatusReportInterval = await this.agentSettingsBusiness.GetSettingsAsync("WinRTWorkflowStepStatusReportingInterval").ConfigureAwait(false);
            // A missing setting and a value such as "abc" both take this early return, while zero
            // or a negative number still parses and is passed on unchanged.
            if (workflowStepStatusReportInterval == null || !int.TryParse(workflowStepStatusReportInterval.Value, out int reportInterval))
            {
                logger.LogWarning("No Agent Setting found for WorkflowStepStatusReportInterval.");
                return;
            }

            // Interval is given in minutes, so a setting of "60" asks for a report every hour; the
            // random range bounds 1 and 240 are fixed values sent along with it.
            var scheduleTimerConfiguration = new ScheduleTimerConfiguration
            {
                Interval = reportInterval,
                RecurrenceIntervalUnit = RecurrenceIntervalUnit.Minutes,
                RandomValueRangeStart = 1,
                RandomValueRangeEnd = 240
            };

            logger.LogInformation("Scheduling the WorkflowStepStatusReporting with {timerData}", workflowStepStatusReportInterval?.Value);
            // The method finishes when the engine's scheduling call completes, and any exception
            // from that call reaches the caller.
            await this.workflowStepStatusReportingScheduler.ScheduleWorkflowStepStatusAsync(scheduleTimerConfiguration).ConfigureAwait(false);
        }
    }
}
