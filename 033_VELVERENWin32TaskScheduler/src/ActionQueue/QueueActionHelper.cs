/*
 * Runs a background loop that wakes on a signal or on a timeout, reads the device action queue and
 * executes each queued command. StartJobQueueListenerAsync waits on the shared processQueue event,
 * which ExecuteQueuedJobs sets to force an immediate pass. After each wake the timeout is reloaded
 * from the override config in minutes. Each pass first adds a DeviceSensor entry for the current
 * sensor user if none is queued, then dispatches commands by parsed action type. Encryption
 * commands send a BitLocker sample and are removed on success or have their attempt count updated
 * on failure; DeviceSensor commands send a full sensor sample only once the configured interval
 * since the last saved run has passed.
 */
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.OverrideConfig;
using Core.Business;
using Core.Model;
using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.WUA.DeviceSensor.Business;

namespace VELVEREN.Win32.TaskScheduler.ActionQueue
{

    /// <summary>
    /// Contract for the long-running queue listener and for triggering a pass through the queue
    /// outside its schedule.
    /// </summary>
    public interface IQueueActionHelper
    {
        /// <summary>
        /// The delay argument only governs the first wait; every later wait uses the value read
        /// from the override config.
        /// </summary>
        Task StartJobQueueListenerAsync(CancellationToken cancellation, int delay = 60 * 1 * 1000);//One minute as default
        /// <summary>
        /// Requests a pass without waiting for the listener's timeout to expire.
        /// </summary>
        void ExecuteQueuedJobs();
    }

    public sealed class QueueActionHelper : IQueueActionHelper
    {
        private readonly IDeviceActionQueueBusiness deviceActionQueueBusiness;
        private readonly ILogger<QueueActionHelper> logger;
        private readonly ISensorUserContextProvider sensorUserContextProvider;
        private readonly ISampleSender sampleSender;
        private readonly IDeviceSensorPersistenceTimer deviceSensorPersistenceTimer;
        private readonly IOverrideConfig overrideConfig;
        /// <summary>
        /// Auto-reset: one Set releases a single wait and then resets, so several ExecuteQueuedJobs
        /// calls made before the listener waits collapse into one pass; it starts unsignaled, so
        /// the first pass waits for a signal or the delay.
        /// </summary>
        private readonly AutoResetEvent processQueue = new AutoResetEvent(false);
        /// <summary>
        /// Matched against ActionType and also written as the ActionType of the entry added for the
        /// sensor user, so that entry parses to QueueActionType.DeviceSensor below.
        /// </summary>
        private const string DEVICESENSOR = "DeviceSensor";
        /// <summary>
        /// One key, two uses with different defaults: 60 as the listener interval in minutes and
        /// 1440 as the sensor threshold in minutes.
        /// </summary>
        private const string ConfigOverrideName = "DeviceActionMinutes";

        public QueueActionHelper(ISampleSender sampleSender, IDeviceActionQueueBusiness deviceActionQueueBusiness, IDeviceSensorPersistenceTimer deviceSensorPersistenceTimer, ISensorUserContextProvider sensorUserContextProvider, IOverrideConfig overrideConfig, ILogger<QueueActionHelper> logger)
        {
            this.sampleSender = sampleSender;
            this.deviceActionQueueBusiness = deviceActionQueueBusiness;
            this.deviceSensorPersistenceTimer = deviceSensorPersistenceTimer;
            this.sensorUserContextProvider = sensorUserContextProvider;
            this.overrideConfig = overrideConfig;
            this.logger = logger;
        }

        public void ExecuteQueuedJobs()
        {
            processQueue.Set();
        }
        /// <summary>
        /// Any exception escaping a wait or a pass is logged and ends the loop; nothing here
        /// restarts the listener.
        /// </summary>
        public async Task StartJobQueueListenerAsync(CancellationToken cancellation, int delay = 60 * 1 * 1000)
        {            
            try
            {
                while (cancellation.IsCancellationRequested==false)
                {
                    // The wait's result is ignored, so a pass runs whether the event was signaled
                    // or the timeout elapsed.
                    await processQueue.WaitOneAsync(delay, cancellation).ConfigureAwait(false);
                    // With no override the value is 60, giving 60 * 60 * 1000 = 3,600,000 ms; an
                    // override of 5 gives 300,000 ms.
                    delay = overrideConfig.GetValue<int>(ConfigOverrideName, 60) * 60 * 1000;//1 hour by default
                    await ProcessQueuedJobsAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "StartJobQueueListenerAsync");
            }
        }

