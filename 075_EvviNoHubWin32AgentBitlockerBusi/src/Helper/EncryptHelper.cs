/*
 * Manages BitLocker on the local encryptable volumes. It finds the encryption profile that applies
 * to the active user, schedules suspend and resume of key protectors on a timer task, and removes
 * protectors that are pending removal once their grace period ends. It also starts encryption,
 * decryption and auto unlock on a given volume. CheckIfBitlockerProfileExistsAndSubscribeAsync is
 * the scheduling entry point: it first brings the suspend state in line with the current time,
 * then subscribes callbacks, and each suspend callback re-reads the profile when it fires. The
 * agent setting "IsBitlockerSuspendedBySchedule" carries suspend state between runs, and
 * "IsBitlockerResumed" cancels scheduled suspends until the next successful resume.
 */
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.CryptoHelper;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.WMI;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.ProtectorModel;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using System.Text;
using VELVEREN.Win32.Utilities.MonitorTPMStatus;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKey;
using VELVEREN.Win32.Agent.Entity;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Parsers;
using System.Management;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.SuspendResume;
using Core.Provider;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper
{
    /// <summary>
    /// Every dependency is injected and read-only; the only mutable state is
    /// bitLockerProtectorModelRemovalList, shared by the scheduling and removal methods.
    /// </summary>
    public class EncryptHelper : IEncryptHelper
    {
        /// <summary>
        /// Compared only with the Decrypt result: on this code the auto-unlock keys are cleared and
        /// Decrypt is called once more.
        /// </summary>
        private const uint AutoUnlockEnabledStatus = 0x80310029;
        /// <summary>
        /// Only on this Encrypt result, and only when the volume reported no existing encryption
        /// method, does EncryptVolumeForWindows10 try its registry and default-method retries.
        /// </summary>
        private const uint InvalidArgumentStatus = 0x80070057;

        private readonly IGenericRegistryHelper genericRegistryHelper;
        private readonly IHelper helper;
        private readonly IFeatureHelper featureHelper;
        private readonly IDriveManagementObjectHelper driveManagementObjectHelper;
        private readonly IBitLockerProtectorBusiness bitLockerProtectorBusiness;
        private readonly IVolumeProvider volumeProvider;
        private readonly IProfileGroupBusiness profileGroupBusiness;
        private readonly IProfilexBusiness profileXBusiness;
        private readonly IProfileGroupSettingBusiness profileGroupSettingBusiness;
        private readonly IProtectorModelManager protectorManager;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IAwCryptoProvider cryptoProvider;
        private readonly ISuspendResumeHelper suspendResumeHelper;
        private readonly ISampleSender sampleSender;
        private readonly IMonitorTPMStatus monitorTpmStatus;
        private readonly IRecoveryKeyManager recoveryKeyManager;
        private readonly IProfileParserFactory profileParserFactory;
        private readonly IUserMapBusiness userMapBusiness;
        private readonly ILogger<EncryptHelper> logger;
        private readonly ILoggerFactory loggerFactory;
        /// <summary>
        /// Replaced on each call to AddTimerEventToRemoveGracePeriodBitlockerProtectorAsync and
        /// read by RemoveExpiredBitlockerProtectorAsync when a removal timer fires. It is null
        /// until scheduling has run, so a removal call before that throws inside its try and is
        /// only logged.
        /// </summary>
        private List<BitLockerProtectorModel> bitLockerProtectorModelRemovalList;
        private readonly IWmiHelper wmiHelper;

        /// <summary>
        /// Only stores the dependencies; no volume, registry or settings call is made during
        /// construction.
        /// </summary>
        public EncryptHelper(IGenericRegistryHelper genericRegistryHelper,
            IHelper helper,
            IFeatureHelper featureHelper,
            IProtectorModelManager protectorManager,
            IProfileGroupBusiness profileGroupBusiness,
            IProfilexBusiness profileXBusiness,
            IProfileGroupSettingBusiness profileGroupSettingBusiness,
            IDriveManagementObjectHelper driveManagementObjectHelper,
            IBitLockerProtectorBusiness bitLockerProtectorBusiness,
            IVolumeProvider volumeProvider,
            IAgentSettingBusiness agentSettingBusiness,
            IAwCryptoProvider cryptoProvider,
            ISuspendResumeHelper suspendResumeHelper,
            ISampleSender sampleSender,
            IMonitorTPMStatus monitorTpmStatus,
            IRecoveryKeyManager recoveryKeyManager,
            IProfileParserFactory profileParserFactory,
            IUserMapBusiness userMapBusiness,
            ILogger<EncryptHelper> logger,
            ILoggerFactory loggerFactory, IWmiHelper wmiHelper)
        {
            this.genericRegistryHelper = genericRegistryHelper;
            this.helper = helper;
            this.featureHelper = featureHelper;
            this.protectorManager = protectorManager;
            this.profileGroupBusiness = profileGroupBusiness;
            this.profileXBusiness = profileXBusiness;
            this.profileGroupSettingBusiness = profileGroupSettingBusiness;
            this.driveManagementObjectHelper = driveManagementObjectHelper;
            this.bitLockerProtectorBusiness = bitLockerProtectorBusiness;
            this.volumeProvider = volumeProvider;
            this.agentSettingBusiness = agentSettingBusiness;
            this.cryptoProvider = cryptoProvider;
            this.suspendResumeHelper = suspendResumeHelper;
            this.sampleSender = sampleSender;
            this.monitorTpmStatus = monitorTpmStatus;
            this.recoveryKeyManager = recoveryKeyManager;
            this.profileParserFactory = profileParserFactory;
            this.userMapBusiness = userMapBusiness;
            this.logger = logger;
            this.loggerFactory = loggerFactory;
            this.wmiHelper = wmiHelper;
        }

        /// <summary>
        /// Both suspend and resume event keys are unsubscribed before the profile is read, so each
        /// run rebuilds the schedule from the current profile. The pending-reboot check and the TPM
        /// check run whether or not a profile exists. Any exception, including one from
        /// CheckTPMStatusAsync, which has no try of its own, is logged here and swallowed.
        /// </summary>
        public async Task CheckIfBitlockerProfileExistsAndSubscribeAsync(ITimerTask localTimerTask)
        {
            try
            {
                localTimerTask.UnsubscribeAllEvents(EventKey.SuspendBitlocker);
                localTimerTask.UnsubscribeAllEvents(EventKey.ResumeBitlocker);

                // Null means no encryption-type profile group is assigned to the active user, or
                // its settings did not parse into encryption details; scheduling is then skipped.
                var encryptionProfileEntity = await GetEncryptionProfileEntityAsync();

                if (encryptionProfileEntity != null)
                {
                    // With suspend disabled no suspend or resume events are subscribed. Because
                    // the unsubscribe calls above already ran, any earlier schedule is dropped,
                    // but the pending-input check below still runs.
                    if (encryptionProfileEntity.EncryptionDetails.EnableBitlockerSuspend)
                    {
                        if (encryptionProfileEntity.EncryptionDetails.SuspendBitlockerType == SuspendBitlockerTypeEnum.Schedule)
                        {
                            logger.LogDebug("Applying bitlocker suspend schedule settings.");

                            // Returns the window placed around today. For example, 22:00–06:00
                            // computed at 23:00 gives 22:00 today to 06:00 tomorrow.
                            var (startTime, endTime) = GetScheduledTime(encryptionProfileEntity);

                            logger.LogDebug("BitLocker Suspend Schedule StartTime = {startTime}, EndTime = {endTime}", startTime.DateTime, endTime.DateTime);

                            // Daily: the current state is reconciled first, so a start that falls
                            // between runs is not missed. The first firing times of the two daily
                            // events are then chosen from where now falls relative to the window.
                            if (encryptionProfileEntity.EncryptionDetails.ScheduledBitlockerRepeatType == ScheduleBitlockerSuspendRepeatTypeEnum.Daily)
                            {
                                var currentTime = DateTimeOffset.Now;
                                // The DateTimeOffset overload is used: the range is half-open,
                                // with the start included and the end excluded.
                                var isInSuspendRange = IsCurrentTimeInSuspendRange(currentTime, startTime, endTime);

                                await HandleBitlockerSuspendResumeAsync(isInSuspendRange);

                                // Before the window, both events first fire today. For example,
                                // window 09:00–17:00 at 08:00 gives suspend at 09:00 today and
                                // resume at 17:00 today.
                                if (currentTime < startTime)
                                {
                                    localTimerTask.SubscribeAsyncFromTime(
                                    EventKey.SuspendBitlocker,
                                    startTime,
                                    1,
                                    Recurrence.Daily,
                                    SuspendBitlockerAsync);

                                    localTimerTask.SubscribeAsyncFromTime(
                                    EventKey.ResumeBitlocker,
                                    endTime,
                                    1,
                                    Recurrence.Daily,
                                    ResumeBitlockerAsync);
                                }
                                else if(currentTime < endTime)
                                {
                                    // Inside the window, the suspend was already applied by
                                    // HandleBitlockerSuspendResumeAsync above, so the next suspend
                                    // is a day later. The resume keeps the window's end, which is
                                    // later today or, for an overnight window, tomorrow morning.
                                    localTimerTask.SubscribeAsyncFromTime(
                                    EventKey.SuspendBitlocker,
                                    startTime.AddDays(1),
                                    1,
                                    Recurrence.Daily,
                                    SuspendBitlockerAsync);

                                    localTimerTask.SubscribeAsyncFromTime(
                                    EventKey.ResumeBitlocker,
                                    endTime,
                                    1,
                                    Recurrence.Daily,
                                    ResumeBitlockerAsync);
                                }
                                else
                                {
                                    // Past the end, both events move one day ahead. For example,
                                    // 09:00–17:00 at 18:00 gives suspend at 09:00 and resume at
                                    // 17:00 tomorrow.
                                    localTimerTask.SubscribeAsyncFromTime(
                                    EventKey.SuspendBitlocker,
                                    startTime.AddDays(1),
                                    1,
                                    Recurrence.Daily,
                                    SuspendBitlockerAsync);

                                    localTimerTask.SubscribeAsyncFromTime(
                                    EventKey.ResumeBitlocker,
                                    endTime.AddDays(1),
                                    1,
                                    Recurrence.Daily,
                                    ResumeBitlockerAsync);
                                }
                                
                            }
                            else if (encryptionProfileEntity.EncryptionDetails.ScheduledBitlockerRepeatType == ScheduleBitlockerSuspendRepeatTypeEnum.Weekly)
                            {
                                // Weekly reconciliation also needs today's weekday in the selected
                                // list. An empty or null list means not in range, which can
                                // trigger a resume.
                                var isInSuspendRange = IsCurrentTimeInSuspendRange(DateTimeOffset.Now, startTime, endTime, encryptionProfileEntity.EncryptionDetails.ScheduledSelectedDaysOfTheWeek);
                                await HandleBitlockerSuspendResumeAsync(isInSuspendRange);

                                // The weekly subscriptions start from these recomputed times, not
                                // from today's window.
                                startTime = localTimerTask.CalculateDateTimeForTheNextDayOfTheWeek(startTime, encryptionProfileEntity.EncryptionDetails.ScheduledSelectedDaysOfTheWeek, true);
                                endTime = localTimerTask.CalculateDateTimeForTheNextDayOfTheWeek(endTime, encryptionProfileEntity.EncryptionDetails.ScheduledSelectedDaysOfTheWeek, true);
                                localTimerTask.SubscribeAsyncFromTime(
                                EventKey.SuspendBitlocker,
                                startTime,
                                encryptionProfileEntity.EncryptionDetails.ScheduledSelectedDaysOfTheWeek,
                                Recurrence.Weekly,
                                SuspendBitlockerAsync);

                                localTimerTask.SubscribeAsyncFromTime(
                                EventKey.ResumeBitlocker,
                                endTime,
                                encryptionProfileEntity.EncryptionDetails.ScheduledSelectedDaysOfTheWeek,
                                Recurrence.Weekly,
                                ResumeBitlockerAsync);
                            }
                        }
                        // A separate if rather than else. The type cannot equal both Schedule and
                        // Custom, so at most one of the two blocks runs.
                        if (encryptionProfileEntity.EncryptionDetails.SuspendBitlockerType == SuspendBitlockerTypeEnum.Custom)
                        {
                            logger.LogDebug("Applying bitlocker suspend custom settings.");

                            // The lists must be non-null and of equal length, or the result is
                            // false. That can resume BitLocker if it was suspended.
                            var isInSuspendRange = IsCurrentTimeInSuspendRange(
                                DateTime.Now,
                                encryptionProfileEntity.EncryptionDetails.CustomSuspendStartTimeList,
                                encryptionProfileEntity.EncryptionDetails.CustomSuspendEndTimeList);

                            await HandleBitlockerSuspendResumeAsync(isInSuspendRange);

                            // The end list is indexed by the start list's position, so pair i is
                            // start i with end i. Each pair gets one-shot events with count 0.
                            for (var i = 0; i < encryptionProfileEntity.EncryptionDetails.CustomSuspendStartTimeList.Count; i++)
                            {
                                var startTime = encryptionProfileEntity.EncryptionDetails.CustomSuspendStartTimeList[i];
                                var endTime = encryptionProfileEntity.EncryptionDetails.CustomSuspendEndTimeList[i];
                                logger.LogDebug("BitLocker Custom Schedule StartTime = {startTime}, EndTime = {endTime}", startTime, endTime);

                                // A suspend event is skipped only for a pair lying wholly in the
                                // past. A pair already in progress still subscribes a suspend at
                                // its past start time.
                                if (DateTime.Now <= startTime || DateTime.Now <= endTime)
                                {
                                    localTimerTask.SubscribeAsyncFromTime(
                                    EventKey.SuspendBitlocker,
                                    startTime,
                                    0,
                                    Recurrence.CustomSchduleFromTime,
                                    SuspendBitlockerAsync);
                                }
                                
                                // A resume event is subscribed for every pair, including pairs
                                // whose end has already passed.
                                localTimerTask.SubscribeAsyncFromTime(
                                EventKey.ResumeBitlocker,
                                endTime,
                                0,
                                Recurrence.CustomSchduleFromTime,
                                ResumeBitlockerAsync);
                            }
                        }
                    }
                    else
                    {
                        logger.LogError("Bitlocker Profile Detected, Suspend Disabled.");
                    }
                    // Runs for any detected profile, whether or not suspend is enabled.
                    await monitorTpmStatus.CheckPendingUserInputAsync(localTimerTask).ConfigureAwait(false);
                }

                // Runs on every call, even without a profile, so a pending reboot count can still
                // trigger a resume and a sample.
                await VerifyBitlockerPendingRebootCountAsync();
                await CheckTPMStatusAsync(localTimerTask);
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(CheckIfBitlockerProfileExistsAndSubscribeAsync));
            }
        }

        

        /// <summary>
        /// The current state counts as suspended if the stored setting is true or any volume
        /// reports protection off. Suspend is only called when the time is in range and the state
        /// is not suspended. Resume is only called when the time is out of range and the state is
        /// suspended. For example, in range with the setting true does nothing.
        /// </summary>
        private async Task HandleBitlockerSuspendResumeAsync(bool isInSuspendRange)
        {
            // Because || short-circuits, the volumes are queried only when the stored setting is
            // false.
            var isSuspendedBySchedule = await agentSettingBusiness.GetSettingAsync("IsBitlockerSuspendedBySchedule", false)
                || IsBitlockerActuallySuspended();
            if (isInSuspendRange && !isSuspendedBySchedule)
            {
                await SuspendBitlockerAsync();
            }
            else if (!isInSuspendRange && isSuspendedBySchedule)
            {
                await ResumeBitlockerAsync();
            }
        }

        /// <summary>
        /// A half-open interval. With window 09:00–17:00, 09:00 is inside and 17:00 is outside, so
        /// the end instant already counts as resumed.
        /// </summary>
        private bool IsCurrentTimeInSuspendRange(DateTimeOffset currentTime, DateTimeOffset startTime, DateTimeOffset endTime)
        {
            return currentTime >= startTime && currentTime < endTime;
        }

        /// <summary>
        /// Gates the plain range check on the weekday. The window itself is still the one built
        /// around today, not one built per selected day.
        /// </summary>
        private bool IsCurrentTimeInSuspendRange(DateTimeOffset currentTime, DateTimeOffset startTime, DateTimeOffset endTime, ICollection<int> daysOfTheWeek)
        {
            if (daysOfTheWeek == null || daysOfTheWeek.Count <= 0)
            {
                logger.LogWarning("Received a null or empty list for the days of the week.");
                return false;
            }

            // The DayOfWeek cast yields Sunday = 0 through Saturday = 6, so the selected-days list
            // must use that numbering.
            var currentDay = (int)currentTime.DayOfWeek;
            if (!daysOfTheWeek.Contains(currentDay))
            {
                logger.LogInformation("Current day {currentDay} is not part of the allowed days {daysOfTheWeek}.", currentDay, daysOfTheWeek);
                return false;
            }

            if (IsCurrentTimeInSuspendRange(currentTime, startTime, endTime))
            {
                return true;
            }


            logger.LogInformation("Current time {currentTime} is outside the range {startTime} - {endTime}.", currentTime, startTime, endTime);
            return false;
        }

        /// <summary>
        /// Each DateTime converts implicitly to DateTimeOffset to reach the half-open overload. The
        /// first pair containing currentTime returns true, and overlapping pairs need no special
        /// handling.
        /// </summary>
        private bool IsCurrentTimeInSuspendRange(DateTime currentTime, List<DateTime> customSuspendStartTimeList, List<DateTime> customSuspendEndTimeList)
        {
            if (customSuspendStartTimeList == null || customSuspendEndTimeList == null || customSuspendStartTimeList.Count != customSuspendEndTimeList.Count)
            {
                logger.LogWarning("Invalid input lists: start times and end times must be non-null and of the same length.");
                return false;
            }

            for (var i = 0; i < customSuspendStartTimeList.Count; i++)
            {
                var startTime = customSuspendStartTimeList[i];
                var endTime = customSuspendEndTimeList[i];


                if (IsCurrentTimeInSuspendRange(currentTime, startTime, endTime))
                {
                    return true;
                }
            }
            logger.LogInformation("Current time {currentTime} is not within any custom suspend time range.", currentTime);
            return false;
        }

        /// <summary>
        /// The active user's SID selects the first profile group of the encryption type assigned to
        /// that user. Its settings are then parsed into an entity. The result is null if no group
        /// matches or the parsed details are missing. Suspend callbacks call this again at firing
        /// time, so profile changes take effect without rescheduling.
        /// </summary>
        public async Task<EncryptionProfileEntity> GetEncryptionProfileEntityAsync()
        {
            var activeUserSidForGroup = await userMapBusiness.GetActiveUserSidAsync().ConfigureAwait(false);
            var profileGroup = await CheckIfBitlockerProfileExistsAsync("com.lanvaren.winrt.encryption", activeUserSidForGroup).ConfigureAwait(false);

            if (profileGroup == null)
            {
                logger.LogInformation("No Bitlocker Profile Detected. Skipping Suspend Property.");
                return null;
            }

            var encryptionProfileEntity = await GetBitlockerEncryptionDetailsAsync(profileGroup).ConfigureAwait(false);

            if (encryptionProfileEntity?.EncryptionDetails == null)
            {
                logger.LogInformation("No Bitlocker Profile Detected. Skipping Suspend Property.");
                return null;
            }

            return encryptionProfileEntity;
        }

        /// <summary>
        /// Builds one one-shot removal event per pending protector, all under the same event key.
        /// Each firing runs RemoveExpiredBitlockerProtectorAsync over the whole stored list.
        /// Exceptions are logged and swallowed.
        /// </summary>
        public async Task AddTimerEventToRemoveGracePeriodBitlockerProtectorAsync(ITimerTask localTimerTask)
        {
            try
            {
                localTimerTask.UnsubscribeAllEvents(EventKey.RemoveBitlockerProtector);
                bitLockerProtectorModelRemovalList = new List<BitLockerProtectorModel>();
                // Both removalList and the field point at the same list of protectors stored with
                // status PendingRemoval.
                var removalList = bitLockerProtectorModelRemovalList = await bitLockerProtectorBusiness
                    .GetBitLockerProtectorModelAsync(BitlockerProtectorStatus.PendingRemoval);

                logger.LogDebug("Scheduling bitlocker key protector removal. Removal protectors count: {protectorsCount}", removalList.Count);

                foreach (var protector in removalList)
                {
                    // The boolean result is ignored. A failed parse leaves generationDate at
                    // default(DateTime), which the next check treats as invalid. An input that
                    // parses to exactly DateTime.MinValue is also rejected.
                    DateTime.TryParse(protector.GenerationTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out var generationDate);

                    if (generationDate != default(DateTime))
                    {
                        generationDate = generationDate.ToLocalTime();

                        // The removal time is grace plus rotation days after generation. For
                        // example, with grace 7 and rotation 30, a protector generated at 10:00
                        // local is removed 37 days later at 10:00.
                        var removalTime = generationDate.AddDays(protector.GracePeriod + protector.RotationPeriod);

                        logger.LogInformation("Protector Id : {protectorId}, Scheduled Removal at : {timeOfRemoval}", protector.ProtectorId, removalTime);

                        // A count of 0 with CustomSchduleFromTime is the same one-shot form used
                        // for custom suspend windows.
                        localTimerTask.SubscribeAsyncFromTime(
                        EventKey.RemoveBitlockerProtector,
                        removalTime,
                        0,
                        Recurrence.CustomSchduleFromTime,
                        RemoveExpiredBitlockerProtectorAsync);
                    }
                    else
                    {
                        logger.LogError("DateTime invalid for the Removal of grace period protector. Skipping Removal.");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(AddTimerEventToRemoveGracePeriodBitlockerProtectorAsync));
            }
        }

        /// <summary>
        /// For each expired protector, the encryptable volume whose numerical-password protectors
        /// include its id has that recovery key removed. The stored record is then deleted even if
        /// no volume holds the id. An exception stops the remaining protectors in this firing; they
        /// are retried on a later firing.
        /// </summary>
        public async Task RemoveExpiredBitlockerProtectorAsync()
        {
            try
            {
                // Each timer that fires re-checks the whole stored list. It removes every
                // protector whose generation time plus grace and rotation periods has passed, so
                // one firing can remove several protectors.
                foreach (var protectorModel in bitLockerProtectorModelRemovalList)
                {
                    if (DateTime.TryParse(protectorModel.GenerationTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out var generationDate))
                    {
                        // The same time as in the scheduling step: grace plus rotation period.
                        var timeOfRemoval = generationDate.ToLocalTime().AddDays(protectorModel.GracePeriod + protectorModel.RotationPeriod);

                        // A strict comparison: a protector whose removal time is not yet earlier
                        // than now is left for a later firing.
                        if (timeOfRemoval < DateTime.Now)
                        {
                            logger.LogInformation("Protector Id : {protectorId} Scheduled Removal at : {timeOfRemoval} Removal Started.", protectorModel.ProtectorId, timeOfRemoval);

                            // Every encryptable volume may be queried for its numerical-password
                            // protectors until the first one holding this id is found.
                            var volume = volumeProvider.EncryptableVolumes.ToList().FirstOrDefault(v =>
                            driveManagementObjectHelper.GetSpecifiedKeyProtectors(v, ProtectorType.NumericalPassword).Contains(protectorModel.ProtectorId));

                            if (volume != null)
                            {
                                recoveryKeyManager.RemoveRecoveryKey(volume, protectorModel.ProtectorId);
                            }

                            // Runs even when no volume matched, so a stored protector without a
                            // live key protector is still cleared from the store.
                            await bitLockerProtectorBusiness.RemoveProtectorForIdAsync(protectorModel.ProtectorId);
                        }
                    }
                    else
                    {
                        logger.LogError("DateTime invalid for the Removal of grace period protector. Skipping Removal.");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(RemoveExpiredBitlockerProtectorAsync));
            }
        }

        #region encryptionProfileHelper

        /// <summary>
        /// The groups of the given type are checked one at a time, with one awaited lookup each.
        /// The first group whose profile id has a record for this SID wins. Returns null when none
        /// matches or the type has no groups.
        /// </summary>
        public async Task<ProfileGroupModel> CheckIfBitlockerProfileExistsAsync(string profileTypeId, string userSid)
        {
            ProfileGroupModel bitlockerProfileGroupModel = null;

            var bitlockerProfileGroupModels = await profileGroupBusiness.SelectProfileGroupsByTypeAsync(profileTypeId).ConfigureAwait(false);

            foreach (var profileGroupModel in bitlockerProfileGroupModels)
            {
                var id = profileGroupModel.ProfileId;

                var profileGroupIdForUser = await profileXBusiness.SelectProfilexBusinessAsync(id, userSid).ConfigureAwait(false);

                if (profileGroupIdForUser != null)
                {
                    bitlockerProfileGroupModel = profileGroupModel;

                    break;
                }
            }

            return bitlockerProfileGroupModel;
        }

        /// <summary>
        /// The settings are turned into a Name-to-Value dictionary for the parser. ToDictionary
        /// throws ArgumentException on a repeated Name and ArgumentNullException on a null Name.
        /// The explicit cast throws InvalidCastException if the parser returns another entity type.
        /// Null settings give null.
        /// </summary>
        public async Task<EncryptionProfileEntity> GetBitlockerEncryptionDetailsAsync(ProfileGroupModel bitlockerProfileGroupModel)
        {
            var profileGroupSettingModels = await profileGroupSettingBusiness.SelectAllProfileGroupSettingsAsync(bitlockerProfileGroupModel.Id).ConfigureAwait(false);

            if (profileGroupSettingModels == null)
            {
                return null;
            }

            var profileSettings = profileGroupSettingModels.ToDictionary(
                bitlockerProfileSettingValue => bitlockerProfileSettingValue.Name,
                bitlockerProfileSettingValue => bitlockerProfileSettingValue.Value);

            // A new parser and logger are created on every call; nothing is cached between profile
            // reads.
            var encryptionProfileParser = new EncryptionProfileParser(new ParserHelper(profileParserFactory), loggerFactory.CreateLogger<EncryptionProfileParser>());

            return (EncryptionProfileEntity)encryptionProfileParser.GetProfileEntityFromDictionary(profileSettings);
        }

        #endregion

        /// <summary>
        /// Always delegates to EncryptVolumeForWindows10 whatever the OS version. Its
        /// InvalidOperationException on failure is not caught here and reaches the caller.
        /// </summary>
        public void EncryptVolumeByWindowsVersion(
            IEncryptableVolume operatingSystemVolume,
            bool hardwareCheckRequired,
            bool usedSpaceEncryption = false,
            uint encryptionMethod = 0,
            bool fallBackToDefaultMethod = false)
        {
            logger.LogInformation("Encryption for Volume : {driveLetter} ", operatingSystemVolume.DriveLetter);
            EncryptVolumeForWindows10(
                operatingSystemVolume,
                hardwareCheckRequired,
                usedSpaceEncryption,
                encryptionMethod,
                fallBackToDefaultMethod);
        }


        /// <summary>
        /// Decrypt is called once. On AutoUnlockEnabledStatus, the auto-unlock keys are cleared and
        /// Decrypt is called a second time. The second result is only logged, so a failure there
        /// goes unreported. Any exception is logged and swallowed, and nothing is returned.
        /// </summary>
        public void DecryptVolume(IEncryptableVolume volumeInstance)
        {
            try
            {
                logger.LogDebug("DecryptVolume DriveLetter={drive}", volumeInstance.DriveLetter);
                var statusCode = volumeInstance.Decrypt();
                logger.LogInformation("MMI call Result. MethodName:Decrypt; ReturnValue:{ReturnValue}", statusCode);
                switch (statusCode)
                {
                    case WmiVolumeStatus.Success:
                        break;
                    case AutoUnlockEnabledStatus:
                        statusCode = volumeInstance.ClearAllAutoUnlockKeys();
                        logger.LogInformation("MMI call Result. MethodName:ClearAllAutoUnlockKeys; ReturnValue:{ReturnValue}", statusCode);
                        statusCode = volumeInstance.Decrypt();
                        logger.LogInformation("MMI call Result. MethodName:Decrypt; ReturnValue:{ReturnValue}", statusCode);
                        break;
                    default:
                        logger.LogError("Exception occurred WMI decrypt call. Error code = {statusCode}.", statusCode);
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occurred WMI decrypt call.");
            }
        }

        /// <summary>
        /// Reuses the volume's first external-key protector if a valid one exists, and otherwise
        /// creates one. It returns true if auto unlock is already on or enabling it succeeds. Any
        /// exception gives false.
        /// </summary>
        public async Task<bool> EnableAutoUnlockAsync(IEncryptableVolume classInstance, bool isProfileEnhanced)
        {
            try
            {
                var isV3FeatureEnabled = await featureHelper.IsFeatureEnabledAsync("BitlockerEnhancementMode").ConfigureAwait(false);

                var (statusCode, volumeKeyProtectorIds) = classInstance.GetKeyProtectors((uint)ProtectorType.ExternalKey);
                logger.LogInformation("MMI call Result. MethodName:GetKeyProtectors; ReturnValue:{ReturnValue}; KeyProtectorType:{KeyProtectorType}",
                    statusCode,
                    (uint)ProtectorType.ExternalKey);

                if (volumeKeyProtectorIds != null)
                {
                    var protectorIdString = string.Join(", ", volumeKeyProtectorIds);

                    logger.LogInformation("MethodName:GetKeyProtectors; VolumeKeyProtectorID:{VolumeKeyProtectorID}", protectorIdString);
                }

                logger.LogDebug("Enabling auto unlock for {driveLetter}", classInstance.DriveLetter);

                // The first external-key protector is used only if the query succeeded and
                // returned at least one id. Otherwise the empty string fails Guid.TryParse below,
                // and a new protector is created.
                var volumeProtectorId = statusCode == WmiVolumeStatus.Success && volumeKeyProtectorIds != null && volumeKeyProtectorIds.Length > 0
                    ? volumeKeyProtectorIds[0]
                    : string.Empty;

                // An all-zero GUID is treated the same as no protector.
                if (Guid.TryParse(volumeProtectorId, out var keyProtectorGuid) && keyProtectorGuid != Guid.Empty)
                {
                    logger.LogDebug("EnableAutoUnlockAsync DriveLetter={drive}, keyProtectorGuid={key}", classInstance.DriveLetter, volumeProtectorId);
                }
                else
                {
                    volumeProtectorId = await ProtectKeyWithExternalKeyAsync(classInstance, isProfileEnhanced, isV3FeatureEnabled);
                }

                (statusCode, var isEnabled, var autoUnlockProtectorId) = classInstance.IsAutoUnlockEnabled();
                logger.LogInformation("MMI call Result. MethodName:IsAutoUnlockEnabled; ReturnValue:{ReturnValue}; IsAutoUnlockEnabled:{IsAutoUnlockEnabled}; VolumeKeyProtectorID:{VolumeKeyProtectorID}",
                    statusCode,
                    isEnabled,
                    autoUnlockProtectorId);

                // The || short-circuits: when auto unlock is already enabled, EnableAutoUnlock is
                // not called. If ProtectKeyWithExternalKeyAsync failed, its returned id is still
                // passed on here.
                return isEnabled || EnableAutoUnlock(classInstance, volumeProtectorId);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while enabling Auto Unlock");
                return false;
            }
        }

        /// <summary>
        /// The call used depends on the hardware-check flag. Success is reported only for
        /// WmiVolumeStatus.Success. statusCode is set on both paths, so callers can log or compare
        /// it after a false result.
        /// </summary>
        public bool Encrypt(IEncryptableVolume volumeInstance,
            uint encryptionFlags, uint encryptionMethod,
            bool hardwareCheckRequired, out uint statusCode)
        {
            var encryptionMethodName = hardwareCheckRequired ? "EncryptAfterHardwareTest" : "Encrypt";

            logger.LogDebug("Performing Encryption Method {encryptionMethod} for {driveLetter}.",
                encryptionMethodName,
                volumeInstance.DriveLetter);

            if (hardwareCheckRequired)
            {
                statusCode = volumeInstance.EncryptAfterHardwareTest(encryptionFlags, encryptionMethod);
                logger.LogInformation("MMI call Result. MethodName:EncryptAfterHardwareTest; ReturnValue:{ReturnValue}; EncryptionFlags:{EncryptionFlags}; EncryptionMethod:{EncryptionMethod}",
                    statusCode, encryptionFlags, encryptionMethod);
            }
            else
            {
                statusCode = volumeInstance.Encrypt(encryptionFlags, encryptionMethod);
                logger.LogInformation("MMI call Result. MethodName:Encrypt; ReturnValue:{ReturnValue}; EncryptionFlags:{EncryptionFlags}; EncryptionMethod:{EncryptionMethod}",
                    statusCode, encryptionFlags, encryptionMethod);
            }

            if (statusCode == WmiVolumeStatus.Success)
            {
                logger.LogInformation("Encryption of {driveLetter} has started successfully", volumeInstance.DriveLetter);
                return true;
            }
            else
            {
                logger.LogError("Encrypt failed for {driveLetter} .Error code = {statusCode} ",
                volumeInstance.DriveLetter,
                statusCode);
                return false;
            }
        }

        /// <summary>
        /// True when any object returned for the BitLocker optional feature has an InstallState
        /// that is a uint equal to 1. A value of another type does not match. A null collection
        /// gives false through the == true comparison, and any exception gives false.
        /// </summary>
        public bool IsBitLockerFeatureInstalled()
        {
            try
            {
                // The using declaration disposes the collection when the method returns, after the
                // Any query has run.
                using var collection = wmiHelper.GetManagementObjectCollection("Win32_OptionalFeature", "Name", "BitLocker");              

                return collection?.Cast<ManagementObject>()
                    .Any(obj => obj["InstallState"] is uint state && state == 1) == true;
            }
            catch (Exception ex)
            {
                logger.LogError("BitLocker feature install check failed: " + ex.Message);
                return false;
            }
        }


        #region Lock

        /// <summary>
        /// The key material comes from the stored protector's numeric password. Its hash is resized
        /// to 32 bytes, which pads with zeros or truncates. When no stored protector or password
        /// exists, no key is supplied, so the system generates one.
        /// </summary>
        private async Task<byte[]> GetComputedSystemRecoveryKeyAsync()
        {
            byte[] externalKey;

            // Only the first protector stored with status Added is used. Its numeric password is
            // read from the operating system volume, whichever volume is being protected.
            var protectorModel = (await protectorManager
                .GetStoredProtectorModelsAsync(BitlockerProtectorStatus.Added))
                .FirstOrDefault();

            if (protectorModel != null)
            {
                var recoveryKeyString =
                    driveManagementObjectHelper
                    .GetNumericPassword(volumeProvider.OperatingSystemVolume, protectorModel.ProtectorId);

                if (!string.IsNullOrEmpty(recoveryKeyString))
                {
                    logger.LogDebug("For ProtectKeyWithExternalKey method ExternalKey Parameter is supplied using Protector hash.");
                    externalKey = cryptoProvider.ComputeHash(recoveryKeyString);
                    Array.Resize(ref externalKey, 32);
                }
                else
                {
                    externalKey = null;
                }
            }
            else
            {
                externalKey = null;
            }

            return externalKey;
        }

        /// <summary>
        /// The method the volume already reports overrides the caller's encryption method. If
        /// encryption fails with InvalidArgumentStatus on a volume that had no method, a
        /// registry-policy retry follows, then optionally a default-method retry. Every other
        /// failure, or failure of all retries, throws InvalidOperationException.
        /// </summary>
        private void EncryptVolumeForWindows10(IEncryptableVolume volumeInstance,
            bool hardwareCheckRequired,
            bool usedSpaceEncryption = false,
            uint encryptionMethod = 0,
            bool fallBacktoDefaultEncryptionMethod = false)
        {
            (uint statusCode, uint osEncryptionMethod, _, _) = volumeInstance.GetEncryptionMethod();

            logger.LogInformation("MMI call Result. MethodName:GetEncryptionMethod; ReturnValue:{ReturnValue}; EncryptionMethod:{EncryptionMethod}",
                statusCode,
                osEncryptionMethod);

            // For example, if the caller asks for method A and the volume reports B, B is used. If
            // the query fails, the method becomes 0 whatever the caller asked for.
            if (statusCode == WmiVolumeStatus.Success)
            {
                if (osEncryptionMethod == 0)
                {
                    logger.LogDebug("The drive {driveLetter} is not encrypted. Encrypting device with the {encryptionMethod} Encryption Method.", volumeInstance.DriveLetter, encryptionMethod);
                }
                else
                {
                    logger.LogDebug("The drive {driveLetter} is encrypted with : {encryptionMethod}. Encrypting device with the same Encryption Method.",
                    volumeInstance.DriveLetter,
                    osEncryptionMethod);

                    encryptionMethod = osEncryptionMethod;
                }
            }
            else
            {
                encryptionMethod = 0;
            }

            // Used-space encryption sets flag 1; otherwise the flags are 0.
            var encryptionFlags = (uint)(usedSpaceEncryption ? 1 : 0);

            if (Encrypt(volumeInstance, encryptionFlags, encryptionMethod, hardwareCheckRequired, out var resultStatusCode)) return;

            logger.LogError("Encryption failed. Status : {statusCode}", resultStatusCode);

            // The retries run only when the volume reported method 0. osEncryptionMethod keeps
            // whatever the failed query returned, so a failed query with a nonzero value skips
            // them.
            if (resultStatusCode == InvalidArgumentStatus && osEncryptionMethod == 0)
            {
                if (HandleEncryptionFailureForWindows1511(volumeInstance, encryptionFlags, encryptionMethod, hardwareCheckRequired))
                    return;

                if (fallBacktoDefaultEncryptionMethod &&
                    HandleEncryptionFailureFallback(volumeInstance, encryptionFlags, hardwareCheckRequired))
                    return;
            }

            throw new InvalidOperationException($"Device Encryption Failed.");
        }

        /// <summary>
        /// Returns false without changes when the release id is below 1511. Otherwise the current
        /// fixed-drive and OS XTS policy values are read and both are overwritten with the
        /// requested method before retrying. On a failed retry, only values that existed before are
        /// restored, and int.Parse throws if a stored value is not an integer. On success the
        /// written values stay.
        /// </summary>
        private bool HandleEncryptionFailureForWindows1511(
            IEncryptableVolume volumeInstance,
            uint encryptionFlags,
            uint encryptionMethod,
            bool hardwareCheckRequired)
        {
            logger.LogError("Encryption failed - Checking OS release ID.");
            var windowsReleaseId = helper.GetWindowsReleaseId();
            logger.LogDebug("Windows Release Id = {windowsReleaseId}", windowsReleaseId);

            if (windowsReleaseId < 1511) return false;

            var registryPathForBitlocker = "SOFTWARE\\Policies\\Microsoft\\Fve";
            var fdvKey = "EncryptionMethodWithXtsFdv";
            var osKey = "EncryptionMethodWithXtsOs";

            var encryptionMethodXtsWithFdv = genericRegistryHelper.GetValueFromRegistry(registryPathForBitlocker, fdvKey);
            var encryptionMethodXtsOs = genericRegistryHelper.GetValueFromRegistry(registryPathForBitlocker, osKey);

            genericRegistryHelper.AddOrUpdateToRegistry(registryPathForBitlocker, fdvKey, Convert.ToInt32(encryptionMethod));
            genericRegistryHelper.AddOrUpdateToRegistry(registryPathForBitlocker, osKey, Convert.ToInt32(encryptionMethod));

            var retried = Encrypt(volumeInstance, encryptionFlags, encryptionMethod, hardwareCheckRequired, out var retryStatusCode);

            if (!retried)
            {
                logger.LogError("Reattempt of encryption failed. Status : {statusCode}", retryStatusCode);
                if (!encryptionMethodXtsWithFdv.IsNullOrEmpty())
                {
                    genericRegistryHelper.AddOrUpdateToRegistry(registryPathForBitlocker, fdvKey, int.Parse(encryptionMethodXtsWithFdv));
                }

                if (!encryptionMethodXtsOs.IsNullOrEmpty())
                {
                    genericRegistryHelper.AddOrUpdateToRegistry(registryPathForBitlocker, osKey, int.Parse(encryptionMethodXtsOs));
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Retries once with method 0, keeping the caller's flags and hardware-check choice.
        /// </summary>
        private bool HandleEncryptionFailureFallback(
            IEncryptableVolume volumeInstance,
            uint encryptionFlags,
            bool hardwareCheckRequired)
        {
            logger.LogDebug("Fall back to default method has been enabled. Trying to start encryption with default value.");
            uint defaultEncryptionMethod = 0;

            var retried = Encrypt(volumeInstance, encryptionFlags, defaultEncryptionMethod, hardwareCheckRequired, out var retryStatusCode);

            if (!retried)
            {
                logger.LogError("Reattempt of encryption failed. Status : {statusCode}", retryStatusCode);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true at the first volume whose protection status is false. It returns false when
        /// every volume reports protection on, when there are no volumes, or when any call throws.
        /// </summary>
        private bool IsBitlockerActuallySuspended()
        {
            try
            {
                var bitlockerresume = false;

                var volumeList = volumeProvider.EncryptableVolumes.ToList();

                foreach (var volume in volumeList)
                {
                    bitlockerresume |= !driveManagementObjectHelper.GetProtectionStatus(volume);

                    if (bitlockerresume)
                    {
                        return bitlockerresume;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while checking BitLocker suspension");
            }
            return false;
        }

        /// <summary>
        /// Runs at reconciliation and as the suspend timer callback. It is cancelled when a resume
        /// command has set "IsBitlockerResumed" or when the re-read profile says now is outside a
        /// window. The schedule setting is written only if every volume suspended, so a partial
        /// failure leaves it false and a later reconciliation tries again.
        /// </summary>
        private async Task SuspendBitlockerAsync()
        {
            try
            {
                var isBitlockerResumed = await agentSettingBusiness.GetSettingAsync("IsBitlockerResumed", false);
                var shouldSuspend = await IsSuspendTriggeredWithinScheduledTimeAsync();
                if (isBitlockerResumed || !shouldSuspend)
                {
                    logger.LogInformation("BitLocker is resumed by Command. Suspend is cancelled or outside scheduled time.");
                    return;
                }

                if (!SuspendBitlocker())
                {
                    logger.LogError("Bitlocker Suspend Failed");
                    return;
                }

                logger.LogInformation("BitLocker suspended per schedule");
                await agentSettingBusiness.SetSettingAsync("IsBitlockerSuspendedBySchedule", true).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(SuspendBitlockerAsync));
            }
        }

        /// <summary>
        /// Each volume is attempted even after an earlier one fails, so a partial failure can leave
        /// some volumes suspended. The result is true only if every status was 0. An empty volume
        /// list gives true, and an exception gives false.
        /// </summary>
        private bool SuspendBitlocker()
        {
            try
            {
                bool bitlockerSuspend = true;
                var volumeList = volumeProvider.EncryptableVolumes.ToList();

                foreach (var volume in volumeList)
                {
                    const uint DisableCount = 0;
                    var statusCode = volume.DisableKeyProtectors(DisableCount);
                    logger.LogInformation("MMI call Result. MethodName:DisableKeyProtectors; ReturnValue:{ReturnValue}; DisableCount:{DisableCount}",
                        statusCode,
                        DisableCount);
                    bitlockerSuspend &= statusCode == 0;
                }
                return bitlockerSuspend;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
            }
            return false;
        }

        /// <summary>
        /// After every volume resumes, the schedule flag is cleared and the command flag
        /// "IsBitlockerResumed" is deleted. That deletion ends a command override at the next
        /// successful resume. On failure neither setting changes.
        /// </summary>
        private async Task ResumeBitlockerAsync()
        {
            try
            {
                if (!ResumeBitlocker())
                {
                    logger.LogError("Bitlocker Resume Failed.");
                    return;
                }

                logger.LogInformation("BitLocker resumed per schedule");
                await agentSettingBusiness.SetSettingAsync("IsBitlockerSuspendedBySchedule", false).ConfigureAwait(false);

                var existingResumeFlag = await agentSettingBusiness.GetSettingsAsync("IsBitlockerResumed").ConfigureAwait(false);

                if (existingResumeFlag != null)
                {
                    await agentSettingBusiness.DeleteAgentSettingAsync("IsBitlockerResumed").ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(ResumeBitlockerAsync));
            }
        }

        /// <summary>
        /// Mirrors SuspendBitlocker: every volume is attempted and the results are ANDed. An empty
        /// list gives true, and an exception gives false.
        /// </summary>
        private bool ResumeBitlocker()
        {
            try
            {
                bool bitlockerResume = true;
                var volumeList = volumeProvider.EncryptableVolumes.ToList();

                foreach (var volume in volumeList)
                {
                    var statusCode = volume.EnableKeyProtectors();
                    logger.LogInformation("MMI call Result. MethodName:EnableKeyProtectors; ReturnValue:{ReturnValue}", statusCode);
                    bitlockerResume &= statusCode == 0;
                }
                return bitlockerResume;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");
            }
            return false;
        }

        /// <summary>
        /// The configured hour and minute are placed on today's local date. The resulting window
        /// contains now when now falls in an overnight window, and otherwise starts today. A null
        /// entity returns two default values, which IsCurrentTimeInSuspendRange never reports as in
        /// range.
        /// </summary>
        private (DateTimeOffset startTime, DateTimeOffset endTime) GetScheduledTime(EncryptionProfileEntity encryptionProfileEntity)
        {
            DateTimeOffset startTime = default;
            DateTimeOffset endTime = default;

            if (encryptionProfileEntity != null)
            {
                var now = DateTime.Now;
                // The start and end are built on today's date at the configured hour and minute,
                // with seconds set to 0. A window past midnight ends the next day or, before its
                // end, began the day before.
                startTime = new DateTime(
                    now.Year,
                    now.Month,
                    now.Day,
                    encryptionProfileEntity.EncryptionDetails.ScheduledSuspendStartTime.Hours24,
                    encryptionProfileEntity.EncryptionDetails.ScheduledSuspendStartTime.Minutes,
                    0);

                endTime = new DateTime(
                    now.Year,
                    now.Month,
                    now.Day,
                    encryptionProfileEntity.EncryptionDetails.ScheduledSuspendEndTime.Hours24,
                    encryptionProfileEntity.EncryptionDetails.ScheduledSuspendEndTime.Minutes,
                    0);

                // For window 22:00–06:00 at 02:00, end 06:00 is before start 22:00 and now is
                // before end. Start moves to 22:00 yesterday, giving 22:00 yesterday to 06:00
                // today.
                if (endTime < startTime && now < endTime)
                {
                    startTime = startTime.AddDays(-1);
                }
                // For the same window at 23:00, start stays 22:00 today and end moves to 06:00
                // tomorrow. After the shift above, end is already after start, so this line leaves
                // it unchanged.
                endTime = endTime < startTime ? endTime.AddDays(1) : endTime;
            }
            return (startTime, endTime);
        }

        /// <summary>
        /// Re-reads the profile at firing time, so a schedule removed or changed since subscribing
        /// stops the suspend. For Schedule type only the time of day is compared; the selected
        /// weekdays are not checked here. With no profile the result is false.
        /// </summary>
        private async Task<bool> IsSuspendTriggeredWithinScheduledTimeAsync()
        {
            var encryptionProfileEntity = await GetEncryptionProfileEntityAsync();
            var now = DateTime.Now;

            if (encryptionProfileEntity == null)
            {
                return false;
            }

            if (encryptionProfileEntity.EncryptionDetails.SuspendBitlockerType == SuspendBitlockerTypeEnum.Schedule)
            {
                var (startTime, endTime) = GetScheduledTime(encryptionProfileEntity);

                var shouldSuspend = now >= startTime && now < endTime;

                logger.LogDebug("Scheduled startTime={startTime}, endTime={endTime}, shouldSuspend={shouldSuspend}",
                startTime.DateTime,
                endTime.DateTime,
                shouldSuspend);

                return shouldSuspend;
            }

            // Every type other than Schedule reaches the custom lists. The end list is indexed by
            // the start list's position, and the first pair containing now returns true.
            for (var i = 0; i < encryptionProfileEntity.EncryptionDetails.CustomSuspendStartTimeList.Count; i++)
            {
                var start = encryptionProfileEntity.EncryptionDetails.CustomSuspendStartTimeList[i];
                var end = encryptionProfileEntity.EncryptionDetails.CustomSuspendEndTimeList[i];

                var shouldSuspend = now >= start && now < end;

                logger.LogDebug("Custom Scheduled startTime={startTime}, endTime={endTime}, shouldSuspend={shouldSuspend}",
                    start,
                    end,
                    shouldSuspend);

                if (shouldSuspend)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The helper returns two independent flags: one resumes BitLocker and one sends a
        /// BitLocker sample. Both may apply in one call, with the resume first. Exceptions are
        /// logged and swallowed.
        /// </summary>
        private async Task VerifyBitlockerPendingRebootCountAsync()
        {
            try
            {
                var (resetBitlockerSettings, sendSample) = await suspendResumeHelper.VerifyBitlockerPendingRebootCountAsync();

                if (resetBitlockerSettings)
                {
                    logger.LogInformation("Pending reboot count is Zero. Resuming BitLocker encryption on drives.");
                    await ResumeBitlockerAsync().ConfigureAwait(false);
                }

                if (sendSample)
                {
                    var sent = await sampleSender.SendSampleAsync(VELVEREN.Win32.Agent.Entity.SampleType.BitLocker).ConfigureAwait(false);
                    logger.LogInformation("BitLocker send sample status - {status}", sent);
                }

            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occurred while verifying BitLocker pending reboot count");
            }
        }


        /// <summary>
        /// A missing setting skips TPM monitoring. bool.Parse accepts only "true" or "false",
        /// ignoring case and surrounding whitespace. Any other value throws, and that exception
        /// reaches the caller's catch.
        /// </summary>
        private async Task CheckTPMStatusAsync(ITimerTask localTimerTask)
        {
            var isMonitorTPMSettingEnabled = await agentSettingBusiness.GetSettingsAsync("MonitorTPMStatus").ConfigureAwait(false);

            if (isMonitorTPMSettingEnabled != null && bool.Parse(isMonitorTPMSettingEnabled.Value))
            {
                await monitorTpmStatus.CheckTPMStatusAsync(localTimerTask).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Only WmiVolumeStatus.Success counts. Any other status is logged with the drive and
        /// protector id and returns false.
        /// </summary>
        private bool EnableAutoUnlock(IEncryptableVolume classInstance, string volumeProtectorId)
        {
            var statusCode = classInstance.EnableAutoUnlock(volumeProtectorId);
            logger.LogInformation("MMI call Result. MethodName:EnableAutoUnlock; ReturnValue:{ReturnValue}; VolumeKeyProtectorID:{VolumeKeyProtectorID}",
                statusCode,
                volumeProtectorId);

            if (statusCode == WmiVolumeStatus.Success)
            {
                return true;
            }

            logger.LogError("Enable auto unlock failed. Error code={statusCode}, driveletter={drive}, volumeProtectorId={volumeProtectorId}",
                statusCode,
                classInstance.DriveLetter,
                volumeProtectorId);
            return false;
        }

        /// <summary>
        /// With an enhanced profile and the feature enabled, externalKey stays null and no key is
        /// supplied. Otherwise the key is derived from the stored protector, and it may still be
        /// null. The returned protector id comes straight from the volume call even when its status
        /// is not Success, so callers must not assume it is valid.
        /// </summary>
        private async Task<string> ProtectKeyWithExternalKeyAsync(
            IEncryptableVolume classInstance,
            bool isProfileEnhanced,
            bool isV3FeatureEnabled)
        {
            byte[] externalKey = null;

            if (isProfileEnhanced && isV3FeatureEnabled)
            {
                logger.LogDebug("EnableAutoUnlockAsync {driveLetter}", classInstance.DriveLetter);
            }
            else
            {
                logger.LogDebug("Adding external key for {driveLetter} ", classInstance.DriveLetter);
                externalKey = await GetComputedSystemRecoveryKeyAsync();
            }

            var (statusCode, volumeProtectorId) = classInstance.ProtectKeyWithExternalKey(externalKey, string.Empty);
            logger.LogInformation("MMI call Result. MethodName:ProtectKeyWithExternalKey; ReturnValue:{ReturnValue}; VolumeKeyProtectorID:{VolumeKeyProtectorID}",
                statusCode,
                volumeProtectorId);

            if (statusCode != WmiVolumeStatus.Success)
            {
                logger.LogError("Error during ProtectKeyWithExternalKey. Error code = {statusCode}", statusCode);
            }

            logger.LogDebug("EnableAutoUnlockAsync {driveLetter}, statusCode={statusCode}, volumeProtectorId={volumeProtectorId}",
                classInstance.DriveLetter,
                statusCode,
                volumeProtectorId);

            return volumeProtectorId;
        }
        #endregion
    }
}
