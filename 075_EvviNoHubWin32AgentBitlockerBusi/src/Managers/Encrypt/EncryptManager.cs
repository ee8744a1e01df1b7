/*
 * Runs BitLocker operations across the volumes held by the volume provider. It can encrypt the OS
 * volume and decrypt the fixed volumes, encrypt the other volumes, decrypt everything, suspend or
 * resume key protectors, and report one combined conversion status. Each encryption goes through
 * the helper's EncryptVolumeByWindowsVersion, with settings taken from an EncryptionDetails
 * object. The BitlockerEnhancementMode feature flag is checked once per volume. It decides how
 * removable drives are handled when encrypting, and whether protectors are removed before
 * decrypting. Volume lists are copied with ToList before each loop, so a loop works on the volumes
 * present when it starts.
 */
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Encrypt
{
    /// <inheritdoc/>
    public class EncryptManager : IEncryptManager
    {
        private readonly ILogger<EncryptManager> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="EncryptManager"/> class.
        /// </summary>
        /// <param name="encryptionHelper"> encryptionHelper </param>
        /// <param name="volumeProvider"> volumeProvider </param>
        /// <param name="driveManagementObjectHelper"> DriveManagementObjectHelper</param>
        /// <param name="featureHelper"> featureHelper</param>
        /// <param name="logger"> logger </param>
        public EncryptManager(IEncryptHelper encryptionHelper,
                              IVolumeProvider volumeProvider,
                              IDriveManagementObjectHelper driveManagementObjectHelper,
                              IFeatureHelper featureHelper,
                              ILogger<EncryptManager> logger)
        {
            EncryptionHelper = encryptionHelper;
            VolumeProvider = volumeProvider;
            DriveManagementObjectHelper = driveManagementObjectHelper;
            FeatureHelper = featureHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Gets encryptionHelper.
        /// </summary>
        private IEncryptHelper EncryptionHelper { get; }

        /// <summary>
        /// Gets volumeProvider.
        /// </summary>
        private IVolumeProvider VolumeProvider { get; }

        /// <summary>
        /// Gets driveManagementObjectHelper.
        /// </summary>
        private IDriveManagementObjectHelper DriveManagementObjectHelper { get; }

        /// <summary>
        /// Gets feature helper to check enabled features.
        /// </summary>
        private IFeatureHelper FeatureHelper { get; }

        /// <inheritdoc/>
        public void RefreshVolumes()
        {
            // Only forwards to the provider. The OS, fixed and encryptable volume lists used by
            // the other methods all come from that same provider.
            VolumeProvider.RefreshVolumes();
        }

        /// <inheritdoc/>
        public void EncryptSystemDriveAndDecryptOtherDrives(bool hardwareCheckRequired, EncryptionDetails encryptionDetails)
        {
            // The OS volume is encrypted first for every EncryptionType. The decryption below
            // happens only after this call returns without throwing.
            this.EncryptionHelper.EncryptVolumeByWindowsVersion(this.VolumeProvider.OperatingSystemVolume,
                                                                hardwareCheckRequired,
                                                                encryptionDetails.UsedSpaceEncryption,
                                                                Convert.ToUInt32(encryptionDetails.EncryptionMethod),
                                                                encryptionDetails.FallBackToDefaultMethod);

            logger.LogDebug("EncryptSystemDriveAndDecryptOtherDrives EncryptionType={type}", encryptionDetails.EncryptionType);

            // Only OSEncryption decrypts the other fixed volumes. Any other type leaves them as
            // they are.
            if (encryptionDetails.EncryptionType == EncryptionType.OSEncryption)
            {
                // Decrypt if anything is there during OSEncryption.
                foreach (IEncryptableVolume volume in this.VolumeProvider.FixedVolumes.ToList())
                {
                    logger.LogDebug("EncryptSystemDriveAndDecryptOtherDrives DriveLetter={DriveLetter}, VolType={VolType}", volume.DriveLetter, volume.VolumeType);
                    // Runs once for each volume in the fixed-volume snapshot. An exception from
                    // one volume stops the loop and reaches the caller.
                    this.EncryptionHelper.DecryptVolume(volume);
                }
            }
        }

        /// <inheritdoc/>
        public async Task EncryptCompleteSystemAsync(bool hardwareCheckRequired, EncryptionDetails encryptionDetails)
        {
            // Snapshot of every encryptable volume. The OS volume is skipped below, so this method
            // never encrypts it.
            var volumes = this.VolumeProvider.EncryptableVolumes.ToList();
            foreach (var volume in volumes)
            {
                logger.LogDebug("EncryptCompleteSystemAsync DriveLetter={drive}", volume.DriveLetter);
                if (!volume.IsOsDrive())
                {
                    // The removable-drive branch is taken only when the feature flag is off and
                    // the volume is removable. With the flag on, removable drives go through the
                    // auto-unlock branch like fixed drives.
                    if (!await this.FeatureHelper.IsFeatureEnabledAsync("BitlockerEnhancementMode").ConfigureAwait(false)
                        && volume.IsRemovableDrive())
                    {
                        // When EncryptRemovableDevices is false, a removable volume is left alone
                        // here and does not fall through to the auto-unlock branch.
                        if (encryptionDetails.EncryptRemovableDevices)
                        {
                            // MMI API requires disabling key protectors before encryption.
                            const int disableCount = 0;
                            logger.LogDebug("Disabling key protectors for: {driveLetter}", volume.DriveLetter);
                            // Count 0 is passed to DisableKeyProtectors. The result is only
                            // logged, so encryption below runs whatever value comes back.
                            var disableKeyProtectors = volume.DisableKeyProtectors(disableCount);
                            logger.LogInformation("MMI call Result. MethodName:DisableKeyProtectors; ReturnValue:{ReturnValue}; DisableCount:{DisableCount}", disableKeyProtectors, disableCount);

                            // Uses the same hardware check, used-space and method settings as the
                            // OS volume, including the fallback flag from the details.
                            this.EncryptionHelper.EncryptVolumeByWindowsVersion(volume, hardwareCheckRequired, encryptionDetails.UsedSpaceEncryption, Convert.ToUInt32(encryptionDetails.EncryptionMethod), encryptionDetails.FallBackToDefaultMethod);
                        }
                    }
                    else if (await EncryptionHelper.EnableAutoUnlockAsync(volume, encryptionDetails.IsBitlockerProfileEnhanced))
                    {
                        // Reached only when EnableAutoUnlockAsync returned true. A false result
                        // leaves the volume unencrypted without logging.
                        logger.LogDebug("EnableAutoUnlockAsync  drive={driveLetter}", volume.DriveLetter);
                        this.EncryptionHelper.EncryptVolumeByWindowsVersion(volume, hardwareCheckRequired, encryptionDetails.UsedSpaceEncryption, Convert.ToUInt32(encryptionDetails.EncryptionMethod), encryptionDetails.FallBackToDefaultMethod);
                    }
                }
            }
        }

        /// <inheritdoc/>
        public void EncryptRemovableDrive(IEncryptableVolume encryptableVolume, bool usedSpaceEncryption, uint encryptionMethod)
        {
            // For RemovableDrive, validateHardware should be false always.
            EncryptionHelper.EncryptVolumeByWindowsVersion(encryptableVolume, false, usedSpaceEncryption, encryptionMethod, true);
        }

        /// <inheritdoc/>
        public async Task<(int, uint, bool)> GetBitLockerToGoDetailsAsync()
        {
            // The profile comes from the helper. Only its EncryptionDetails part is used.
            var encryptionProfile = await EncryptionHelper.GetEncryptionProfileEntityAsync().ConfigureAwait(false);
            // A missing EncryptionDetails is turned into a NullReferenceException for the caller
            // rather than returning defaults.
            var encryptionDetails = encryptionProfile.EncryptionDetails ?? throw new NullReferenceException("No BitLocker Profile Detected.");

            // Tuple order is minimum password length, encryption method cast to uint, then the
            // used-space flag.
            return (encryptionDetails.BitLockerToGoMinPasswordLength, (uint)encryptionDetails.BitLockerToGoEncryptionMethod, encryptionDetails.BitLockerToGoUsedSpaceEncryption);
        }

        /// <summary>
        /// Handle the Decrypt system flow .
        /// </summary>
        /// <returns> Task. </returns>
        public async Task DecryptSystemAsync()
        {
            try
            {
                logger.LogInformation("Handling decrypt system.");
                // Every encryptable volume is included, the OS volume among them.
                var volumes = this.VolumeProvider.EncryptableVolumes.ToList();
                foreach (var volume in volumes)
                {
                    // The flag is read again for each volume. Protectors are removed first only
                    // while enhancement mode is off.
                    if (!await this.FeatureHelper.IsFeatureEnabledAsync("BitlockerEnhancementMode").ConfigureAwait(false))
                    {
                        this.DriveManagementObjectHelper.RemoveAllProtectors(volume);
                    }

                    // A failure on one volume ends the loop, so later volumes are not decrypted.
                    this.EncryptionHelper.DecryptVolume(volume);
                }

                logger.LogInformation("Done handling decrypt system.");
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception occurred in Decrypt.");
                // The exception is logged and rethrown, unlike Suspend and Resume, which turn
                // failures into false.
                throw;
            }
        }

        /// <inheritdoc/>
        public bool SuspendBitlocker()
        {
            try
            {
                var volumes = this.VolumeProvider.EncryptableVolumes.ToList();
                foreach (var volume in volumes)
                {
                    // Count is set to 0. The number of times the system restarts before protection is automatically re-enabled.
                    const int disableCount = 0x00;
                    // The return value is only logged. A non-zero result does not stop the loop or
                    // change the method's result.
                    var disableKeyProtectors = volume.DisableKeyProtectors(disableCount);
                    logger.LogInformation("MMI call Result. MethodName:DisableKeyProtectors; ReturnValue:{ReturnValue}; DisableCount:{DisableCount}", disableKeyProtectors, disableCount);
                }

                // True means no exception was thrown, not that every DisableKeyProtectors call
                // reported success.
                return true;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception");
                // Volumes after the one that threw are not suspended.
                return false;
            }
        }

        /// <inheritdoc/>
        public bool ResumeBitlocker()
        {
            try
            {
                var volumes = this.VolumeProvider.EncryptableVolumes.ToList();
                foreach (var volume in volumes)
                {
                    // As in SuspendBitlocker, the return value is only logged and never checked.
                    var enableKeyProtectors = volume.EnableKeyProtectors();
                    logger.LogInformation("MMI call Result. MethodName:EnableKeyProtectors; ReturnValue:{ReturnValue}", enableKeyProtectors);
                }

                // True only reflects that no exception occurred while looping.
                return true;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception");
                // An exception stops the loop, so later volumes stay suspended.
                return false;
            }
        }

        /// <inheritdoc/>
        public int GetBitLockerEncryptDecryptStatus(bool isFullSystemStatusRequired = true)
        {
            try
            {
                var volStatusMapValue = new List<int>();
                // With isFullSystemStatusRequired false, only the OS volume is examined.
                var volumes = isFullSystemStatusRequired ? this.VolumeProvider.EncryptableVolumes.ToList() : new List<IEncryptableVolume> { this.VolumeProvider.OperatingSystemVolume };
                foreach (var volume in volumes)
                {
                    // We will return the progress for fixed and OS drive, as we dont need this progress for removable drives yet.
                    if (!volume.IsRemovableDrive())
                    {
                        (uint returnValue, uint conversionStatus, _, _, _, _) = volume.GetConversionStatus(4);
                        // The 4 logged as PrecisionFactor is the same literal passed to
                        // GetConversionStatus above.
                        logger.LogInformation("MMI call Result. MethodName:GetConversionStatus; ReturnValue:{ReturnValue}; PrecisionFactor:{PrecisionFactor}; ConversionStatus:{ConversionStatus};", returnValue, 4, conversionStatus);
                        // A volume whose call returns non-zero adds no entry, so it does not
                        // affect the result.
                        if (returnValue == 0)
                        {
                            var volumeStatus = 0;
                            // Maps the raw status to a code: 1 gives 1, 2 or 4 gives 2, 3 or 5
                            // gives 3, and anything else gives 0.
                            switch (conversionStatus)
                            {
                                case 1u:
                                    volumeStatus = 1;
                                    break;
                                case 2u:
                                case 4u:
                                    volumeStatus = 2;
                                    break;
                                case 3u:
                                case 5u:
                                    volumeStatus = 3;
                                    break;
                                default:
                                    volumeStatus = 0;
                                    break;
                            }

                            // One entry per non-removable volume that answered with return value
                            // 0.
                            volStatusMapValue.Add(volumeStatus);
                            logger.LogDebug("Drive : {driveLetter}, Volume Status : {volStatus} ", volume.DriveLetter, volumeStatus);
                        }
                        else
                        {
                            // The failing volume is skipped. The other volumes still decide the
                            // result.
                            logger.LogError("Exception occurred during fetching the progress details");
                        }
                    }
                }

                // The highest code wins. For example, volumes mapped to 1 and 2 give 2. If every
                // volume was removable or failed, the list is empty, Max throws, and the catch
                // below leads to 0.
                return volStatusMapValue.Max();
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception occurred in GetBitLockerEncryptDecryptStatus.");
            }

            // Also the result whenever an exception was caught above, including the empty-list
            // case.
            return 0;
        }
    }
}
