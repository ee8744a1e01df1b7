/*
 * Collects BitLocker details for the device's encryptable volumes. The volume list comes from the
 * device management provider, and the drive helper supplies each per-volume value. Fixed and OS
 * volumes are read live into BitlockerDriveDetail records that are tagged with a profile key and a
 * suspension state taken from agent settings. Removable drives are read live as one flat model per
 * key protector. They can also be rebuilt from stored rows, one detail per volume with its
 * protectors regrouped. Most readers catch failures, log them, and return null instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.SamplesDataModel.BitLocker;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker
{
    /// <inheritdoc/>
    public class DriveDetailsProvider : IDriveDetailsProvider
    {
        /// <summary>
        /// Used by every method to record per-volume failures and suspension decisions.
        /// </summary>
        private readonly ILogger<DriveDetailsProvider> logger;
        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly IDriveManagementObjectHelper driveManagementObjectHelper;
        /// <summary>
        /// Agent settings store that supplies the BitLocker profile key and the
        /// scheduled-suspension flag.
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingsProvider;
        /// <summary>
        /// Store of removable-drive rows and their protectors that
        /// GetRemovableDriveDetailsFromDBAsync reads back.
        /// </summary>
        private readonly IBitlockerRemovableDriveBusiness bitlockerRemovableDriveBusiness;
        private readonly IDellDdpeSample dellDdpeSample;

        public DriveDetailsProvider(
            IDeviceManagementProvider deviceManagementProvider,
            IDriveManagementObjectHelper driveManagementObjectHelper,
            IAgentSettingBusiness agentSettingsProvider,
            IBitlockerRemovableDriveBusiness bitlockerRemovableDriveBusiness,
            IDellDdpeSample dellDdpeSample,
            ILogger<DriveDetailsProvider> logger)
        {
            this.deviceManagementProvider = deviceManagementProvider;
            this.driveManagementObjectHelper = driveManagementObjectHelper;
            this.agentSettingsProvider = agentSettingsProvider;
            this.bitlockerRemovableDriveBusiness = bitlockerRemovableDriveBusiness;
            this.dellDdpeSample = dellDdpeSample;
            this.logger = logger;
        }

        /// <summary>
        /// Passes the provider's list straight through, and GetRemovableDriveDetails filters it.
        /// </summary>
        public ICollection<IEncryptableVolume> GetEncryptableVolumes()
        {
            return deviceManagementProvider.GetEncryptableVolumes();
        }

        /// <copydoc cref="IDriveDetailsProvider.GetDriveLetterFromVolumeByProtectorID(string)"/>
        public string GetDriveLetterFromVolumeByProtectorID(string protectorID)
        {
            // The volume list is fetched again on every call, so the lookup reflects the drives
            // present at that moment.
            foreach (IEncryptableVolume encryptableVolume in deviceManagementProvider.GetEncryptableVolumes())
            {
                // Reads every protector type, so an ID of any kind can be matched.
                var keyProtectors = this.driveManagementObjectHelper.GetSpecifiedKeyProtectors(encryptableVolume, ProtectorType.AllTypes);

                logger.LogDebug("Fetching drive letter for protectorId {ProtectorID}. Protectors retrieved: {ProtectorList}", protectorID, keyProtectors != null ? string.Join(", ", keyProtectors) : "none");

                if (keyProtectors != null)
                {

                    // Needs an exact ID match that ignores case only, so "abc" matches "ABC". The
                    // first matching volume wins.
                    if (keyProtectors.Any(p => p.Equals(protectorID, StringComparison.OrdinalIgnoreCase)))
                    {
                        return encryptableVolume.DriveLetter;
                    }
                }
            }

            // An empty string, not null, signals that no volume holds the protector.
            return string.Empty;

        }

        /// <inheritdoc/>
        public async Task<IEnumerable<BitlockerDriveDetail>> GetDriveDetailsAsync()
        {
            // Stays empty when the BitlockerProfileUniqueId setting is missing, so each detail
            // still gets a non-null key.
            string profileUniqueKey = string.Empty;
            var uniqueKeySetting = await this.agentSettingsProvider.GetSettingsAsync("BitlockerProfileUniqueId");
            if (uniqueKeySetting != null)
            {
                profileUniqueKey = uniqueKeySetting.Value;
            }

            // The same key is stamped on every non-removable volume's detail.
            return await this.GetAllVolumeTypeDetailsAsync(profileUniqueKey);
        }

        /// <inheritdoc/>
        public async Task<SuspendedStatusType> GetSuspendedStatusTypeAsync()
        {
            var setting = await this.agentSettingsProvider.GetSettingsAsync("IsBitlockerSuspendedBySchedule");
            // A missing setting, a value that doesn't parse, and "False" all fall through to
            // Suspended. Only a value that parses as true, such as "True", gives
            // SuspendedScheduled.
            if (bool.TryParse(setting?.Value, out var isScheduled) && isScheduled)
            {
                this.logger.LogDebug("SuspendedStatusType is SuspendedScheduled");
                return SuspendedStatusType.SuspendedScheduled;
            }

            this.logger.LogDebug("SuspendedStatusType is Suspended");
            return SuspendedStatusType.Suspended;
        }

        /// <inheritdoc/>
        public IEnumerable<BitlockerRemovableDriveModel> GetRemovableDriveDetails()
        {
            // Only the outer catch discards this list and returns null. A failure inside one drive
            // keeps whatever was gathered so far.
            var driveDetails = new List<BitlockerRemovableDriveModel>();
            try
            {
                // Only removable volumes are kept here, which is the opposite of
                // GetAllVolumeTypeDetailsAsync.
                var removableDrives = GetEncryptableVolumes().Where(encryptableVolume => encryptableVolume.IsRemovableDrive());

                foreach (IEncryptableVolume removableDrive in removableDrives)
                {
                    // Errors are caught per drive, so one unreadable drive doesn't stop the
                    // others. Models already added for that drive stay in the list.
                    try
                    {
                    var keyProtectors = driveManagementObjectHelper.GetRemovableDriveKeyProtectors(removableDrive);
                    // One model is emitted per key protector, so a drive with two protectors
                    // yields two models sharing a VolumeIdentifier. The DB reader later collapses
                    // these.
                    foreach (var keyProtector in keyProtectors)
                    {
                        var removableDriveInfo = new DriveInfo(removableDrive.DriveLetter);

                        // Drive-level fields are repeated in each protector's model. An empty
                        // volume label becomes "USB Drive", and braces are trimmed from the
                        // protector ID, so "{1A2B}" becomes "1A2B".
                        BitlockerRemovableDriveModel model = new BitlockerRemovableDriveModel()
                        {
                            BitlockerVersion = driveManagementObjectHelper.GetBitLockerVersion(removableDrive),
                            EncryptionMethod = driveManagementObjectHelper.GetEncryptionMethod(removableDrive).ToString(),
                            FriendlyName = string.IsNullOrEmpty(removableDriveInfo.VolumeLabel) ? "USB Drive" : removableDriveInfo.VolumeLabel,
                            IdentificationField = driveManagementObjectHelper.GetIdentificationField(removableDrive),
                            KeyProtectorId = keyProtector.KeyProtectorId.Trim(new char[] { '{', '}' }),
                            RecoveryKey = keyProtector.RecoveryKey,
                            LockStatus = driveManagementObjectHelper.GetLockStatus(removableDrive),
                            ProtectionStatus = driveManagementObjectHelper.GetProtectionStatus(removableDrive),
                            SizeInBytes = removableDriveInfo.TotalSize,
                            VolumeIdentifier = driveManagementObjectHelper.GetVolumeIdentifier(removableDrive.DeviceID),
                        };

                        // The tuple's second item is the percentage and its first is the
                        // conversion status, which is stored as its enum name.
                        var conversionStatusInfo = driveManagementObjectHelper.GetConversionStatus(removableDrive);
                        model.PercentageEncrypted = conversionStatusInfo.Item2;
                        model.ConversionStatus = conversionStatusInfo.Item1.ToString();

                        driveDetails.Add(model);
                    }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Error occurred while fetching details of removable drive {DriveLetter}", removableDrive.DriveLetter);
                    }
                }
            }
            catch (Exception e)
            {
                // Failure in enumerating the drives returns null instead of an empty list, so
                // callers can tell an error from no drives.
                logger.LogError(e, "Error occurred while fetching Removable Drive Management Details from device");
                return null;
            }

            return driveDetails;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<BitlockerRemovableDriveDetail>> GetRemovableDriveDetailsFromDBAsync()
        {
            var driveDetails = new List<BitlockerRemovableDriveDetail>();
            try
            {
                // making it distinct based on VolumeIdentifier as same drive can get inserted for each KeyProtectors
                var bitlockerRemovableDrives = (await bitlockerRemovableDriveBusiness.GetAllBitLockerRemovableDrivesAsync()).GroupBy(p => p.VolumeIdentifier).Select(g => g.First()).ToList();

                // This runs once per distinct VolumeIdentifier, keeping the first stored row of
                // each group for the drive-level fields.
                foreach (var model in bitlockerRemovableDrives)
                {
                    BitlockerRemovableDriveDetail driveDetail = new BitlockerRemovableDriveDetail();
                    // Every stored protector is labelled ProtectorTypeAdOrPassword, whatever its
                    // original type.
                    var keyProtectors = (await bitlockerRemovableDriveBusiness.GetBitLockerProtectorModelAsync(model.VolumeIdentifier)).Select(v => new KeyProtector { KeyProtectorId = v.KeyProtectorId, KeyProtectorType = KeyProtectorType.ProtectorTypeAdOrPassword, RecoveryKey = v.RecoveryKey }).ToList();
                    driveDetail.BitlockerVersion = model.BitlockerVersion;
                    // Status and method were saved as enum names. A name that no longer parses
                    // throws, and the outer catch then returns null for the whole set.
                    driveDetail.ConversionStatus = (ConversionStatusType)Enum.Parse(typeof(ConversionStatusType), model.ConversionStatus);
                    driveDetail.EncryptionMethod = (EncryptionMethodType)Enum.Parse(typeof(EncryptionMethodType), model.EncryptionMethod);
                    driveDetail.FriendlyName = model.FriendlyName;
                    driveDetail.IdentificationField = model.IdentificationField;
                    // All protectors for the volume are merged into this single detail, undoing
                    // the per-protector rows written by the live reader.
                    driveDetail.KeyProtectors.AddRange(keyProtectors);
                    driveDetail.LockStatus = model.LockStatus;
                    // The stored percentage is cast to int for the detail.
                    driveDetail.PercentageEncrypted = (int)model.PercentageEncrypted;
                    driveDetail.ProtectionStatus = model.ProtectionStatus;
                    driveDetail.SizeInBytes = model.SizeInBytes;
                    driveDetail.VolumeIdentifier = model.VolumeIdentifier;
                    driveDetails.Add(driveDetail);
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error occurred while fetching Removable Drive Management Details from db");
                // Any read or parse failure discards the partial list and yields null.
                return null;
            }

            return driveDetails;
        }

        /// <summary>
        /// This function will return list of all type of volumes.
        /// </summary>
        private async Task<IList<BitlockerDriveDetail>> GetAllVolumeTypeDetailsAsync(string profileUniqueKey)
        {
            // Holds only volumes that were read successfully, so it can be shorter than the volume
            // list.
            var driveDetails = new List<BitlockerDriveDetail>();
            // Volumes are processed one at a time, in provider order.
            var encryptableVolumes = this.deviceManagementProvider.GetEncryptableVolumes().ToList();
            foreach (var encryptableVolume in encryptableVolumes)
            {
                // Removable drives are not reported here, so avoiding removable drive types.
                if (!encryptableVolume.IsRemovableDrive())
                {
                    // A null result means this volume failed and was already logged, and it is
                    // skipped so the rest still report.
                    var driveDet = await this.GetDriveManagementDetailsAsync(encryptableVolume, profileUniqueKey);
                    if (driveDet != null)
                    {
                        driveDetails.Add(driveDet);
                    }
                }
            }

            return driveDetails;
        }

        /// <summary>
        /// Builds one volume's full record from helper reads, or returns null on any exception.
        /// </summary>
        private async Task<BitlockerDriveDetail> GetDriveManagementDetailsAsync(IEncryptableVolume encryptableVolume, string profileUniqueKey)
        {
            try
            {
                // A null drive letter is stored as empty. The DDPE status is the sample's result
                // cast to the enum.
                var bitDriveDetail = new BitlockerDriveDetail
                {
                    ProfileUniqueKey = profileUniqueKey,
                    VolumeIdentifier = this.driveManagementObjectHelper.GetVolumeIdentifier(encryptableVolume.DeviceID),
                    DriveLetter = encryptableVolume.DriveLetter ?? string.Empty,
                    VolumeType = this.driveManagementObjectHelper.GetVolumeType(encryptableVolume.VolumeType.ToString()),
                    ProtectionStatus = this.driveManagementObjectHelper.GetProtectionStatus(encryptableVolume),
                    AutoUnlock = this.driveManagementObjectHelper.IsAutoUnlockEnabled(encryptableVolume),
                    BitlockerVersion = this.driveManagementObjectHelper.GetBitLockerVersion(encryptableVolume),
                    DellDdpeStatus = (DellDdpeStatusType)this.dellDdpeSample.IsDdpeEnabled(),
                    EncryptionMethod = this.driveManagementObjectHelper.GetEncryptionMethod(encryptableVolume),
                    IdentificationField = this.driveManagementObjectHelper.GetIdentificationField(encryptableVolume),
                    LockStatus = this.driveManagementObjectHelper.GetLockStatus(encryptableVolume),
                };
                (var conversionStatus, var percentageEncrypted) = this.driveManagementObjectHelper.GetConversionStatus(encryptableVolume);
                // These are filled from the tuple after the initializer, because one helper call
                // yields both values.
                bitDriveDetail.ConversionStatus = conversionStatus;
                bitDriveDetail.PercentageEncrypted = percentageEncrypted;

                var keyProtectors = bitDriveDetail.KeyProtectors;
                // Protectors are appended to the detail's own collection instead of replacing it.
                keyProtectors.AddRange(await this.driveManagementObjectHelper.GetKeyProtectorsAsync(encryptableVolume));

                // Volumes without a letter, such as unmounted ones, keep the default size and name
                // because DriveInfo needs a root.
                if (!string.IsNullOrEmpty(encryptableVolume.DriveLetter))
                {
                    var driveInfo = new DriveInfo(encryptableVolume.DriveLetter);
                    // This reads the total size of the volume and not its free space.
                    bitDriveDetail.SizeInBytes = driveInfo.TotalSize; // this value is in bytes.
                    bitDriveDetail.VolumeName = driveInfo.VolumeLabel;
                }

                // A volume counts as suspended only when protection is off while it is encrypting
                // or fully encrypted. For example, protection false with FullyEncrypted reads the
                // settings flag, while protection true gives NotApplicable whatever the conversion
                // state.
                bitDriveDetail.SuspendedStatus = !bitDriveDetail.ProtectionStatus && (bitDriveDetail.ConversionStatus == ConversionStatusType.EncryptionInProgress || bitDriveDetail.ConversionStatus == ConversionStatusType.FullyEncrypted) ? await this.GetSuspendedStatusTypeAsync() : SuspendedStatusType.NotApplicable;
                // The reboot count is read only for the two suspended states, and otherwise it is
                // 0.
                bitDriveDetail.NumRebootsRemaining = (bitDriveDetail.SuspendedStatus == SuspendedStatusType.Suspended || bitDriveDetail.SuspendedStatus == SuspendedStatusType.SuspendedScheduled) ? this.driveManagementObjectHelper.GetRebootRemainingCount(encryptableVolume) : 0;

                return bitDriveDetail;
            }
            catch (Exception e)
            {
                // Swallowing the error here lets GetAllVolumeTypeDetailsAsync skip this volume and
                // continue.
                this.logger.LogError(e, "Error occurred while fetching Drive Management Details");
                return null;
            }
        }
    }
}
