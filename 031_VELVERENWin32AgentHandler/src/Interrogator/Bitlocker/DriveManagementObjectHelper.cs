/*
 * Turns raw results of BitLocker encryptable-volume calls into values the agent reports. Many
 * public methods make a single IEncryptableVolume call and log its return code and outputs. They
 * then map the output through a helper that takes a success flag, falling back to a neutral value
 * when the code is not Success: an empty string, 0, false, FullyDecrypted, the enum's zero value
 * or an empty array. Protector listing walks the volume's protector IDs, asks each one's type and
 * reads numeric passwords where needed. The store-backed variant also attaches generation times
 * from not-yet-uploaded records, rewriting old time strings in the store as it goes. Volume ID and
 * type parsing work on strings alone.
 */
using LanvaRen.UEM.SamplesDataModel.BitLocker;
using Core.Business;
using Core.MasterData;
using Core.Model;
using Google.Protobuf.WellKnownTypes;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using Enum = System.Enum;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker
{
    public class DriveManagementObjectHelper : IDriveManagementObjectHelper
    {
        private readonly ILogger<DriveManagementObjectHelper> logger;
        private readonly IBitLockerProtectorBusiness bitLockerProtectorBusiness;
        /// <summary>
        /// Returned by GetIdentificationField in place of the field whenever the platform call does
        /// not report Success.
        /// </summary>
        private const string IdentificationFieldExceptionString = "Unknown";
        /// <summary>
        /// Static, so one semaphore is shared by every instance in the process. At most one
        /// GetKeyProtectorsAsync runs at a time, which serialises its volume queries and the store
        /// reads and writes it makes.
        /// </summary>
        private static readonly SemaphoreSlim LockObject = new SemaphoreSlim(1, 1);

        public DriveManagementObjectHelper(IBitLockerProtectorBusiness bitLockerProtectorBusiness, ILogger<DriveManagementObjectHelper> logger)
        {
            this.logger = logger;
            this.bitLockerProtectorBusiness = bitLockerProtectorBusiness;
        }

        public string GetBitLockerVersion(IEncryptableVolume encryptableVolume)
        {
            (uint returnValue, uint version) = encryptableVolume.GetVersion();
            logger.LogInformation("MMI call Result. MethodName:GetVersion; ReturnValue:{ReturnValue}; Version:{Version}", returnValue, version);
            // The uint is boxed and turned to text only on success; a failed call yields an empty
            // string rather than the number.
            return GetBitLockerVersion(returnValue == (uint)ManagementMethodErrorCodes.Success, version);
        }

        public ConversionStatusType GetConversionStatus(bool result, uint status)
        {
            if (result)
            {
                // The platform's statuses: 0 fully decrypted, 1 fully encrypted, 2 and 3 encryption
                // and decryption in progress, 4 and 5 the same paused.
                if (status == 2)
                {
                    return ConversionStatusType.EncryptionInProgress;
                }
                else if (status == 0)
                {
                    return ConversionStatusType.FullyDecrypted;
                }
                else if (status == 1)
                {
                    return ConversionStatusType.FullyEncrypted;
                }
                else if (status == 3)
                {
                    return ConversionStatusType.DecryptionInProgress;
                }
                else if (status == 4 || status == 5)
                {
                    return ConversionStatusType.Paused;
                }
            }
            // A failed call and any other status both report FullyDecrypted, so a query error
            // looks the same as an unencrypted volume.
            return ConversionStatusType.FullyDecrypted;
        }

        /// <summary>
        /// Returns both the status and the percentage from one GetConversionStatus call, whereas
        /// the separate status and percentage paths would each query the volume.
        /// </summary>
        public (ConversionStatusType Type, int Status) GetConversionStatus(IEncryptableVolume encryptableVolume)
        {
            (uint returnValue, uint conversionStatus, uint encryptionFlag, uint encryptionPercentage, uint wipingStatus, uint wipingPercentage) = encryptableVolume.GetConversionStatus(0u);
            logger.LogInformation("MMI call Result. MethodName:GetConversionStatus; ReturnValue:{ReturnValue}; PrecisionFactor:{PrecisionFactor}; ConversionStatus:{ConversionStatus}; EncryptionFlags:{EncryptionFlags}; EncryptionPercentage:{EncryptionPercentage};", returnValue, 0, conversionStatus, encryptionFlag, encryptionPercentage);
            bool result = returnValue == (uint)ManagementMethodErrorCodes.Success;

            // The same success flag gates both mappings, so a failed call gives FullyDecrypted
            // together with 0.
            ConversionStatusType retConversionStatus = GetConversionStatus(result, conversionStatus); ;
            int retEncryptionPercentage = GetEncryptionPercentage(result, encryptionPercentage);

            return (retConversionStatus, retEncryptionPercentage);
        }

        /// <summary>
        /// Enum.TryParse accepts the text either as a member name, case-insensitively, or as a
        /// number, so the uint 3 arrives as "3" and parses to the member with value 3. A failed
        /// call or a failed parse leaves default(EncryptionMethodType), the enum's zero value. If a
        /// number parses but names no member, the warning is logged and that undefined value is
        /// still returned.
        /// </summary>
        public EncryptionMethodType GetEncryptionMethod(bool result, object encryptionMethod)
        {
            // Retrieves the enum value that represents the specified value in the provided enum type.

            EncryptionMethodType parsedMethod = default;
            if (result)
            {
                // A null encryptionMethod gives a null string, which TryParse rejects, so it ends
                // in the warning; when result is false no warning is logged.
                if (!Enum.TryParse(encryptionMethod?.ToString(), true, out parsedMethod) ||
                    !Enum.IsDefined(typeof(EncryptionMethodType), parsedMethod))
                {
                    logger.LogWarning("GetEncryptionMethod returned Unknown. This might refer that volume has been fully or partially encrypted with an unknown algorithm");
                }
            }
            return parsedMethod;
        }

        public EncryptionMethodType GetEncryptionMethod(IEncryptableVolume encryptableVolume)
        {
            (uint returnValue, uint encryptionMethodType, uint aggregatedEncryptionMethodType, string encryptionMethodName) = encryptableVolume.GetEncryptionMethod();
            logger.LogInformation("MMI call Result. MethodName:GetEncryptionMethod; ReturnValue:{ReturnValue}; EncryptionMethod:{EncryptionMethod}", returnValue, encryptionMethodType);
            return GetEncryptionMethod(returnValue == (uint)ManagementMethodErrorCodes.Success, encryptionMethodType);
        }

        /// <summary>
        /// Makes its own GetConversionStatus call; when the status is also needed, the tuple
        /// overload avoids a second query.
        /// </summary>
        public int GetEncryptionPercentage(IEncryptableVolume encryptableVolume)
        {
            (uint returnValue, uint conversionStatus, uint encryptionFlag, uint encryptionPercentage, uint wipingStatus, uint wipingPercentage) = encryptableVolume.GetConversionStatus(0u);
            logger.LogInformation("MMI call Result. MethodName:GetConversionStatus; ReturnValue:{ReturnValue}; PrecisionFactor:{PrecisionFactor}; EncryptionPercentage:{EncryptionPercentage}", returnValue, 0, encryptionPercentage);
            bool result = returnValue == (uint)ManagementMethodErrorCodes.Success;
            return GetEncryptionPercentage(result, encryptionPercentage);
        }

        /// <summary>
        /// A non-Success return replaces the field with "Unknown", while a successful call passes
        /// the field through unchanged, even if it is null.
        /// </summary>
        public string GetIdentificationField(IEncryptableVolume encryptableVolume)
        {
            (uint returnValue, string identificationField) = encryptableVolume.GetIdentificationField();
            logger.LogInformation("MMI call Result. MethodName:GetIdentificationField; ReturnValue:{ReturnValue}; IdentificationField:{IdentificationField}", returnValue, identificationField);
            return GetIdentificationField(returnValue == (uint)ManagementMethodErrorCodes.Success, identificationField);
        }

        /// <summary>
        /// Returns only protectors that exist on the volume and also have a stored record with
        /// status NotYetUploaded. Numerical-password entries carry the recovery password read from
        /// the volume, TPM entries carry an empty one, and both carry the stored generation time.
        /// Protectors of any other type are left out. Any exception is logged and gives null rather
        /// than an empty list, so callers must check for null.
        /// </summary>
        public async Task<IEnumerable<KeyProtector>> GetKeyProtectorsAsync(IEncryptableVolume encryptableVolume)
        {
            try
            {
                // Held across every await below, including the store read and any store write,
                // until the finally releases it.
                await LockObject.WaitAsync().ConfigureAwait(false);
                var protectors = new List<KeyProtector>();
                // AllTypes asks for every protector on the volume; a failed call comes back as an
                // empty array, which skips the loop and returns an empty list.
                var keyProtectorIds = GetSpecifiedKeyProtectors(encryptableVolume, ProtectorType.AllTypes);
                // Read once before the loop; each protector ID is then matched against this list
                // in memory.
                var userRecoveryKeysList = await bitLockerProtectorBusiness.GetBitLockerProtectorModelAsync(BitlockerProtectorStatus.NotYetUploaded);
                if (keyProtectorIds != null && keyProtectorIds.Any())
                {
                    foreach (var protectorId in keyProtectorIds)
                    {
                        var protectorType = GetKeyProtectorType(encryptableVolume, protectorId);
                        logger.LogDebug("Protector type -  {protectorType}", protectorType);

                        // Matching is by exact, case-sensitive ID string, and if several stored
                        // records share an ID only the first is used.
                        var bitlockerProtectorModel = userRecoveryKeysList.FirstOrDefault(v => v.ProtectorId == protectorId);
                        if (bitlockerProtectorModel != null && protectorType == ProtectorType.NumericalPassword)
                        {
                            // May rewrite the stored record's time string as a side effect; see
                            // GetBitLockerGeneratedTimeStampAsync.
                            var generatedTime = await GetBitLockerGeneratedTimeStampAsync(bitlockerProtectorModel).ConfigureAwait(false);
                            var recoveryKey = GetNumericPassword(encryptableVolume, protectorId);
                            // Timestamp.FromDateTime rejects a DateTime whose Kind is not Utc, so
                            // the parsed time is relabelled as Utc without shifting its clock
                            // value. A DateTime.MinValue from an unparsable string becomes the
                            // earliest timestamp Protobuf allows.
                            protectors.Add(new KeyProtector()
                            {
                                KeyProtectorId = protectorId,
                                KeyProtectorType = KeyProtectorType.NumericalPassword,
                                RecoveryKey = recoveryKey,
                                GeneratedTime = Timestamp.FromDateTime(DateTime.SpecifyKind(generatedTime, DateTimeKind.Utc)),
                            });
                        }
                        else if (bitlockerProtectorModel != null && protectorType == ProtectorType.Tpm)
                        {
                            var generatedTime = await GetBitLockerGeneratedTimeStampAsync(bitlockerProtectorModel).ConfigureAwait(false);
                            protectors.Add(new KeyProtector()
                            {
                                KeyProtectorId = protectorId,
                                KeyProtectorType = KeyProtectorType.Tpm,
                                RecoveryKey = string.Empty,
                                GeneratedTime = Timestamp.FromDateTime(DateTime.SpecifyKind(generatedTime, DateTimeKind.Utc)),
                            });
                        }
                    }
                }
                return protectors;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while fetching key protectors.");
                return null;
            }
            finally
            {
                LockObject.Release();
            }
        }
        
        /// <summary>
        /// True only when the call succeeds and the status is nonzero. Convert.ToBoolean treats
        /// every nonzero uint as true, so statuses 1 and 2 both give true, and a failed call gives
        /// false.
        /// </summary>
        public bool GetLockStatus(IEncryptableVolume encryptableVolume)
        {
            (uint returnValue, uint lockStatus) = encryptableVolume.GetLockStatus();
            logger.LogInformation("MMI call Result. MethodName:GetLockStatus; ReturnValue:{ReturnValue}; LockStatus:{LockStatus};", returnValue, lockStatus);
            return GetLockStatus(returnValue == (uint)ManagementMethodErrorCodes.Success, lockStatus);
        }

        /// <summary>
        /// Returns the password as the volume gave it, whatever the return code; the log line
        /// records only the protector ID, not the password.
        /// </summary>
        public string GetNumericPassword(IEncryptableVolume encryptableVolume, string keyProtectorId)
        {
            (uint returnValue, string numericalPassword) = encryptableVolume.GetKeyProtectorNumericalPassword(keyProtectorId);
            logger.LogInformation("MMI call Result. MethodName:GetKeyProtectorNumericalPassword; ReturnValue:{ReturnValue}; VolumeKeyProtectorID:{VolumeKeyProtectorID}", returnValue, keyProtectorId);
            return numericalPassword;
        }

        /// <summary>
        /// Only a status of exactly 1 on a successful call gives true; 0, any other value or a
        /// failed call give false.
        /// </summary>
        public bool GetProtectionStatus(IEncryptableVolume encryptableVolume)
        {
            (uint returnValue, uint protectionStatus) = encryptableVolume.GetProtectionStatus();
            logger.LogInformation("MMI call Result. MethodName:GetProtectionStatus; ReturnValue:{ReturnValue}; ProtectionStatus:{ProtectionStatus};", returnValue, protectionStatus);
            return GetProtectionStatus(returnValue == (uint)ManagementMethodErrorCodes.Success, protectionStatus);
        }

        /// <summary>
        /// The suspend count goes through a string round trip to int; see the private overload for
        /// the range limit.
        /// </summary>
        public int GetRebootRemainingCount(IEncryptableVolume encryptableVolume)
        {
            (uint returnValue, uint suspendCount) = encryptableVolume.GetSuspendCount();
            logger.LogInformation("MMI call Result. MethodName:GetSuspendCountGetSuspendCount; ReturnValue:{ReturnValue}; SuspendCount:{SuspendCount};", returnValue, suspendCount);
            return GetRebootRemainingCount(returnValue == (uint)ManagementMethodErrorCodes.Success, suspendCount);
        }

        /// <summary>
        /// Takes no lock, consults no stored records and sets no generation time. Each protector of
        /// the queried type whose own type reads back as numerical password is returned with its
        /// recovery password. The GetKeyProtectors return code is only logged, and any exception
        /// yields null.
        /// </summary>
        public IEnumerable<KeyProtector> GetRemovableDriveKeyProtectors(IEncryptableVolume encryptableVolume)
        {
            try
            {
                var protectors = new List<KeyProtector>();
                (uint returnValue, string[] volumeKeyProtectorIDs) = encryptableVolume.GetKeyProtectors(3u);
                string numericalPasswordIds = string.Join(", ", volumeKeyProtectorIDs);
                logger.LogInformation("MMI call Result. MethodName:GetKeyProtectors; ReturnValue:{ReturnValue}; KeyProtectorType:{KeyProtectorType}; VolumeKeyProtectorID:{VolumeKeyProtectorID}", returnValue, 3u, numericalPasswordIds);
                if (volumeKeyProtectorIDs != null && volumeKeyProtectorIDs.Any())
                {
                    foreach (var protectorId in volumeKeyProtectorIDs)
                    {
                        var protectorType = GetKeyProtectorType(encryptableVolume, protectorId);
                        logger.LogDebug("Protector type -  {protectorType}", protectorType);

                        // Each ID is rechecked with its own type query, so only numerical-password
                        // protectors reach the list.
                        if (protectorType == ProtectorType.NumericalPassword)
                        {
                            var recoveryKey = GetNumericPassword(encryptableVolume, protectorId);
                            protectors.Add(new KeyProtector()
                            {
                                KeyProtectorId = protectorId,
                                KeyProtectorType = KeyProtectorType.NumericalPassword,
                                RecoveryKey = recoveryKey
                            });
                        }
                    }
                }
                return protectors;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while fetching key protectors.");
                return null;
            }
        }

        /// <summary>
        /// The IDs are returned only when the call reports Success; otherwise the private overload
        /// returns an empty array in their place.
        /// </summary>
        public string[] GetSpecifiedKeyProtectors(IEncryptableVolume encryptableVolume, ProtectorType type)
        {
            (uint returnValue, string[] volumeKeyProtectorIDs) = encryptableVolume.GetKeyProtectors((uint)type);
            string numericalPasswordIds = string.Join(", ", volumeKeyProtectorIDs);
            logger.LogInformation("MMI call Result. MethodName:GetKeyProtectors; ReturnValue:{ReturnValue}; KeyProtectorType:{KeyProtectorType}; VolumeKeyProtectorID:{VolumeKeyProtectorID}", returnValue, (uint)type, numericalPasswordIds);
            return GetSpecifiedKeyProtectors(returnValue == (uint)ManagementMethodErrorCodes.Success, volumeKeyProtectorIDs);
        }

        /// <summary>
        /// The lazy pattern captures the text between the first '{' and the next '}', so
        /// "x{ab12}y{cd34}" gives "ab12". With no braces, Matches is empty and indexing it throws.
        /// That, a null input or any other exception is caught and yields an empty string.
        /// </summary>
        public string GetVolumeID(string rawValue)
        {
            try
            {
                var volumeIdpattern = "{(.*?)}";
                // A leading '{' not followed by a count is read by .NET regex as a literal brace.
                var rg = new Regex(volumeIdpattern);
                return rg.Matches(rawValue)[0].Groups[1].Value;
            }
            catch
            {
                return string.Empty;
            }
        }

        public string GetVolumeIdentifier(string rawVolumeId)
        {
            return GetVolumeID(rawVolumeId);
        }

        /// <summary>
        /// int.Parse throws on null or non-numeric text, and nothing here catches it; any integer
        /// is cast even if VolumeType names no member for it.
        /// </summary>
        public VolumeType GetVolumeType(string volumeType)
        {
            return (VolumeType)int.Parse(volumeType);
        }

        /// <summary>
        /// Returns the flag as reported regardless of the return code, whereas
        /// IsKeyProtectorAvailable below also requires Success.
        /// </summary>
        public bool IsAutoUnlockEnabled(IEncryptableVolume encryptableVolume)
        {
            (uint returnValue, bool isAutoUnlockEnabled, string volumeKeyProtectorID) = encryptableVolume.IsAutoUnlockEnabled();
            logger.LogInformation("MMI call Result. MethodName:IsAutoUnlockEnabled; ReturnValue:{ReturnValue}; IsAutoUnlockEnabled:{IsAutoUnlockEnabled}; VolumeKeyProtectorID:{VolumeKeyProtectorID}", returnValue, isAutoUnlockEnabled, volumeKeyProtectorID);
            return isAutoUnlockEnabled;
        }

        public bool IsKeyProtectorAvailable(IEncryptableVolume encryptableVolume, ProtectorType protectorType)
        {
            (uint returnValue, bool isKeyProtectorAvailable) = encryptableVolume.IsKeyProtectorAvailable((uint)protectorType);
            logger.LogInformation("MMI call Result. MethodName:IsKeyProtectorAvailable; ReturnValue:{ReturnValue}; KeyProtectorType:{KeyProtectorType}; IsKeyProtectorAvailable:{IsKeyProtectorAvailable}", returnValue, (uint)protectorType, isKeyProtectorAvailable);
            return returnValue == (uint)ManagementMethodErrorCodes.Success
                   && isKeyProtectorAvailable;
        }

        /// <summary>
        /// Disables protection first, then deletes every protector; the disable result is only
        /// logged, so the returned flag reflects deletion alone. If deletion returns the
        /// auto-unlock status code, the auto-unlock keys are cleared and deletion is retried. In
        /// that branch the result is the ClearAllAutoUnlockKeys outcome, and the retry's code is
        /// only logged. Exceptions are logged and return false.
        /// </summary>
        public bool RemoveAllProtectors(IEncryptableVolume encryptableVolume)
        {
            try
            {
                var disableKeyProtectors = encryptableVolume.DisableKeyProtectors(0u);
                logger.LogInformation("MMI call Result. MethodName:DisableKeyProtectors; ReturnValue:{ReturnValue}; DisableCount:{DisableCount}", disableKeyProtectors, 0);
                var deleteKeyProtectors = encryptableVolume.DeleteKeyProtectors();
                logger.LogInformation("MMI call Result. MethodName:DeleteKeyProtectors; ReturnValue:{ReturnValue}", deleteKeyProtectors);
                var result = deleteKeyProtectors == (uint)ManagementMethodErrorCodes.Success;
                if (deleteKeyProtectors == StatusCodes.AutoUnlockErrorDeleteKeyProtectors)
                {
                    deleteKeyProtectors = encryptableVolume.ClearAllAutoUnlockKeys();
                    logger.LogInformation("MMI call Result. MethodName:ClearAllAutoUnlockKeys; ReturnValue:{ReturnValue}", deleteKeyProtectors);
                    result = deleteKeyProtectors == (uint)ManagementMethodErrorCodes.Success;
                    var deleteProtectors = encryptableVolume.DeleteKeyProtectors();
                    logger.LogInformation("MMI call Result. MethodName:DeleteKeyProtectors; ReturnValue:{ReturnValue}", deleteProtectors);
                }
                return result;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception caught while deleting protectors.");
                return false;
            }
        }

        /// <summary>
        /// Tries three parses in order. The first is the format
        /// UpdateBitLockerGeneratedTimeStampAsync writes, where Z is a literal character and the
        /// result has Kind Unspecified. The second covers older entries, using each culture's
        /// short-date plus long-time pattern; a hit is saved back in the first format so later
        /// reads take the first path, and is returned even if that save fails. The last is a
        /// general invariant-culture parse, with DateTime.MinValue when all three fail.
        /// </summary>
        private async Task<DateTime> GetBitLockerGeneratedTimeStampAsync(BitLockerProtectorModel bitLockerProtectorModel)
        {
            var invariantCulture = CultureInfo.InvariantCulture;
            if (DateTime.TryParseExact(bitLockerProtectorModel.GenerationTime, "yyyy-MM-ddTHH:mm:ssZ", invariantCulture,
                DateTimeStyles.None, out DateTime generationTime))
            {
                return generationTime;
            }

            logger.LogDebug("Found Old generated time entry for protectorId -  {protectorId}",
                bitLockerProtectorModel.ProtectorId);
            // Built again on every call that reaches this point, from every culture the system
            // knows, with Distinct dropping cultures that share the same pattern pair. The
            // patterns are applied with the invariant culture, so their '/' and ':' placeholders
            // match the invariant separators.
            var deprecatedFormats = CultureInfo.GetCultures(CultureTypes.AllCultures).
                Select(c => c.DateTimeFormat.ShortDatePattern + " " + c.DateTimeFormat.LongTimePattern).Distinct().ToArray();

            // AdjustToUniversal converts any time-zone information in the string to UTC before the
            // value is saved and returned.
            if (DateTime.TryParseExact(bitLockerProtectorModel.GenerationTime, deprecatedFormats, invariantCulture,
                DateTimeStyles.AdjustToUniversal, out generationTime))
            {
                var updatedStatus = await UpdateBitLockerGeneratedTimeStampAsync(bitLockerProtectorModel, generationTime).ConfigureAwait(false);
                logger.LogDebug("Status for updating old generated time entry for protectorId -  {protectorId} is {isUpdateSuccessful}", bitLockerProtectorModel.ProtectorId, updatedStatus);
                return generationTime;
            }

            return (DateTime.TryParse(bitLockerProtectorModel.GenerationTime, invariantCulture, DateTimeStyles.None, out generationTime))
                ? generationTime : DateTime.MinValue;
        }

        /// <summary>
        /// Changes the passed model's GenerationTime before saving, so the in-memory record holds
        /// the new format even when the save reports failure. The caller uses the returned flag
        /// only in a debug log.
        /// </summary>
        private async Task<bool> UpdateBitLockerGeneratedTimeStampAsync(BitLockerProtectorModel bitlockerProtectorModel, DateTime generationTime)
        {
            bitlockerProtectorModel.GenerationTime = generationTime.ToString(
                    "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            var success = await bitLockerProtectorBusiness.SaveBitLockerProtectorAsync(bitlockerProtectorModel);
            logger.LogDebug("Bitlocker: Updated Generated TimeStamp - {success} for ProtectorId - {protectorId}",
                                                                             success, bitlockerProtectorModel.ProtectorId);
            if (!success)
            {
                logger.LogDebug("DB_Store failed: BitLocker Generated TimeStamp for Protector Id - {protectorId}",
                                                bitlockerProtectorModel.ProtectorId);
            }
            return success;
        }

        private string GetBitLockerVersion(bool retVal, object version)
        {
            if (retVal)
            {
                return version.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// On success the value is parsed from its text and multiplied by 100, so 37 becomes 3700.
        /// A failed call, a null value or text that does not fit an int gives 0.
        /// </summary>
        private int GetEncryptionPercentage(bool result, object encryptionPercentage)
        {
            if (result)
            {
                if (int.TryParse(encryptionPercentage?.ToString(), out int encryptionPercentageInt))
                {
                    return encryptionPercentageInt * 100;
                }
            }

            return 0;
        }

        private string GetIdentificationField(bool result, string identificationField)
        {
            if (result)
            {
                return identificationField;
            }

            return IdentificationFieldExceptionString;
        }

        /// <summary>
        /// The uint goes through its decimal text to int. A value above int.MaxValue fails
        /// TryParse, leaves 0 and so maps to (ProtectorType)0. The cast does not check that the
        /// number names a member, and the return code is only logged.
        /// </summary>
        private ProtectorType GetKeyProtectorType(IEncryptableVolume encryptableVolume, string keyProtectorId)
        {
            (uint returnValue, uint keyProtectorType) = encryptableVolume.GetKeyProtectorType(keyProtectorId);
            logger.LogInformation("MMI call Result. MethodName:GetKeyProtectorType; ReturnValue:{ReturnValue}; VolumeKeyProtectorID:{VolumeKeyProtectorID}; KeyProtectorType:{KeyProtectorType}", returnValue, keyProtectorId, keyProtectorType);
            int.TryParse(keyProtectorType.ToString(), out int protectorTypeValue);
            return (ProtectorType)protectorTypeValue;
        }

        private bool GetLockStatus(bool result, uint lockStatus)
        {
            return result && Convert.ToBoolean(lockStatus);
        }

        private bool GetProtectionStatus(bool result, uint protectionStatus)
        {
            return result && protectionStatus == 1u;
        }

        /// <summary>
        /// Uses the same string round trip as GetKeyProtectorType: counts above int.MaxValue give
        /// 0, just as a failed call or a failed parse does.
        /// </summary>
        private int GetRebootRemainingCount(bool result, object suspendCount)
        {
            if (result)
            {
                if (int.TryParse(suspendCount.ToString(), out int rebootCount))
                {
                    return rebootCount;
                }
            }

            return 0;
        }

        private string[] GetSpecifiedKeyProtectors(bool result, string[] volumeKeyProtectorID)
        {
            if (result)
            {
                return volumeKeyProtectorID;
            }

            return Array.Empty<string>();
        }
    }
}
