/*
 * Sends BitLocker recovery samples to the server and reacts to BitLocker-related events.
 * SendAndValidateSampleAsync chooses between an enhanced sample, which is posted and then
 * validated to get the server's protector IDs, and the older sample sender.
 * HandleSampleSendFailureAsync rolls back protectors that a caller just added.
 * MonitorBitlockerSampleEvent listens for four event-log IDs through two subjects and sends a
 * fresh sample for each event. MonitorBitlockerToGoPromptEventAsync subscribes to prompt events
 * from the event aggregator and queues the named removable drive for encryption. The three
 * subscriptions are kept in fields and released by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Bitlocker;
using VELVEREN.Win32.Utilities.EventAggregator;
using VELVEREN.Win32.Utilities.EventDiagnostics;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System.Diagnostics.Eventing.Reader;
using System.Reactive.Subjects;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Drive;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.ProtectorModel;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKey;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKeyRotation;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Sample
{
    public class SampleManager : ISampleManager, IDisposable
    {
        private readonly ILogger<SampleManager> logger;

        public SampleManager(
            IFeatureHelper featureHelper,
            IBitlockerSampleSender bitlockerSampleSender,
            ISampleSender sampleSender,
            IRecoveryKeyManager recoveryKeyManager,
            IEventAggregator eventAggregator,
            IEventListener eventListener,
            IAgentSettingsProvider agentSettingsProvider,
            IProtectorModelManager protectorModelManager,
            IRemovableDriveManager removableDriveManager,
            IRecoveryKeyRotationModelManager recoveryKeyRotationModelManager,
            ILogger<SampleManager> logger)
        {
            FeatureHelper = featureHelper;
            BitlockerSampleSender = bitlockerSampleSender;
            SampleSender = sampleSender;
            RecoveryKeyManager = recoveryKeyManager;
            EventAggregator = eventAggregator;
            EventListener = eventListener;
            AgentSettingsProvider = agentSettingsProvider;
            ProtectorModelManager = protectorModelManager;
            RemovableDriveManager = removableDriveManager;
            RecoveryKeyRotationModelManager = recoveryKeyRotationModelManager;
            this.logger = logger;
        }

        private IFeatureHelper FeatureHelper { get; }

        private IBitlockerSampleSender BitlockerSampleSender { get; }

        private ISampleSender SampleSender { get; }

        private IRecoveryKeyManager RecoveryKeyManager { get; }

        private IRecoveryKeyRotationModelManager RecoveryKeyRotationModelManager { get; }

        private IEventAggregator EventAggregator { get; }

        private IEventListener EventListener { get; }

        private IAgentSettingsProvider AgentSettingsProvider { get; }

        private IProtectorModelManager ProtectorModelManager { get; }

        private IRemovableDriveManager RemovableDriveManager { get; }

        /// <summary>
        /// The enhanced path runs only when both the profile flag and the BitlockerEnhancementMode
        /// feature are on. The protector collection is replaced only by
        /// ValidateSampleResponseAsync, so on the skip path, the older path and after any exception
        /// it is an empty list rather than null.
        /// </summary>
        public async Task<(bool success, ICollection<string> protectors)> SendAndValidateSampleAsync(bool isProfileEnhanced)
        {
            ICollection<string> serverKeyProtectors = new List<string>();
            bool isSent;
            try
            {
                var isEnhancedMode = await FeatureHelper
                                    .IsFeatureEnabledAsync("BitlockerEnhancementMode")
                                    .ConfigureAwait(false);
                if (isProfileEnhanced && isEnhancedMode)
                {
                    // Sending V3 Bitlocker Recovery data sample to server
                    var bitlockerSampleMessage = await this.BitlockerSampleSender
                        .GetBitLockerSampleMessageAsync(VELVEREN.Win32.Agent.Entity.SampleType.BitlockerRecoverySample)
                        .ConfigureAwait(false);

                    // Return if no Volumes are found to enhance
                    if (bitlockerSampleMessage is null || bitlockerSampleMessage.Length == 0)
                    {
                        // A null or empty message returns failure without posting anything.
                        logger.LogInformation($"Sample sending skipped for Bitlocker v3 sample type");
                        return (false, serverKeyProtectors);
                    }

                    // Success is decided by ValidateSampleResponseAsync on this response, which
                    // also supplies the server's protector IDs.
                    var response = await this.BitlockerSampleSender
                        .PostBitlockerSampleAsync(bitlockerSampleMessage)
                        .ConfigureAwait(false);

                    (isSent, serverKeyProtectors) = await this.BitlockerSampleSender
                        .ValidateSampleResponseAsync(response)
                        .ConfigureAwait(false);
                }
                else
                {
                    // Sending v2 Bitlocker Recovery data sample to server
                    isSent = await SampleSender.SendBitLockerRecoverySampleAsync();
                }
            }
            catch (Exception exception)
            {
                // Any exception, including one from the feature check, is reported as a failed
                // send.
                logger.LogError(exception,"Error occurred while Sending Sample to Server");
                isSent = false;
            }

            return (isSent, serverKeyProtectors);
        }

        // The feature is in Beta so we need the graceful handling of an error scenario
        // Incase there should be a failure before:
        // 1. Sample, direct post to ingestion service 
        // 2. Or if there is not proper response from ingestion service.
        // So we will rollback the newly added key
        public async Task HandleSampleSendFailureAsync(Dictionary<IEncryptableVolume, string> protectorCollection)
        {
            logger.LogError($"Sample sending failed, reverting the recovery key which was just added.");

            foreach (var protector in protectorCollection)
            {
                // Each entry maps a volume to the protector ID to delete. The boolean result of
                // each removal is ignored, so one failed removal does not stop the rest.
                RecoveryKeyManager.RemoveRecoveryKey(protector.Key, protector.Value);
            }

            // The cached key is cleared only after every entry has been tried.
            await RecoveryKeyManager.RemoveRecoveryKeyFromCacheAsync();
        }

        /// <summary>
        /// Sets up two event-log queries: suspend and hibernate initialisation events from the
        /// BitLocker driver in the System log, and TPM initialisation and reset events from the
        /// BitLocker API management log. Each subscription is made only when the listener returns a
        /// subject; if none is returned, the field stays null, which Dispose allows for.
        /// </summary>
        public void MonitorBitlockerSampleEvent()
        {
            // Initiate subscription for Bitlocker Init from Suspend
            var eventModel1 = new EventModel(
                "System",
                "Microsoft-Windows-BitLocker-Driver",
                new List<long> { (long)BitlockerEventIdEnum.BITLOCKER_INIT_FROM_SUSPEND, (long)BitlockerEventIdEnum.BITLOCKER_INIT_FROM_HIBERNATE },
                string.Empty,
                string.Empty);

            var bitLockerDriverSubject = EventListener.ListenEventLogEvents(eventModel1);
            if(bitLockerDriverSubject != null)
            {
                // The returned subscription is kept so Dispose can release it.
                bitLockerDriverSubscription = bitLockerDriverSubject.Subscribe(async (eventLogRecord) =>
                {
                    // The async lambda runs as a fire-and-forget callback with no task for the
                    // subject to observe, so every exception is caught and logged here rather than
                    // escaping the subscription.
                    try
                    {
                        // Enum.TryParse on the numeric ID text also succeeds for numbers that are
                        // not named members; in that case the name passed on is the number itself.
                        if(Enum.TryParse(eventLogRecord.Id.ToString(), out BitlockerEventIdEnum eventId))
                        {
                            await SendEventBasedSampleAsync(eventId.ToString()).ConfigureAwait(false);
                        }
                        else
                        {
                            logger.LogDebug("Failed to parse BitlockerEventIdEnum EventId:{EventId}", eventLogRecord.Id);
                        }
                    }
                    catch (Exception exception)
                    {
                        logger.LogError(exception, $"Exception occured in bitLockerDriverSubject subscription.");
                    }
                });
            }

            // Initiate subscription for Bitlocker Init and reset from TPM
            var eventModel2 = new EventModel(
               "Microsoft-Windows-BitLocker/BitLocker Management",
               "Microsoft-Windows-BitLocker-API",
               new List<long> { (long)BitlockerEventIdEnum.BITLOCKER_INIT_WITH_TPM, (long)BitlockerEventIdEnum.BITLOCKER_RESET_TPM },
               string.Empty,
               string.Empty);

            var bitLockerApiSubject = EventListener.ListenEventLogEvents(eventModel2);
            if (bitLockerApiSubject != null)
            {
                // Uses the same parse-and-send handling as the driver subscription, kept in its
                // own field so each subject has its own disposable.
                bitLockerApiSubscription = bitLockerApiSubject.Subscribe(async (eventLogRecord) =>
                {
                    try
                    {
                        if (Enum.TryParse(eventLogRecord.Id.ToString(), out BitlockerEventIdEnum eventId))
                        {
                            await SendEventBasedSampleAsync(eventId.ToString()).ConfigureAwait(false);
                        }
                        else
                        {
                            logger.LogDebug("Failed to parse BitlockerEventIdEnum EventId:{EventId}", eventLogRecord.Id);
                        }
                    }
                    catch (Exception exception)
                    {
                        logger.LogError(exception, $"Exception occured in bitLockerDriverSubject subscription.");
                    }
                });
            }
         }

        /// <summary>
        /// The aggregator subscription is made before volume-insertion listening starts. Nothing in
        /// the method is awaited, so its task completes as soon as both are set up.
        /// </summary>
        public async Task MonitorBitlockerToGoPromptEventAsync()
        {
            logger.LogDebug("Initiating Bitlocker to Go Event Based prompt");

            // Initiate subscription for Bitlocker to Go event based prompt, and attempt to encrypt removable drives
            bitlockerToGoPromptSubscription = EventAggregator.GetEvent<BitlockerToGoPromptEvent>().Subscribe(async (sampleEvent) =>
            {
                // Errors from the setting check or from queuing the drive are caught here so they
                // do not escape the async callback.
                try
                {
                    await PromptBitlockerToGoUiAsync(sampleEvent.EventName, sampleEvent.DriveName).ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, $"Exception occured in bitlockerToGoPromptSubscription.");
                }
            });

            EventListener.ListenVolumeChangedEvents(VolumeChangedEventEnum.Inserted);
        }

        /// <summary>
        /// Sends a fresh recovery sample for any recognised event; the event name only decides the
        /// cleanup at the end.
        /// </summary>
        private async Task SendEventBasedSampleAsync(string eventName)
        {
            logger.LogDebug("Subscribing to event - {eventName}", eventName);

            var result = await SampleSender.SendSampleAsync(VELVEREN.Win32.Agent.Entity.SampleType.BitlockerRecoverySample);

            logger.LogDebug("Bitlocker Sample Send Status - {result}", result);

            // Only a failed send writes this setting; a successful send leaves any existing value
            // unchanged.
            if (!result)
            {
                //If sample sending failed then material update will not be triggered sometimes
                //This update will re-trigger material update in consequent device check-in
                await AgentSettingsProvider.SaveAgentSettingAsync(new AgentSettingModel()
                {
                    Key = "BitlockerEventSampleSent",
                    Value = "false"
                }).ConfigureAwait(false);
            }

            // After the suspend initialisation event, all stored protector records and rotation
            // records are removed, whether or not the sample was sent. The other three events skip
            // this cleanup.
            if(eventName == BitlockerEventIdEnum.BITLOCKER_INIT_FROM_SUSPEND.ToString())
            {
                await ProtectorModelManager.RemoveAllStoredProtectorsAsync().ConfigureAwait(false);
                await RecoveryKeyRotationModelManager.RemoveAllStoredBitLockerRecoveryKeyRotationModelAsync().ConfigureAwait(false);
            }
        }

        private async Task PromptBitlockerToGoUiAsync(string eventName, string driveName)
        {
            // Taking precaution incase the preview feature is disabled after suscription is initiated
            var isBitlockerToGoEnabled = await IsBitlockerToGoEnabledAsync().ConfigureAwait(false);
            if(isBitlockerToGoEnabled)
            {
                logger.LogDebug("Successfully subscribed to bitlocker to go prompt event - {eventName} for drive - {driveName}", eventName, driveName);

                // The drive is only queued here; the encryption itself is left to the
                // removable-drive manager.
                await RemovableDriveManager.AddToEncryptQueueAsync(driveName).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns true only when the EnableBitLockerToGoSupport setting exists and its value
        /// equals "True", ignoring case; a missing setting counts as disabled.
        /// </summary>
        private async Task<bool> IsBitlockerToGoEnabledAsync()
        {
            var isBitlockerToGoEnabled = await AgentSettingsProvider.GetSettingsAsync("EnableBitLockerToGoSupport").ConfigureAwait(false);

            return isBitlockerToGoEnabled is not null && isBitlockerToGoEnabled.Value.Equals(true.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// These stay null until the matching Monitor method subscribes, which is why Dispose uses
        /// null-conditional calls.
        /// </summary>
        private IDisposable bitlockerToGoPromptSubscription;
        private IDisposable bitLockerDriverSubscription;
        private IDisposable bitLockerApiSubscription;
        private bool disposedValue;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The prompt and event-log subscriptions are owned and released here. The repeated check makes a
        /// second Dispose call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    bitlockerToGoPromptSubscription?.Dispose();
                    bitLockerDriverSubscription?.Dispose();
                    bitLockerApiSubscription?.Dispose();
                }
                disposedValue = true;
            }
        }
    }
}
