/*
 * Converts an encryption profile into an EncryptionProfileEntity. ParseXml asks the injected
 * IParserHelper for a string-to-string settings dictionary built from the characteristic's
 * payload. GetProfileEntityFromDictionary then maps each known key onto a typed local and builds
 * one EncryptionDetails object from all of them. Missing keys fall back to fixed defaults, but the
 * keys follow different rules: some booleans need the exact text "True", some accept any casing,
 * and some go through bool.Parse and throw on anything else. Numbers read with int.Parse throw on
 * bad text, while the BitLocker To Go numbers fall back to defaults instead. Exceptions are logged
 * and rethrown at both levels, so callers get either an entity with EncryptionDetails set or an
 * exception.
 */
namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Parsers
{
    using VELVEREN.Win32.Agent.Entity;
    using VELVEREN.Win32.Agent.Entity.Profiles;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Class to parse Encryption profile. 
    /// </summary>
    public class EncryptionProfileParser : IProfileParser
    {
        /// <summary>
        /// Used only by ParseXml to turn the characteristic's payload into the settings dictionary;
        /// GetProfileEntityFromDictionary can be called directly with a dictionary and never
        /// touches it.
        /// </summary>
        private readonly IParserHelper parserHelper;
        /// <summary>
        /// Shared by all three methods: errors are logged before each rethrow, and
        /// ParseDateTimeList logs a warning for each date it drops.
        /// </summary>
        private readonly ILogger<EncryptionProfileParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptionProfileParser"/> class.
        /// </summary>
        /// <param name="parserHelper">The parserHelper.</param>
        /// <param name="logger">Logger.</param>
        public EncryptionProfileParser(IParserHelper parserHelper, ILogger<EncryptionProfileParser> logger)
        {
            // Stored without a null check, so a null helper only shows up when ParseXml runs, as
            // an exception that the catch there logs and rethrows.
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Method to parse profile XML.
        /// </summary>
        /// <param name="characteristic">Characteristic of the profile.</param>
        /// <returns>Returns base profile entity.</returns>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            try
            {
                // Any failure here or in the settings lookup is logged and rethrown. Failures
                // inside the mapping below are also logged and rethrown by
                // GetProfileEntityFromDictionary.
                var dictionary = this.parserHelper.GetProfileSettings(characteristic.Payload);
                return this.GetProfileEntityFromDictionary(dictionary);
            }
            catch (Exception ex)
            {
                // A failure inside GetProfileEntityFromDictionary has already been logged there,
                // so one bad value yields two error entries, the second with this message.
                this.logger.LogError(ex, "Unable to parse Encryption profile.");
                // A bare throw keeps the original exception and its stack trace, so callers see,
                // for example, the FormatException from a bad number rather than a wrapper.
                throw;
            }
        }

        /// <summary>
        /// Method to parse from dictionary.
        /// </summary>
        /// <param name="dictionary">Dictionary of values.</param>
        /// <returns>Returns base profile entity.</returns>
        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary)
        {
            // Only EncryptionDetails is set on this entity; the parser touches nothing else on it.
            var profileEntity = new EncryptionProfileEntity();
            try
            {
                string realTimeEnforcement = null;
                /*
                * In Bitlocker policy from the server, we cannot send Default values. Hence we are initializing with default values before sending to agent.
                *  
                */
                // Will be taking default as true for existing customer 
                var realTime = true;
                // A missing key leaves the out value null, which keeps realTime at true. A present
                // value is true only when it equals "True" in any casing, so "true" gives true,
                // while "yes" or an empty string gives false.
                dictionary.TryGetValue("RealTimeEnforcement", out realTimeEnforcement);
                if (realTimeEnforcement != null)
                {
                    realTime = realTimeEnforcement.Equals("True", StringComparison.OrdinalIgnoreCase);
                }

                bool? storeRecoveryKeyInAW = null;
                string encryptedVolumeString;
                dictionary.TryGetValue("EncryptedVolume", out encryptedVolumeString);
                var encryptionType = EncryptionType.SystemVolume;
                // Only the exact strings "0", "1" and "2" select a volume type. A missing key
                // gives null, which matches no case, and values such as "3" or " 1" also fall
                // through, so all of these keep SystemVolume.
                switch (encryptedVolumeString)
                {
                    case "0":
                        encryptionType = EncryptionType.SystemVolume;
                        break;
                    case "1":
                        encryptionType = EncryptionType.FixedVolumeDrives;
                        break;
                    case "2":
                        encryptionType = EncryptionType.FixedVolumeDrivesExcludingSystemDrive;
                        break;
                }

                string primaryEncryption;
                dictionary.TryGetValue("PrimaryEncryption", out primaryEncryption); // TPM only / TPM+PIN

                string fileContainerSize;
                dictionary.TryGetValue("FileContainerSize", out fileContainerSize);

                string isoFileBackUpPath;
                dictionary.TryGetValue("IsoFileBackUpPath", out isoFileBackUpPath);

                string storeRecoveryKeyInLanvaRen;
                dictionary.TryGetValue("StoreRecoveryKeyInLanvaRen", out storeRecoveryKeyInLanvaRen);
                // string.Compare is case-sensitive here, which gives a three-way result: exactly
                // "True" gives true, exactly "False" gives false, and a missing key, "true" or any
                // other text leaves the value null. A null left operand sorts before "True" and
                // never returns 0, so no separate null check is needed.
                if (string.Compare(storeRecoveryKeyInLanvaRen, "True") == 0)
                {
                    storeRecoveryKeyInAW = true;
                }
                else if (string.Compare(storeRecoveryKeyInLanvaRen, "False") == 0)
                {
                    storeRecoveryKeyInAW = false;
                }

                string enforceAuthenticationPin;
                dictionary.TryGetValue("EnforceAuthenticationPin", out enforceAuthenticationPin);
                // CompareOrdinal needs the exact text "True": "TRUE" and "true" both give false,
                // unlike the case-insensitive flags around it. A missing key gives null, which
                // compares unequal and also yields false.
                var enforceAuthPin = string.CompareOrdinal(enforceAuthenticationPin, "True") == 0;

                int encryptionMethod = 0;
                var fallBackToDefaultMethod = false;
                string encryptionMethodString;
                dictionary.TryGetValue("EncryptionMethod", out encryptionMethodString);
                if (encryptionMethodString != null)
                {
                    // int.Parse throws FormatException on text such as "" or "abc" and
                    // OverflowException beyond the int range; either is caught below, logged and
                    // rethrown. A missing key leaves 0.
                    encryptionMethod = int.Parse(encryptionMethodString);
                }

                string fallBackMethod;
                dictionary.TryGetValue("FallBackToDefaultMethod", out fallBackMethod);
                if (fallBackMethod != null)
                {
                    // Case-insensitive like RealTimeEnforcement, but a missing key gives false
                    // rather than true.
                    fallBackToDefaultMethod = fallBackMethod.Equals("True", StringComparison.OrdinalIgnoreCase);
                }

                // Bitlocker Suspend
                var enableBitlockerSuspend = false;
                // These initial values are what EncryptionDetails receives whenever suspend is
                // disabled, since no suspend key is read in that case.
                SuspendBitlockerTypeEnum suspendBitlockerType = SuspendBitlockerTypeEnum.ImmediatelySuspend;
                var scheduledSuspendStartTime = new WindowsTimePeriodModel();
                var scheduledSuspendEndTime = new WindowsTimePeriodModel();
                ScheduleBitlockerSuspendRepeatTypeEnum scheduledBitlockerRepeatType = ScheduleBitlockerSuspendRepeatTypeEnum.EveryDay;
                List<int> scheduledSelectedDaysOfTheWeek = new List<int>();
                List<DateTime> customSuspendStartTimeList = new List<DateTime>();
                List<DateTime> customSuspendEndTimeList = new List<DateTime>();

                string enableBitlockerSuspendString;
                dictionary.TryGetValue("EnableBitlockerSuspend", out enableBitlockerSuspendString);
                if (enableBitlockerSuspendString != null)
                {
                    enableBitlockerSuspend = enableBitlockerSuspendString.Equals("True", StringComparison.OrdinalIgnoreCase);
                }

                // Every suspend setting is gated by this flag: with suspend off, keys such as
                // SuspendBitlockerType are ignored even if present in the dictionary.
                if (enableBitlockerSuspend)
                {
                    string suspendBitlockerTypeString;
                    dictionary.TryGetValue("SuspendBitlockerType", out suspendBitlockerTypeString);
                    // Enum.TryParse writes the out variable even on failure, setting it to the
                    // enum's zero value. A missing or unrecognized type therefore replaces the
                    // ImmediatelySuspend initializer with that zero value. Names are matched
                    // case-sensitively, and numeric strings are also accepted.
                    Enum.TryParse(suspendBitlockerTypeString, out suspendBitlockerType);

                    if (suspendBitlockerType == SuspendBitlockerTypeEnum.ScheduledSuspend)
                    {
                        // ScheduledSuspend Start Time
                        string scheduledStartTimeString;
                        dictionary.TryGetValue("ScheduledStartTime", out scheduledStartTimeString);
                        if (scheduledStartTimeString != null)
                        {
                            // Only ScanTimeValue is set on the model. The number is stored as
                            // given with no range check, and bad text throws, as with
                            // EncryptionMethod.
                            scheduledSuspendStartTime.ScanTimeValue = int.Parse(scheduledStartTimeString);
                        }

                        // ScheduledSuspend End Time
                        string scheduledEndTimeString;
                        dictionary.TryGetValue("ScheduledEndTime", out scheduledEndTimeString);
                        if (scheduledEndTimeString != null)
                        {
                            // Parsed independently of the start time, so either one can be set
                            // while the other keeps the model's initial state.
                            scheduledSuspendEndTime.ScanTimeValue = int.Parse(scheduledEndTimeString);
                        }

                        string scheduledRepeatTypeString;
                        dictionary.TryGetValue("ScheduledRepeatType", out scheduledRepeatTypeString);
                        // Same TryParse rule as the suspend type: a missing or invalid value
                        // becomes the enum's zero value, not necessarily EveryDay.
                        Enum.TryParse(scheduledRepeatTypeString, out scheduledBitlockerRepeatType);

                        // Selected days of the week list - used only if the repeat type is ondays
                        if (scheduledBitlockerRepeatType == ScheduleBitlockerSuspendRepeatTypeEnum.OnDays)
                        {
                            string scheduledSelectedDaysOfTheWeekString;
                            dictionary.TryGetValue("ScheduledSelectedDaysOfTheWeek", out scheduledSelectedDaysOfTheWeekString);
                            // Each comma-separated piece goes through int.Parse, so "1,3,5" gives
                            // [1, 3, 5] and spaces around numbers are allowed. An empty piece, as
                            // in "1,,3", or an empty string throws and fails the whole profile.
                            if (scheduledSelectedDaysOfTheWeekString != null)
                            {
                                // String has the days separated by comma
                                scheduledSelectedDaysOfTheWeek.AddRange(scheduledSelectedDaysOfTheWeekString.Split(',').Select(int.Parse));
                            }
                        }
                    }
                    else if (suspendBitlockerType == SuspendBitlockerTypeEnum.CustomSuspend)
                    {
                        // Custom Suspend Start Date and Time 
                        string customStartDateTimeString;
                        dictionary.TryGetValue("CustomSuspendStartTime", out customStartDateTimeString);

                        if (customStartDateTimeString != null)
                        {
                            // Each list replaces its empty initializer only when its key is
                            // present. Start and end are parsed separately, so after dropped
                            // entries their counts and positions need not line up.
                            customSuspendStartTimeList = this.ParseDateTimeList(customStartDateTimeString, "CustomSuspendStartTime");
                        }

                        // Custom Suspend End Date and Time 
                        string customEndDateTimeString;
                        dictionary.TryGetValue("CustomSuspendEndTime", out customEndDateTimeString);
                        if (customEndDateTimeString != null)
                        {
                            customSuspendEndTimeList = this.ParseDateTimeList(customEndDateTimeString, "CustomSuspendEndTime");
                        }
                    }
                }

                var encryptRemovableDevices = false;
                string encryptRemovableDevicesString;
                dictionary.TryGetValue("EncryptRemovableDevices", out encryptRemovableDevicesString);
                if (encryptRemovableDevicesString != null)
                {
                    encryptRemovableDevices = encryptRemovableDevicesString.Equals("True", StringComparison.OrdinalIgnoreCase);
                }

                var useSpaceEncryption = false;
                string usedSpaceEncryption;
                dictionary.TryGetValue("UsedSpaceEncryption", out usedSpaceEncryption);

                if (usedSpaceEncryption != null)
                {
                    // Unlike the neighbouring flags, this Equals("True") is ordinal and
                    // case-sensitive, so "true" gives false.
                    useSpaceEncryption = usedSpaceEncryption.Equals("True");
                }

                var recoveryKeyUrl = string.Empty;
                string recoveryKeyUrlString;
                dictionary.TryGetValue("RecoveryKeyUrl", out recoveryKeyUrlString);
                if (recoveryKeyUrlString != null)
                {
                    // A missing key, or a key holding null, leaves string.Empty, so RecoveryKeyUrl
                    // on the details is never null.
                    recoveryKeyUrl = recoveryKeyUrlString;
                }

                // Authentication Mode
                // TPMOnly - 0 | TPM_PIN - 2 
                BitlockerAuthenticationModeType authenticationMode = BitlockerAuthenticationModeType.TPMOnly;
                int minimumPasswordLength = 0;
                int minimumPinLength = 0;
                var usePasswordIfTpmNotAvailable = false;
                string authenticationModeString;
                dictionary.TryGetValue("AuthenticationMode", out authenticationModeString);
                // A missing key is treated as TPMPin, overriding the TPMOnly initializer. A
                // present but unrecognized value goes through Enum.TryParse and becomes the enum's
                // zero value instead.
                if (authenticationModeString == null)
                {
                    authenticationMode = BitlockerAuthenticationModeType.TPMPin;
                }
                else
                {
                    Enum.TryParse(authenticationModeString, out authenticationMode);
                }

                // Minimum Password Length
                string minimumPasswordLengthString;
                dictionary.TryGetValue("MinimumPasswordLength", out minimumPasswordLengthString);
                if (minimumPasswordLengthString != null)
                {
                    // Both lengths are parsed whatever the authentication mode and default to 0;
                    // bad text throws like the other int.Parse calls.
                    minimumPasswordLength = int.Parse(minimumPasswordLengthString);
                }

                // Minimum Pin Length
                string minimumPinLengthString;
                dictionary.TryGetValue("MinimumPinLength", out minimumPinLengthString);
                if (minimumPinLengthString != null)
                {
                    minimumPinLength = int.Parse(minimumPinLengthString);
                }

                // Use Password if TPM is not available
                if (authenticationMode == BitlockerAuthenticationModeType.TPMPin)
                {
                    string usePasswordIfTpmNotAvailableString;
                    dictionary.TryGetValue("UsePasswordIfTpmNotAvailable", out usePasswordIfTpmNotAvailableString);
                    if (usePasswordIfTpmNotAvailableString != null)
                    {
                        usePasswordIfTpmNotAvailable = usePasswordIfTpmNotAvailableString.Equals("True", StringComparison.OrdinalIgnoreCase);
                    }
                }

                // Static recovery key details
                var defaultStaticRecoveryKey = string.Empty;
                int recoveryKeyRotationPeriod = 0; // If not configured in the profile, we will set this to 0
                int recoveryKeyGracePeriod = 0;    // If not configured in the profile, we will set this to 0
                string createStaticBitLockerRecoveryKeyString;
                dictionary.TryGetValue("IsStaticRecoveryKeyEnabled", out createStaticBitLockerRecoveryKeyString);
                // Both static key flags need the exact ordinal text "True"; a missing key or any
                // other casing gives false.
                bool createStaticBitLockerRecoveryKey = string.CompareOrdinal(createStaticBitLockerRecoveryKeyString, "True") == 0;

                string allowRecoveryKeyRotationString;
                dictionary.TryGetValue("AllowRecoveryKeyRotation", out allowRecoveryKeyRotationString);
                bool allowRecoveryKeyRotation = string.CompareOrdinal(allowRecoveryKeyRotationString, "True") == 0;

                string staticRecoveryKeyString;
                dictionary.TryGetValue("StaticRecoveryKey", out staticRecoveryKeyString);
                if (staticRecoveryKeyString != null)
                {
                    // The key text is copied as given, whether or not IsStaticRecoveryKeyEnabled
                    // is "True"; a missing key leaves string.Empty.
                    defaultStaticRecoveryKey = staticRecoveryKeyString;
                }

                string recoveryKeyRotationPeriodString;
                // The key is RecoveryKeyRotateAfter, although the value lands in
                // RecoveryKeyRotationPeriod; renaming either side breaks this mapping.
                dictionary.TryGetValue("RecoveryKeyRotateAfter", out recoveryKeyRotationPeriodString);
                if (recoveryKeyRotationPeriodString != null)
                {
                    recoveryKeyRotationPeriod = int.Parse(recoveryKeyRotationPeriodString);
                }

                string recoveryKeyGracePeriodString;
                dictionary.TryGetValue("RecoveryKeyGracePeriod", out recoveryKeyGracePeriodString);
                if (recoveryKeyGracePeriodString != null)
                {
                    // Rotation and grace periods are parsed even when AllowRecoveryKeyRotation is
                    // false, and both keep 0 when their keys are absent.
                    recoveryKeyGracePeriod = int.Parse(recoveryKeyGracePeriodString);
                }

                // Suspend Encryption Until TPM is initialized
                bool? suspendBitlockerUntilTpmIsInitialized = null;
                string suspendTpmUntilInitializedFlag;
                dictionary.TryGetValue("SuspendBitlockerUntilTpmIsInitialized", out suspendTpmUntilInitializedFlag);
                if (suspendTpmUntilInitializedFlag != null)
                {
                    // bool.Parse accepts "true" or "false" in any casing, with surrounding
                    // whitespace, and throws on anything else, including an empty string. A
                    // missing key leaves null, so the details can tell an absent setting from
                    // false.
                    suspendBitlockerUntilTpmIsInitialized = bool.Parse(suspendTpmUntilInitializedFlag);
                }

                /*
                 `*Device Unenrollment - Encrypt system drive if it was not encrypted during enrollment or encryption failed
                 */
                var systemEncryptionOnUnenrollment = false;
                string systemEncryptionOnUnenroll;
                dictionary.TryGetValue("SystemEncryptionOnUnenrollment", out systemEncryptionOnUnenroll);
                if (systemEncryptionOnUnenroll != null)
                {
                    // Same bool.Parse rules, but a missing key collapses to false instead of null.
                    systemEncryptionOnUnenrollment = bool.Parse(systemEncryptionOnUnenroll);
                }

                bool isBitlockerProfileEnhanced = false;

                // Determine whether profile is enhanced or not

                dictionary.TryGetValue("BitlockerProfileEnhancementFlag", out string isBitlockerProfileEnhancedFlag);
              
                // IsNullOrEmpty lets an empty value count as false instead of reaching bool.Parse,
                // which would throw; text such as "yes" still throws.
                if (!string.IsNullOrEmpty(isBitlockerProfileEnhancedFlag))
                {
                    isBitlockerProfileEnhanced = bool.Parse(isBitlockerProfileEnhancedFlag);
                }
                else
                {
                    isBitlockerProfileEnhanced = false;
                }

                bool  isEnhancedPinAllowedAtStartUp = false; 

                // Determine whether enhanced pin is allowed at StartUp

                dictionary.TryGetValue("AllowEnhancedPinAtStartup", out string isEnhancedPinAllowed);
                if (!string.IsNullOrEmpty(isEnhancedPinAllowed))
                {
                    isEnhancedPinAllowedAtStartUp = bool.Parse(isEnhancedPinAllowed);
                }

                // Bitlocker To Go Changes 
                bool enableBitLockerToGo = false;
                dictionary.TryGetValue("EnableBitLockerToGoSupport", out string isBitLockerToGoEnabled);
                if(!string.IsNullOrEmpty(isBitLockerToGoEnabled))
                {
                    // Same guard as the enhancement flags: null or empty means false, and any
                    // other text goes through bool.Parse.
                    enableBitLockerToGo = bool.Parse(isBitLockerToGoEnabled);
                }
                 // Determines whether to use whole disk encryption for BL To go 
                 bool bitLockerToGoUsedSpaceEncryption = true;
                if (dictionary.TryGetValue("BitLockerToGoUsedSpaceEncryption", out string bitLockerToGoUsedSpaceEncryptionStr))
                {
                    // TryParse writes the out variable before the right side reads it. Example:
                    // "False" parses, so the result is false. "abc" fails to parse, so the
                    // negation is true and short-circuits to true, keeping the default. A missing
                    // key never enters this block and also leaves true.
                    bitLockerToGoUsedSpaceEncryption = !bool.TryParse(bitLockerToGoUsedSpaceEncryptionStr, out bitLockerToGoUsedSpaceEncryption) || bitLockerToGoUsedSpaceEncryption;
                }
                // Determines the encryption method for BL To go 
                int bitLockerToGoEncryptionMethod = 3;
                if(dictionary.TryGetValue("BitLockerToGoEncryptionMethod", out string bitLockerToGoEncryptionMethodStr))
                {
                    // Any text that is not an int, including an empty value, falls back to 3, the
                    // same value used when the key is missing. Parsed numbers are taken without a
                    // range check.
                    bitLockerToGoEncryptionMethod = int.TryParse(bitLockerToGoEncryptionMethodStr, out int encryptionMethodvalue) ? encryptionMethodvalue : 3;
                }
                // Determines the enterance dialog min pin length
                int bitLockerToGoMinPasswordLength = 8;
                if (dictionary.TryGetValue("BitLockerToGoMinPasswordLength", out string bitlockerToGoMinPasswordLengthStr))
                {
                    // Same pattern with a fallback of 8: "12" gives 12, while "" or "abc" gives 8.
                    bitLockerToGoMinPasswordLength = int.TryParse(bitlockerToGoMinPasswordLengthStr, out int bitlockerToGoMinimumLength) ? bitlockerToGoMinimumLength : 8;
                }
                bool shouldEnforceProtectorsInRegistry = false;
                if (dictionary.TryGetValue("ShouldEnforceProtectorsInRegistry", out string shouldEnforceProtectorsInRegistryStr))
                {
                    // No empty-string guard here: once the key is present, bool.Parse throws on an
                    // empty or non-boolean value, which fails the whole profile.
                    shouldEnforceProtectorsInRegistry = bool.Parse(shouldEnforceProtectorsInRegistryStr);
                }

                    bool loadOnlyInDeviceContext = false;
                if (dictionary.TryGetValue("LoadedOnlyDeviceContext", out var loadOnlyInDeviceContextValue))
                {
                    // Reads the key LoadedOnlyDeviceContext with the same unguarded bool.Parse; a
                    // missing key means false.
                    loadOnlyInDeviceContext = bool.Parse(loadOnlyInDeviceContextValue);
                }

                // Nothing is assigned to profileEntity until every setting has parsed. A throw
                // anywhere above leaves EncryptionDetails unset, and the catch below then
                // rethrows it.
                profileEntity.EncryptionDetails = new EncryptionDetails()
                {
                    EncryptionType = encryptionType,
                    StoreRecoveryKey = storeRecoveryKeyInAW,

                    EnforceAuthenticationPin = enforceAuthPin,

                    // Bitlocker Suspend
                    EnableBitlockerSuspend = enableBitlockerSuspend,
                    SuspendBitlockerType = suspendBitlockerType,
                    ScheduledSuspendStartTime = scheduledSuspendStartTime,
                    ScheduledSuspendEndTime = scheduledSuspendEndTime,
                    ScheduledBitlockerRepeatType = scheduledBitlockerRepeatType,
                    ScheduledSelectedDaysOfTheWeek = scheduledSelectedDaysOfTheWeek,
                    CustomSuspendStartTimeList = customSuspendStartTimeList,
                    CustomSuspendEndTimeList = customSuspendEndTimeList,

                    EncryptRemovableDevices = encryptRemovableDevices,
                    UsedSpaceEncryption = useSpaceEncryption,
                    RecoveryKeyUrl = recoveryKeyUrl,

                    // Authentication Mode
                    AuthenticationMode = authenticationMode,
                    MinimumPasswordLength = minimumPasswordLength,
                    MinimumPinLength = minimumPinLength,
                    UsePasswordIfTpmNotAvailable = usePasswordIfTpmNotAvailable,

                    // Static recovery key details
                    CreateStaticBitLockerRecoveryKey = createStaticBitLockerRecoveryKey,
                    AllowRecoveryKeyRotation = allowRecoveryKeyRotation,
                    StaticRecoveryKey = defaultStaticRecoveryKey,
                    RecoveryKeyRotationPeriod = recoveryKeyRotationPeriod,
                    RecoveryKeyGracePeriod = recoveryKeyGracePeriod,
                    EncryptionMethod = encryptionMethod,
                    FallBackToDefaultMethod = fallBackToDefaultMethod,
                    RealTimeEnforcement = realTime,
                    SuspendBitlockeUntilTpmIsInitialized = suspendBitlockerUntilTpmIsInitialized,

                    // Device Unenrollment - Encrypt system drive if it was not encrypted during enrollment or encryption failed
                    SystemEncryptionOnUnenrollment = systemEncryptionOnUnenrollment,

                    IsBitlockerProfileEnhanced = isBitlockerProfileEnhanced,

                    IsEnhancedPinAllowedAtStartup = isEnhancedPinAllowedAtStartUp,

                    EnableBitLockerToGoSupport = enableBitLockerToGo,

                    BitLockerToGoUsedSpaceEncryption = bitLockerToGoUsedSpaceEncryption,

                    BitLockerToGoEncryptionMethod = bitLockerToGoEncryptionMethod,

                    BitLockerToGoMinPasswordLength= bitLockerToGoMinPasswordLength,

                    ShouldEnforceProtectorsInRegistry = shouldEnforceProtectorsInRegistry,
                    LoadedOnlyDeviceContext = loadOnlyInDeviceContext,
                };
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so a bad value such as a non-numeric
                // EncryptionMethod surfaces as an exception rather than an entity without
                // EncryptionDetails.
                this.logger.LogError(ex, "Unable to fetch encryption profile.");
                throw;
            }

            return profileEntity;
        }

        /// <summary>
        /// Helper method to parser List of dateTime.
        /// </summary>
        /// <param name="dateListString">dateList string.</param>
        /// <param name="fieldName">FieldName.</param>
        /// <returns>List of dateTime.</returns>
        private List<DateTime> ParseDateTimeList(string dateListString, string fieldName)
        {
            // A fresh list is created on each call, so a null input, or input where every entry
            // fails, yields an empty list rather than null.
            List<DateTime> dates = new List<DateTime>();

            if (dateListString != null)
            {
                // Entries are split on '|' with no trimming or removal of empty entries. An empty
                // piece fails TryParse and is logged and skipped rather than thrown.
                string[] dateArray = dateListString.Split('|');
                foreach (string datestring in dateArray)
                {
                    // Parsing uses the invariant culture, so results do not depend on the
                    // machine's regional settings. With DateTimeStyles.None, a value without an
                    // offset keeps Kind Unspecified.
                    if (DateTime.TryParse(datestring, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime parsedDate))
                    {
                        dates.Add(parsedDate);
                    }
                    else
                    {
                        // The structured warning names the field and the rejected text, and
                        // parsing continues, so three entries with one bad one give a two-element
                        // list.
                        this.logger.LogWarning("Failed to parse {FieldName} date: {DateString}. Skipping this date.", fieldName, datestring);
                    }
                }
            }

            return dates;
        }
    }
}
