/*
 * Handles a log-push hub message by building a command from the bundled logConfig.xml and passing
 * it to the log helper. IPC toast notifications report progress along the way. A static semaphore
 * taken without waiting allows one push at a time, and extra requests are logged and dropped with
 * no notification. The first toast is always PREPARING_LOGS. It is followed by LOG_PUSH_SUCCESS,
 * by the status code from the push result, or by UNDEFINED if an exception is thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Common.Enums;
using static EvviNo.Hub.Common.Enums.LogProcessorStatusCode;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;

namespace EvviNo.Hub.Win32Agent.Business.Events.LogCollection
{
    public class PushLogToConsoleHandler : IHubMessageHandler
    {
        /// <summary>
        /// A relative path, joined to the agent's binary folder in GetLogConfig.
        /// </summary>
        private const string LogConfigXml = @"Events\LogCollection\logConfig.xml";

        private static readonly SemaphoreSlim PushLogsLock = new SemaphoreSlim(1, 1);

        private readonly ILogger<PushLogToConsoleHandler> logger;

        private readonly IIpcHelper ipcHelper;

        private readonly ILogHelper logHelper;

        private readonly IFileSystemWrapper fileSystemWrapper;

        private readonly IHelper helper;

        public PushLogToConsoleHandler(
            ILogger<PushLogToConsoleHandler> logger,
            IIpcHelper ipcHelper,
            ILogHelper pushLogsHelper,
            IFileSystemWrapper fileSystemWrapper,
            IHelper helper)
        {
            this.logger = logger;
            this.ipcHelper = ipcHelper;
            logHelper = pushLogsHelper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.helper = helper;
        }

        public async Task HandleMessageAsync(HubMessage hubMessage)
        {
            logger.LogInformation("Received log sending command");

            if (!await PushLogsLock.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
            {
                logger.LogInformation("Log pushing already in progress.");
                return;
            }

            try
            {
                await RequestToastNotification(PREPARING_LOGS).ConfigureAwait(false);
                // The config is read after the preparing toast, so a missing file or bad XML ends
                // in the catch with an UNDEFINED toast.
                var logConfig = GetLogConfig(hubMessage);
                // The command is parsed again here, so malformed XML throws before the push
                // starts.
                var pushLogResponse = await logHelper.PushLogsAsync(XDocument.Parse(logConfig).ToString())
                    .ConfigureAwait(false);
                if (pushLogResponse.ExecutionStatus == ExecutionStatus.Succeed)
                {
                    await RequestToastNotification(LOG_PUSH_SUCCESS).ConfigureAwait(false);
                    logger.LogInformation("Successfully sent logs.");
                    return;
                }

                // A failed push uses the status code from the helper's result to choose which
                // toast the user sees.
                await RequestToastNotification(pushLogResponse.LogOperationResult.StatusCode).ConfigureAwait(false);
                logger.LogError("Failed to push Logs.");
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Failed to push Logs.");
                await RequestToastNotification(UNDEFINED).ConfigureAwait(false);
            }
            finally
            {
                PushLogsLock.Release();
            }
        }

        private string GetLogConfig(HubMessage hubMessage)
        {
            var logConfigPath = Path.Combine(helper.AgentBinaryPath, LogConfigXml);
            var logConfig = fileSystemWrapper.ReadAllText(logConfigPath);
            // Only the exact message name "LORDADEX.Hub.SendHubLogs" selects the Hub package; any
            // other name selects Additional.
            var sentPackageType = hubMessage.Name == "LORDADEX.Hub.SendHubLogs" ? "Hub" : "Additional";
            // Takes the first parms element under the Package elements whose value attribute
            // matches. If none match, content is null and the result is an empty cmd element.
            var content = XDocument.Parse(logConfig).Descendants("Package")
                .Where(p => (string)p.Attribute("value") == sentPackageType)
                .Descendants("parms").FirstOrDefault()?.ToString();
            return "<cmd>\r\n " + content +
            " \r\n</cmd>";
        }

        /// <summary>
        /// Sends the status code as the IPC request object; without a second argument it is sent to
        /// all IPC types.
        /// </summary>
        private Task<IpcResponse> RequestToastNotification(
            LogProcessorStatusCode payload,
            IpcTypes ipcType = IpcTypes.All)
        {
            return ipcHelper.DelegateToIpcAsync(new IpcEntity
            {
                IpcTypes = ipcType,
                RequestObject = payload
            });
        }
    }
}