        /// <summary>
        /// Returns how many commands were iterated, unknown types included; on an exception it logs
        /// and returns the count reached so far.
        /// </summary>
        private async Task<int> ProcessQueuedJobsAsync()
        {
            var tasksExecuted = 0;
            try
            {
                var actionsRetrieved = await deviceActionQueueBusiness.GetAllCommandsInQueueAsync().ConfigureAwait(false);
                // A null result becomes an empty list, so the sensor check and the loop still run.
                var commands = actionsRetrieved ?? new List<DeviceActionQueueModel>();
                var sensorContext = await sensorUserContextProvider.GetSensorUserContextAsync().ConfigureAwait(false); // Get sensor user context
                // With a blank UserUuid no sensor entry is added, but the queued commands are
                // still processed.
                if (!string.IsNullOrWhiteSpace(sensorContext.UserUuid))
                { 
                    // commands is the list read before this insert, so a newly added sensor entry
                    // is not processed until the next pass.
                    var sensorRequired = !commands.Any(p => p.ActionType == DEVICESENSOR && p.UserId == sensorContext.UserUuid);
                    if (sensorRequired) { // If no sensor entry is queued for this user, add one to refetch sensor
                        await deviceActionQueueBusiness.UpdateAttemptCountOrAddDeviceCommandQueueAsync(new DeviceActionQueueModel
                        {
                            ActionType = DEVICESENSOR,
                            Interval = 24,
                            LastExecutionTime = DateTime.Now,
                            UserId = sensorContext.UserUuid
                        }).ConfigureAwait(false);
                    }
                }
                foreach (var command in commands)
                {
                    // The parse result is ignored; on failure queueActionType holds the enum's
                    // default value, and the switch handles it like any other value.
                    Enum.TryParse(command.ActionType, out QueueActionType queueActionType);
                    switch (queueActionType)
                    {
                        case QueueActionType.Encryption:
                            // On failure the command stays queued with its attempt count updated,
                            // so later passes try it again.
                            if (await ExecuteEncryptionSampleJobAsync().ConfigureAwait(false))
                            {
                                await deviceActionQueueBusiness.RemoveCommandFromQueueAsync(command).ConfigureAwait(false);
                            }
                            else
                            {
                                await deviceActionQueueBusiness.UpdateAttemptCountOrAddDeviceCommandQueueAsync(command).ConfigureAwait(false);
                            }
                            break;
                        case QueueActionType.DeviceSensor:
                            // DeviceSensor commands are never removed here, so they are re-checked
                            // on every pass, with the rate limit applied inside
                            // SendDeviceSensorSampleAsync; the SID comes from the sensor context,
                            // not from the command.
                            await SendDeviceSensorSampleAsync(sensorContext.UserSid, sensorContext.DeviceContextOnly).ConfigureAwait(false);
                            break;
                        default: break;
                    }
                    tasksExecuted++;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "ProcessQueuedJobsAsync");
            }
            return tasksExecuted;
        }

        /// <summary>
        /// Sends a full sensor sample for the SID once the configured minutes have passed since the
        /// last saved run; if no time has been saved, it neither sends nor saves anything.
        /// </summary>
        private async Task SendDeviceSensorSampleAsync(string userSid, bool deviceContextOnly)
        {
            using (logger.BeginCorrelationIdScope())
            {
                var lastTimestamp = await deviceSensorPersistenceTimer.GetLastExecutedTimeAsync(userSid).ConfigureAwait(false);
                if (!lastTimestamp.HasValue)
                    return;
                var elapsedTime = DateTime.Now - lastTimestamp.Value;
                // Example with the default 1440: a last run 20 hours ago (1200 minutes) is
                // skipped, and one 25 hours ago (1500 minutes) triggers a send.
                if (elapsedTime.TotalMinutes >= overrideConfig.GetValue<int>(ConfigOverrideName, 1440))
                {
                    logger.LogDebug("Sensor execution for 24 hours interval.");
                    // The facade is resolved from the global provider at call time; if it throws,
                    // no time is saved and the exception aborts the rest of the current pass.
                    await ServiceProviderHandle.ServiceProvider.GetService<IDeviceSensorFacade>().ProcessFullSensorSampleAsync(userSid, deviceContextOnly).ConfigureAwait(false);
                    await deviceSensorPersistenceTimer.SaveLastExecutedTimeAsync(DateTime.Now, userSid).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Maps any exception from the sender to false, so a failing encryption command is
        /// re-queued instead of aborting the pass.
        /// </summary>
        private async Task<bool> ExecuteEncryptionSampleJobAsync()
        {
            try
            {
                var response = await sampleSender.SendSampleAsync(SampleType.BitLocker);

                return response;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Error sending sample: {sampleType}", SampleType.BitLocker);
                return false;
            }
        }
    }
}
