/*
 * Watches the System event log for two BitLocker driver event IDs and turns them into toast
 * notifications for removable drives. Each matching record goes to an async handler that finds the
 * volume by the record's Volume property and checks the BitLocker To Go setting. It then sends
 * either a started toast or, once the drive reports full encryption, a completed toast. Toasts go
 * out over IPC as notification requests, and any failure in the handler is logged rather than
 * thrown.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using LanvaRen.UEM.SamplesDataModel.BitLocker;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.EventDiagnostics;
using Core.Provider;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper
{
    public class EncryptionNotificationHelper : IEncryptionNotificationHelper
    {
        private readonly IDriveDetailsProvider driveDetailsProvider;
        private readonly IIpcHelper ipcHelper;
        private readonly IDriveManagementObjectHelper driveManagementObjectHelper;
        private readonly ILogger<EncryptionNotificationHelper> logger;

        public EncryptionNotificationHelper(IDriveDetailsProvider driveDetailsProvider,
            IIpcHelper ipcHelper,
            IDriveManagementObjectHelper driveManagementObjectHelper,
            IAgentSettingsProvider agentSettingsProvider,
            IEventListener eventListener,
            ILogger<EncryptionNotificationHelper> logger)
        {
            this.driveDetailsProvider = driveDetailsProvider;
            this.driveManagementObjectHelper = driveManagementObjectHelper;
            this.AgentSettingsProvider = agentSettingsProvider;
            this.EventListener = eventListener;
            this.ipcHelper = ipcHelper;
            this.logger = logger;
        }

        public IEventListener EventListener { get; }

        private IAgentSettingsProvider AgentSettingsProvider { get; }

        public void MonitorEncryptionStatusChangedEvent()
        {
            // The handler checks the same two IDs again, so widening this list alone would not
            // produce toasts for other events.
            var eventModel = new EventModel("System", "Microsoft-Windows-BitLocker-Driver", new System.Collections.Generic.List<long> { 24667, 24660 });
            
            var eventSubject = EventListener.ListenEventLogEvents(eventModel);

            // The async lambda becomes an async void handler; the handler catches and logs its
            // own exceptions, so none escapes to the subscription.
            eventSubject?.Subscribe(async eventLogRecord => { await this.CheckAndNotifyEncryptionStatusAsync(eventLogRecord).ConfigureAwait(false); });

            // When the listener returns null, nothing is subscribed and the logged status is
            // false.
            logger.LogInformation("Subscription {status} to Encryption Status Change.", eventSubject != null);
        }

        /// <summary>
        /// Returns early, without a toast, for any other ID, for a drive letter with no matching
        /// encryptable volume, for a non-removable drive, or when the setting is off.
        /// </summary>
        private async Task CheckAndNotifyEncryptionStatusAsync(EventLogRecord eventLogRecord)
        {
            try
            {
                if (eventLogRecord.Id != 24660 && eventLogRecord.Id != 24667)
                {
                    return;
                }

                var driveLetter = this.EventListener.GetPropertyValueFromEventLogRecord(eventLogRecord, "Volume");

                var managementObject = this.driveDetailsProvider.GetEncryptableVolumes().FirstOrDefault(v => v.DriveLetter == driveLetter);

                // A missing setting counts as disabled, and so does any value other than "true" in
                // any letter case.
                var settings = await AgentSettingsProvider.GetSettingsAsync("EnableBitLockerToGoSupport").ConfigureAwait(false);
                var bitLockerToGoEnabled = settings != null && settings.Value.Equals("true", StringComparison.OrdinalIgnoreCase);

                if (managementObject == null || !managementObject.IsRemovableDrive() || !bitLockerToGoEnabled)
                {
                    return;
                }

                var globalizationResource = new GlobalizationResource();

                // ID 24660 sends the started toast at once without querying conversion status, so
                // only 24667 reaches the status check below.
                if (eventLogRecord.Id == 24660)
                {
                    await SendEncryptionToastAsync(driveLetter, globalizationResource.GetString("EncryptionStartedToastHeader"),
                        globalizationResource.GetString("EncryptionStartedToastText")).ConfigureAwait(false);

                    return;
                }

                // Item1 of the tuple is the conversion state and Item2 the percentage, which is
                // used here only for the log. A 24667 record for a drive that is not yet fully
                // encrypted sends nothing.
                var conversionStatus = this.driveManagementObjectHelper.GetConversionStatus(managementObject);

                var conversionStatusType = conversionStatus.Item1;
                var percentage = conversionStatus.Item2;
                this.logger.LogDebug("BitLocker to go drive encryption status - {conversionStatusType}, percentage - {percentage} for drive {driveLetter}",
                    conversionStatusType, percentage, driveLetter);

                if (conversionStatusType == ConversionStatusType.FullyEncrypted)
                {
                    await SendEncryptionToastAsync(driveLetter, globalizationResource.GetString("EncryptionCompletedToastHeader"),
                        globalizationResource.GetString("EncryptionCompletedToastText")).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "An error occurred while trying to send toast notification.");
            }
        }

        /// <summary>
        /// The drive letter fills the header through string.Format, while the text is sent
        /// unformatted. A header resource with malformed braces throws a FormatException, which the
        /// caller's catch logs.
        /// </summary>
        private async Task SendEncryptionToastAsync(string driveLetter, string toastHeader, string toastText)
        {
            var toast = new Toast
            {
                Header = string.Format(toastHeader, driveLetter),
                IsPersistenceRequired = false,
                Text = toastText,
                ApplicationId = "com.lanvaren.windowsprotectionagent",
                Group = "EncryptionStatusNotif",
                ClearPreviousNotification = true
            };

            await ipcHelper.DelegateToIpcAsync(new IpcEntity
            {
                IpcTypes = IpcTypes.Notification,
                RequestObject = toast
            }).ConfigureAwait(false);
        }
    }
}
