namespace EvviNo.Hub.Win32Agent.Workflow.StepLogs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using LanvaRen.UEM.WorkflowEngine;
    using LanvaRen.UEM.WorkflowEngine.Interfaces;
    using LanvaRen.UEM.WorkflowEngine.Models;
    using VELVEREN.Win32.Agent.Entity.DeviceLogsSample;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.Extensions;
    using Microsoft.Extensions.Logging;
    using EvviNo.Hub.DeviceManagementResources.DeviceLogs;
    using EvviNo.Hub.Win32Agent.Workflow.Entities;

    /// <summary>
    /// Workflow step log manager
    /// </summary>
    public class WorkflowStepLogHandler : IHandleWorkflowStepLog
    {
        #region Fields and constants
        private const int MaxLogLengthWithPadding = 1000;

        private readonly IWorkflowStepLogRepository workflowStepLogProvider;

        private readonly ISendDeviceLogs deviceLogSender;

        private readonly ILogger<WorkflowStepLogHandler> logger;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowStepLogHandler" /> class.
        /// </summary>
        /// <param name="workflowStepLogProvider">The workflow step log provider.</param>
        /// <param name="deviceLogSender">The device log sender.</param>
        /// <param name="logger">The logger.</param>
        public WorkflowStepLogHandler(
            IWorkflowStepLogRepository workflowStepLogProvider,
            ISendDeviceLogs deviceLogSender,
            ILogger<WorkflowStepLogHandler> logger)
        {
            this.workflowStepLogProvider = workflowStepLogProvider;
            this.deviceLogSender = deviceLogSender;
            this.logger = logger;
        }

        /// <summary>
        /// Sends the workflow step log asynchronous.
        /// </summary>
        /// <param name="statuses">The workflow statuses.</param>
        /// <returns>The operation result</returns>
        public async Task<bool> SendWorkflowStepLogAsync(IReadOnlyCollection<Entities.WorkflowStatus> statuses)
        {
            var result = true;

            try
            {
                foreach (var status in statuses)
                {
                    var stepIds = status.Steps
                        .Where(x => x.StatusInfo != null && x.StatusInfo.ExecutionId != Guid.Empty)
                        .Select(s => s.StatusInfo.ExecutionId.ToString()).ToList();

                    // Checks whether there are any workflow steps for the current workflow status in the list of statuses
                    if (stepIds.Any())
                    {
                        this.logger.LogDebug("The workflow step log count : {count}", stepIds.Count());
                        var workflowStepLogsModels = await this.workflowStepLogProvider.GetWorkflowStepLogsAsync(stepIds).ConfigureAwait(false);

                        result &= await this.deviceLogSender.SendDeviceLogsAsync(this.MapToLogEntity(workflowStepLogsModels)).ConfigureAwait(false);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "workflow step logs send fail");
            }

            return false;
        }

        /// <summary>
        /// Sends the workflow step log asynchronous.
        /// </summary>
        /// <param name="workflowStatuses">The workflow statuses.</param>
        /// <returns>The operation result</returns>
        public async Task<bool> SendWorkflowStepLogAsync(IReadOnlyCollection<WorkflowStatusReportingModel> workflowStatuses)
        {
            var result = true;

            try
            {
                foreach (var status in workflowStatuses)
                {
                    // Checks whether there are any workflow steps for the current workflow status in the collection of statuses

                    var stepIds = status.Steps
                        .Where(s => s.StatusInfo != null && s.StatusInfo.ExecutionId != Guid.Empty)
                        .Select(s => s.StatusInfo.ExecutionId.ToString())
                        .ToList();

                    if (stepIds.Count > 0)
                    {
                        this.logger.LogDebug("Sending workflow step logs, count : {count}", stepIds.Count);
                        var workflowStepLogsModels = await this.workflowStepLogProvider
                            .GetWorkflowStepLogsAsync(stepIds)
                            .ConfigureAwait(false);

                        result &= await this.deviceLogSender.SendDeviceLogsAsync(this.MapToLogEntity(workflowStepLogsModels)).ConfigureAwait(false);
                    }
                    else
                    {
                        this.logger.LogDebug("Skipped sending workflow step logs");
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to send Workflow Step Logs");
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Maps the list of workflow in logModels to log entity.
        /// </summary>
        /// <param name="logModels">The log models.</param>
        /// <returns>The Device Log Entity</returns>
        private DeviceLogsSampleEntity MapToLogEntity(List<WorkflowStepLogModel> logModels)
        {
            var logs = new DeviceLogsSampleEntity()
            {
                Logs = new List<Logs>()
            };

            foreach (var log in logModels
                .Where(logModel => !string.IsNullOrWhiteSpace(logModel.ExecutionLogs))
                .Select(logModel => new Logs
                {
                    SourceUuid = logModel.ExecutionId,
                    LogUuid = Guid.NewGuid(),
                    GeneratedAt = logModel.Generated,
                    LogData = GZipHelper.Zip(
                        logModel.ExecutionLogs.TrucateDataWithPadding(MaxLogLengthWithPadding, "..."))
                }))
            {
                logs.Logs.Add(log);
            }

            return logs;
        }
    }
}
