/*
 * Collects script execution details from the script data handler, turns each one that has logs
 * into a gzip-compressed log entry tied to its script UUID, and passes the batch to the device log
 * sender. Both lookup and mapping failures are logged and end with nothing sent and false
 * returned.
 */
using VELVEREN.Win32.Agent.Entity.DeviceLogsSample;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Extensions;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using EvviNo.Hub.DeviceManagementResources.DeviceLogs;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptSample;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptLog
{
    public class ScriptLogHandler : IHandleScriptLog
    {
        private readonly IHandleScriptData scriptDataHandler;
        private readonly ILogger<ScriptLogHandler> logger;
        private readonly ISendDeviceLogs logSender;

        public ScriptLogHandler(IHandleScriptData scriptDataHandler, ILogger<ScriptLogHandler> logger, ISendDeviceLogs logSender)
        {
            Enforce.NotNull(scriptDataHandler, nameof(scriptDataHandler));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(logSender, nameof(logSender));

            this.scriptDataHandler = scriptDataHandler;
            this.logger = logger;
            this.logSender = logSender;
        }

        /// <summary>
        /// scriptUuid is passed unchanged to the data handler; true comes only from the log sender
        /// reporting success.
        /// </summary>
        public async Task<bool> SendScriptLogsAsync(string scriptUuid = "")
        {
            var success = false;
            try
            {
                var logSample = await GetLogSampleDataAsync(scriptUuid);
                // A null sample, or one whose entries all lacked logs, counts as nothing to send.
                if (logSample?.Logs?.Count > 0)
                {
                    success = await logSender.SendDeviceLogsAsync(logSample);
                }
                else
                {
                    logger.LogDebug("Log Sample sending skipped for script : sample message is empty");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to send script log sample");
            }

            return success;
        }

        /// <summary>
        /// Details with null ExecutionLogs are skipped, so the result can hold an empty list.
        /// LastExecutionTime is converted to UTC. Guid.Parse throws FormatException on a script
        /// UUID that is not a GUID; that exception is caught in GetLogSampleDataAsync, so one bad
        /// record drops the whole batch.
        /// </summary>
        static DeviceLogsSampleEntity MapToLogEntity(IEnumerable<Core.Model.ScriptExecutionDetailsModel> executionDetails)
        {
            var deviceLog = new DeviceLogsSampleEntity()
            {
                Logs = new List<Logs>()
            };

            foreach (var executionDetail in executionDetails)
            {
                if (executionDetail.ExecutionLogs != null)
                {
                    var logEntity = new Logs()
                    {
                        SourceUuid = Guid.Parse(executionDetail.ScriptUuid),
                        LogUuid = executionDetail.ScriptUuid.GenerateReverseGuidFromString(),
                        GeneratedAt = executionDetail.LastExecutionTime.ToUniversalTime(),
                        LogData = GZipHelper.Zip(executionDetail.ExecutionLogs)
                    };

                    deviceLog.Logs.Add(logEntity);
                }
            }
            return deviceLog;
        }

        /// <summary>
        /// Returns null both when no details exist and when the lookup or mapping throws.
        /// </summary>
        private async Task<DeviceLogsSampleEntity> GetLogSampleDataAsync(string scriptUuid)
        {
            try
            {
                var executionDetails = await scriptDataHandler.GetScriptExecutionDetailAsync(scriptUuid);
                if (executionDetails != null && executionDetails.Any())
                {
                    return MapToLogEntity(executionDetails);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while getting script log data {scriptUuid}", scriptUuid);
            }
            return null;
        }
    }
}
