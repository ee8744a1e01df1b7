using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.RebootManagement
{
    /// <summary>
    /// Class would evaluate the reboot settings and deadlines and reboot the system
    /// </summary>
    public class EvaluateReboot : IEvaluateReboot
    {
        /// <summary>
        /// instance for agentsetting business
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// instance for rebootnotificationmanager
        /// </summary>
        private readonly IManageRebootNotifications rebootNotificationManager;

        /// <summary>
        /// instance for IAwProcess
        /// </summary>
        private readonly IAwProcess awProcess;

        /// <summary>
        /// instance for Ilogger
        /// </summary>
        private readonly ILogger<EvaluateReboot> logger;

        /// <summary>
        /// Instance for timer task.
        /// </summary>
        private readonly ITimerTask timerTask;

        /// <summary>
        /// Helper class instance
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// Initializes a new instance of the <see cref="EvaluateReboot" /> class.
        /// </summary>
        /// <param name="agentSettingBusiness">agentSettingBusiness business class</param>
        /// <param name="rebootNotificationManager">Reboot notification mananger</param>
        /// <param name="awProcess">awProcess startback call</param>
        /// <param name="logger">iLogger for logging</param>
        /// <param name="timerTask">Timer task instance</param>
        /// <param name="helper">Helper class instance</param>
        public EvaluateReboot(IAgentSettingBusiness agentSettingBusiness, IManageRebootNotifications rebootNotificationManager, IAwProcess awProcess, ILogger<EvaluateReboot> logger, ITimerTask timerTask, IHelper helper)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.rebootNotificationManager = rebootNotificationManager;
            this.awProcess = awProcess;
            this.logger = logger;
            this.timerTask = timerTask;
            this.helper = helper;
        }

        /// <summary>
        /// This method is called after 5 minutues to verify what would be next action
        /// 1. Reboot - after the deadline is expired.
        /// 2. Show snooze - if deadline + snooze are satisfied and reboot not performed.
        /// 3. Notify before the deadline.
        /// </summary>
        /// <returns>void</returns>
        public async Task EvaluateAsync()
        {
            logger.LogInformation("Wait time complete for reboot evaluation.");

            try
            {
                timerTask.UnsubscribeAllEvents(EventKey.RebootNotification);
                var isRebootfired = (await agentSettingBusiness.GetSettingsAsync("RebootManagement.IsRebootFired").ConfigureAwait(false))?.Value;
                if (isRebootfired != null && isRebootfired.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                {
                    logger.LogDebug("Reboot already fired. Waiting for reset.");
                    return;
                }

                RebootNotificationTimes times = await ParseRebootTimeFromDbAsync().ConfigureAwait(false);
                if (times.DeadLineTime == DateTimeOffset.MinValue || times.DeadLineTime.Date == DateTimeOffset.MaxValue.Date)
                {
                    logger.LogDebug("No reboot scheduled.");
                    return;
                }
                else
                {
                    logger.LogInformation("Reboot is scheduled at : {localdatetime}", times.DeadLineTime.LocalDateTime);
                }

                var twoDaysNotification = times.DeadLineTime.Subtract(TimeSpan.FromDays(2));
                var fifteenMinutesNotification = times.DeadLineTime.Subtract(TimeSpan.FromMinutes(15));
                var initiateRebootEvent = times.DeadLineTime.Subtract(TimeSpan.FromSeconds(times.TimeoutTime));

                HandleSnoozeNotification(times.SnoozeDateTime, times.DeadLineTime, twoDaysNotification, fifteenMinutesNotification);
                HandleRebootNotification(times.DeadLineTime, initiateRebootEvent, twoDaysNotification, fifteenMinutesNotification, times.TimeoutTime);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Error while evaluating reboot.");
            }
        }

        /// <summary>
        /// This method would initiate reboot with time. It is subscribed in timer thread
        /// Complete of this program schedules the reboot.
        /// </summary>
        /// <param name="timeout">Reboot would happen after the timeout seconds.</param>
        /// <param name="isForcedReboot">The status if force reboot is required or not, defaulted to false</param>
        /// <returns>task</returns>
        public async Task InitiateRebootAsync(int timeout, bool isForcedReboot = false)
        {
            try
            {
                logger.LogInformation("Reboot Triggered for the device.");

                AgentSettingModel agentSettingModel = new AgentSettingModel()
                {
                    Key = "RebootManagement.IsRebootFired",
                    Value = "true",
                };
                await agentSettingBusiness.SaveAgentSettingAsync(agentSettingModel).ConfigureAwait(false);
                string args = string.Format("/r /t {0}", timeout) + (isForcedReboot ? " /f" : string.Empty);
                awProcess.Start(new ProcessStartInfo(Path.Combine(helper.GetSystemDirectoryPath(), "shutdown"), args)
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                });

                await DeleteRebootSettingsAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error occurred during reboot firing");
            }
        }

        /// <summary>
        /// This method would delete the reboot settings from agent settings
        /// </summary>
        /// <returns>void</returns>
        public async Task DeleteRebootSettingsAsync()
        {
            var rebootSettings = new List<string>() { "RebootManagement.Timeout", "RebootManagement.Deadline", "RebootManagement.Snooze" };
            foreach (var settings in rebootSettings)
            {
                try
                {
                    var existingRebootSettings = await agentSettingBusiness.GetSettingsAsync(settings).ConfigureAwait(false);
                    if (existingRebootSettings != null)
                    {
                        await agentSettingBusiness.DeleteAgentSettingAsync(settings).ConfigureAwait(false);
                    }
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, "Unable to delete the reboot settings {settings}", settings);
                }
            }
        }

        /// <summary>
        /// This method evaluates and schedules the reboot. This method would be subscribed to timer thread.
        /// </summary>
        /// <returns>void</returns>
        public Task EvaluateAndScheduleRebootsAsync()
        {
            try
            {
                // Evaluate the reboot after 5 minutes.
                timerTask.SubscribeAsyncFromTime(EventKey.EvaluateReboot, DateTimeOffset.Now.AddMinutes(5), 0, Recurrence.Once, EvaluateAsync);

                // Re-evaluate the reboot later to check if it is time to initiate notification.
                timerTask.SubscribeAsyncFromTime(EventKey.EvaluateReboot, DateTime.Now.AddDays(1), 1, Recurrence.Hourly, EvaluateAsync);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to Evaluate COM Notification Request");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// This method would parse the reboot settings from DB.
        /// </summary>
        /// <returns>RebootNotificationTimes entity</returns>
        private async Task<RebootNotificationTimes> ParseRebootTimeFromDbAsync()
        {
            RebootNotificationTimes rebootNotificationTimes = new RebootNotificationTimes();

            // fetch deadline time from db.
            DateTimeOffset deadLineDateTime = DateTimeOffset.MinValue;
            var deadlinesetting = (await agentSettingBusiness.GetSettingsAsync("RebootManagement.Deadline").ConfigureAwait(false))?.Value;
            if (deadlinesetting != null)
            {
                DateTimeOffset.TryParse(deadlinesetting, out deadLineDateTime);
            }

            // fetch snooze time from db, if none, return min value which would skip over all events
            DateTimeOffset snoozeDateTime = DateTimeOffset.MinValue;
            var snoozeSettings = (await agentSettingBusiness.GetSettingsAsync("RebootManagement.Snooze").ConfigureAwait(false))?.Value;
            if (snoozeSettings != null)
            {
                DateTimeOffset.TryParse(snoozeSettings, out snoozeDateTime);
            }

            // Fetch the defined timeout time from reboot settings from db.
            int timeout = 300;
            var timeoutSettings = (await agentSettingBusiness.GetSettingsAsync("RebootManagement.Timeout").ConfigureAwait(false))?.Value;
            if (timeoutSettings != null)
            {
                timeout = int.Parse(timeoutSettings);
            }

            rebootNotificationTimes.DeadLineTime = deadLineDateTime;
            rebootNotificationTimes.SnoozeDateTime = snoozeDateTime;
            rebootNotificationTimes.TimeoutTime = timeout;

            return rebootNotificationTimes;
        }

        /// <summary>
        /// This method would handle the snooze notification
        /// Snooze notification would be subscribed if deadline is not crossed.
        /// If the deadline 2 days is crossed, the two days notification is used.
        /// </summary>
        /// <param name="snoozeDateTime">snooze time - if snooze was selected</param>
        /// <param name="deadLineDateTime">Deadline for reboot</param>
        /// <param name="dateTimeForTwoDays">2 days before the deadline time</param>
        /// <param name="dateTimeForFifteenMinutes">15 minutes before deadline time</param>
        private void HandleSnoozeNotification(DateTimeOffset snoozeDateTime, DateTimeOffset deadLineDateTime, DateTimeOffset dateTimeForTwoDays, DateTimeOffset dateTimeForFifteenMinutes)
        {
            // If the fifteen minutes notification time has passed - no need to snooze.
            if (DateTime.UtcNow < dateTimeForFifteenMinutes)
            {
                if (DateTime.UtcNow < dateTimeForTwoDays)
                {
                    // Fire initial notification
                    timerTask.SubscribeAsyncFromTime(EventKey.RebootNotification, snoozeDateTime, 0, Recurrence.Once, () => this.rebootNotificationManager.AlertRebootNotificationAsync(RebootNotificationTypeEnum.Initial, deadLineDateTime.LocalDateTime));
                }
                else
                {
                    // Fire two days notification
                    timerTask.SubscribeAsyncFromTime(EventKey.RebootNotification, snoozeDateTime, 0, Recurrence.Once, () => this.rebootNotificationManager.AlertRebootNotificationAsync(RebootNotificationTypeEnum.TwoDays, deadLineDateTime.LocalDateTime));
                }
            }
        }

        /// <summary>
        /// This method would handle reboot notificaition
        /// </summary>
        /// <param name="deadLineDateTime">Deadline for reboot</param>
        /// <param name="dateTimeForTimeout">Time at which reboot would be fired</param>
        /// <param name="dateTimeForTwoDays">2 days before the deadline time</param>
        /// <param name="dateTimeForFifteenMinutes">15 minutes before deadline time</param>
        /// <param name="timeout">timeout to fire the reboot</param>
        private void HandleRebootNotification(DateTimeOffset deadLineDateTime, DateTimeOffset dateTimeForTimeout, DateTimeOffset dateTimeForTwoDays, DateTimeOffset dateTimeForFifteenMinutes, int timeout)
        {
            // Subscribe to reboot notification.
            timerTask.SubscribeAsyncFromTime(EventKey.RebootNotification, dateTimeForTimeout, 0, Recurrence.Once, () => this.InitiateRebootAsync(timeout));

            if (DateTime.UtcNow < dateTimeForTimeout)
            {
                // Schedule the notifications only if the fifteen minutes time has not passed.
                if (DateTime.Now <= dateTimeForFifteenMinutes)
                {
                    // Fire fifteen minutes notification
                    timerTask.SubscribeAsyncFromTime(EventKey.RebootNotification, dateTimeForFifteenMinutes, 0, Recurrence.Once, () => this.rebootNotificationManager.AlertRebootNotificationAsync(RebootNotificationTypeEnum.FifteenMinutes, deadLineDateTime.LocalDateTime));

                    // Fire two days notification
                    if (DateTime.UtcNow <= dateTimeForTwoDays)
                    {
                        timerTask.SubscribeAsyncFromTime(EventKey.RebootNotification, dateTimeForTwoDays, 0, Recurrence.Once, () => this.rebootNotificationManager.AlertRebootNotificationAsync(RebootNotificationTypeEnum.TwoDays, deadLineDateTime.LocalDateTime));
                    }
                }
            }
        }
    }
}
