/*
 * Answers a request for an app's last deployment log. It reads the app id and context from the
 * command's XML payload, looks up the log file path, reads and gzips the text, and uploads it as
 * one device-log entry keyed by the app id and the command's id. A missing log still produces an
 * upload carrying an explanatory message instead of file content, but the command is reported
 * FAILED. Any parse, read or send exception ends in FAILED, and nothing further is sent.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceLogsSample;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.DeviceManagementResources.DeviceLogs;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    public class AppLastDeploymentLogRefreshHandler : ICommandHandler
    {
        private readonly ISendDeviceLogs logSender;
        private readonly ISfdUtility sfdUtility;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly ILogger<AppLastDeploymentLogRefreshHandler> logger;

        public AppLastDeploymentLogRefreshHandler(ISendDeviceLogs logSender, ISfdUtility sfdUtility,
            IFileSystemWrapper fileSystemWrapper, ILogger<AppLastDeploymentLogRefreshHandler> logger)
        {
            this.logSender = logSender;
            this.sfdUtility = sfdUtility;
            this.fileSystemWrapper = fileSystemWrapper;
            this.logger = logger;
        }

        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                logger.LogInformation("AppLastDeploymentLogRefresh Payload: {Payload}", commandDetails.CommandPayload);
                // The payload must hold root/parms/appId and root/parms/context elements, each
                // with a value attribute; a missing element or attribute throws a
                // NullReferenceException, which the catch turns into FAILED.
                var xmlDoc = XDocument.Parse(commandDetails.CommandPayload);
                var appId = xmlDoc.Root.Element("parms").Element("appId").Attribute("value").Value;
                // Context is read only for the log line below; it plays no part in finding or
                // sending the log.
                var context = xmlDoc.Root.Element("parms").Element("context").Attribute("value").Value;

                logger.LogInformation("appId: {ProductCode}, context: {Context}", appId, context);

                string logData = string.Empty;
                // Starts as FAILED and becomes SUCCEEDED only when a log path was found and its
                // file was read.
                var executionStatus = ExecutionStatus.FAILED;

                var path = sfdUtility.GetSfdLastDeploymentLogPath(appId);

                if (string.IsNullOrEmpty(path))
                {
                    logData = $"Failed to find last deployment log for app {appId}, which might have been deleted.";
                }
                else
                {
                    logData = fileSystemWrapper.ReadAllText(path);
                    executionStatus = ExecutionStatus.SUCCEEDED;
                }

                // The appId must be a GUID string, or Guid.Parse throws here after the file has
                // already been read, so nothing is sent; the same holds for CommandUdid below.
                var sourceUuid = Guid.Parse(appId);

                var sampleEntity = new DeviceLogsSampleEntity()
                {
                    Logs = new List<Logs>
                    {
                        new()
                        {
                            SourceUuid = sourceUuid,
                            LogUuid = Guid.Parse(commandDetails.CommandUdid),
                            GeneratedAt = DateTime.UtcNow,
                            LogData = GZipHelper.Zip(logData)
                        }
                    }
                };

                await logSender.SendDeviceLogsAsync(sampleEntity).ConfigureAwait(false);

                return new ExecutionResult
                {
                    ExecutionStatus = executionStatus
                };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to process log refresh command.");
                return new ExecutionResult
                {
                    ExecutionStatus = ExecutionStatus.FAILED
                };
            }

        }
    }
}
