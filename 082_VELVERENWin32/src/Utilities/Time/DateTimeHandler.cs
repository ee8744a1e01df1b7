/*
 * Handles clock differences between the server and the device. It compares a server date string
 * with local time and flags a gap of more than 15 minutes. When the gap is found, it sends a
 * localized toast warning through the IPC helper. It can also make sure the w32time service is
 * running and then run w32tm /resync to pull the time again. The warning path logs failures and
 * does not throw them, while the resync path returns early when the service cannot be started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Device.Management.Providers;
using Ipc = VELVEREN.Win32.Agent.Entity.Ipc;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.Time
{
    public class DateTimeHandler : IHandleDateTime
    {
        private const string TimeServiceName = "w32time";
        private readonly IIpcHelper ipcHelper;
        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly ILogger<DateTimeHandler> logger;
        private readonly IHelper helper;

        /// <summary>
        /// Uses a logger created by Log.CreateLogger when none is supplied.
        /// </summary>
        public DateTimeHandler(IIpcHelper ipcHelper, IDeviceManagementProvider deviceManagementProvider, IHelper helper)
            : this(ipcHelper, deviceManagementProvider, helper, Log.CreateLogger<DateTimeHandler>()) { }

        public DateTimeHandler(IIpcHelper ipcHelper, IDeviceManagementProvider deviceManagementProvider, IHelper helper, ILogger<DateTimeHandler> logger)
        {
            this.ipcHelper = ipcHelper;
            this.deviceManagementProvider = deviceManagementProvider;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Returns true when the gap is more than 15 minutes. For example, a server time of 10:00
        /// against a local 10:20 gives -20 minutes, whose absolute value 20 is over 15, so the
        /// result is true. A gap of exactly 15 returns false, text that cannot be parsed returns
        /// false, and an exception returns true. TryParse converts a string carrying an offset or Z
        /// to local time before it is compared with DateTime.Now.
        /// </summary>
        public bool ValidateForbiddenErrorFromDateTime(string dateTimeString)
        {
            try
            {
                logger.LogDebug("Validating Server and System time Difference.");
                if (!DateTime.TryParse(dateTimeString, out DateTime serverTime))
                {
                    logger.LogDebug("Server time could not be parsed.");
                    return false;
                }
                DateTime systemTime = DateTime.Now;
                this.logger.LogDebug("Server time : {Servertime} comparing with System Time : {Systemtime}", serverTime, systemTime);
                TimeSpan tsMinutes = serverTime - systemTime;
                return Math.Abs(tsMinutes.TotalMinutes) > 15;
            }
            catch (Exception exception)
            {
                logger.LogError("{Exception}", exception);
            }

            return true;
        }

        /// <summary>
        /// Shows the toast only when the validation returns true. Any exception, including one from
        /// the IPC call, is logged as a warning and not rethrown.
        /// </summary>
        public async Task HandleForbiddenErrorAsync(string dateTimeString)
        {
            try
            {
                logger.LogDebug("Validating Server and System time Difference.");
                if (ValidateForbiddenErrorFromDateTime(dateTimeString))
                {

                    const string ResourceWarningTipTitleForServerTimeDiffrence = "WarningTipTitleForServerTimeDiffrence";
                    const string ResourceWarningTipTextForServerTimeDiffrence = "WarningTipTextForServerTimeDiffrence";

                    var globalizationResource = new GlobalizationResource();
                    var localNotification = new Agent.Entity.Notification.Toast
                    {
                        Header = globalizationResource.GetString(ResourceWarningTipTitleForServerTimeDiffrence),
                        IsPersistenceRequired = false,
                        Text = globalizationResource.GetString(ResourceWarningTipTextForServerTimeDiffrence),
                        ApplicationId = "com.lanvaren.windowsprotectionagent",
                        Group = "TimeNotif",
                        ClearPreviousNotification = true,
                    };

                    // Sends the toast as a ShowToast IPC request instead of displaying it from
                    // this process.
                    await ipcHelper.DelegateToIpcAsync(new Ipc.IpcEntity
                    {
                        IpcTypes = Ipc.IpcTypes.ShowToast,
                        RequestObject = localNotification,
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                logger.LogWarning(exception, "Failed to Notify User about the DateTime mismatch on the server and the device.");
            }
        }

        /// <summary>
        /// Starts the w32time service only when it is not already running. The start mode is set to
        /// Manual first, and a null result from that call (including when no service is found) is
        /// just logged. If starting fails or does not reach Running within 30 seconds, the
        /// exception is logged and the method returns without resyncing.
        /// </summary>
        public async Task ReSyncDeviceTimeAsync()
        {
            using (var serviceController = new ServiceController(TimeServiceName))
            {
                if (serviceController.Status != ServiceControllerStatus.Running)
                {
                    // The null-conditional call yields null when GetService returns null, so
                    // nothing is invoked in that case.
                    uint? methodResult = deviceManagementProvider.GetService("w32time")?.ChangeStartMode("Manual");
                    if (methodResult != null)
                        this.logger.LogDebug("Result from invoking API : {result}", methodResult);
                    else
                        this.logger.LogDebug("Result from invoking API is null.");

                    try
                    {
                        this.logger.LogDebug("Trying to start the time");

                        serviceController.Start();
                        serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    }
                    catch (Exception exception)
                    {
                        this.logger.LogDebug("Failed to start the service");
                        this.logger.LogError(exception, "Exception");
                        return;
                    }
                }

                this.logger.LogDebug("w32time service is running");

                using Process process = new Process
                {
                    StartInfo =
                    {
                        FileName = Path.Combine(helper.GetSystemDirectoryPath(), "w32tm"),
                        Arguments = "/resync",
                        WindowStyle = ProcessWindowStyle.Hidden
                    }
                };

                // Runs w32tm from the system directory and waits for it to exit. The exit code is
                // not checked, so the log message below only records that a sync was attempted.
                process.Start();
                await process.WaitForExitAsync().ConfigureAwait(false);
                this.logger.LogInformation("w32time service has tried to sync local dateTime from NTP server");
            }
        }
    }
}
