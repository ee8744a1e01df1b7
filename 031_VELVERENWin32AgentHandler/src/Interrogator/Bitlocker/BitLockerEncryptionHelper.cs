/*
 * Reports BitLocker state for the agent by calling GetConversionStatus on volumes supplied by
 * IVolumeProvider, and turns each reply into a status code, an encrypted flag or an average
 * progress percentage. Every per-volume query passes precision factor 4. It reads the return code
 * from Result, the conversion status from Item2 and the percentage from Item4. A volume whose
 * return code is not Success is logged and skipped. The status and percentage paths filter out
 * removable volumes through the BitLockerExtension helpers. Recovery keys come either from a
 * protected agent setting or from the OS volume's key protector recorded as Added. Most public
 * methods catch and log failures and then fall back to 0, false, an empty string or a default
 * details value.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Core;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Logging;

#nullable enable

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker
{
    /// <summary>
    /// Result of GetBitLockerDetails. Because it is a struct, copies share only the
    /// EncryptedVolumes list reference, so a helper that receives a copy can still add drive
    /// letters the caller sees.
    /// </summary>
    public struct BitLockerEncryptionDetails
    {
        /// <summary>
        /// True when the caller's drive state is DriveUnknown or EncryptionInProgress; it chooses
        /// which formula turns the per-volume total into EncryptDecryptPercentage.
        /// </summary>
        public bool IsEncryption { get; set; }

        public int EncryptDecryptPercentage { get; set; }

        /// <summary>
        /// Drive letters of volumes whose status lies from Encrypted through DecryptionPaused; null
        /// in the default value returned after a failure.
        /// </summary>
        public List<string> EncryptedVolumes { get; set; }

        /// <summary>
        /// In full mode this is encryptable volumes minus removable volumes, and 1 when only the OS
        /// volume is processed; it is the divisor for the average.
        /// </summary>
        public int EncryptableVolumesCount { get; set; }
    }

    public class BitLockerEncryptionHelper : IBitLockerEncryptionHelper
    {
        private readonly IVolumeProvider volumeProvider;
        private readonly Core.Business.IAgentSettingBusiness agentSettingBusiness;
        private readonly Core.Business.IBitLockerProtectorBusiness bitLockerProtectorBusiness;

        public BitLockerEncryptionHelper(IVolumeProvider volumeProvider, Core.Business.IAgentSettingBusiness agentSettingBusiness, Core.Business.IBitLockerProtectorBusiness bitLockerProtectorBusiness)
        {
            this.volumeProvider = volumeProvider;
            this.agentSettingBusiness = agentSettingBusiness;
            this.bitLockerProtectorBusiness = bitLockerProtectorBusiness;
        }

        /// <summary>
        /// A missing setting or a blank value yields an empty string; otherwise the stored value is
        /// passed through Unprotect. Errors from the settings call are not caught here.
        /// </summary>
        public async Task<string> GetRecoveryKeyFromCacheAsync()
        {
            var settingsModel = await agentSettingBusiness.GetSettingsAsync("BitLockerNumericalPassword").ConfigureAwait(false);
            var settingsValue = settingsModel?.Value ?? string.Empty;

            return string.IsNullOrWhiteSpace(settingsValue)
                ? string.Empty
                : settingsValue.Unprotect(null, false);
        }

        /// <summary>
        /// Returns the highest per-volume code from GetVolumeStatus. For example, one volume
        /// Encrypted (code 1) and another DecryptionInProgress (code 3) give 3. With
        /// isFullSystemStatusRequired false, only the OS volume is checked.
        /// </summary>
        public int GetBitLockerEncryptDecryptStatus(bool isFullSystemStatusRequired = true)
        {
            try
            {
                var volumesListToProcess = new List<int>();
                var volumesToProcess = !isFullSystemStatusRequired ? new List<IEncryptableVolume> { volumeProvider.OperatingSystemVolume } : volumeProvider.EncryptableVolumes.ToList();
                GetVolumeStatus(volumesToProcess, volumesListToProcess);
                if (volumesListToProcess.Count > 0)
                {
                    volumesListToProcess.ForEach(volumeStatu =>
                    {
                        Log.Logger.LogDebug("Volume Status {volumeStatu}", volumeStatu);
                    });
                }

                // If every volume was removable or failed, the list is empty and Max throws; the
                // catch below logs it and 0 is returned.
                return volumesListToProcess.Max();
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception occurred in GetBitLockerEncryptDecryptStatus.");
            }

            return 0;
        }

        public bool IsDeviceBitLockerEncrypted()
        {
            bool isBitLockerEncrypted = false;
            try
            {
                var allVolumes = volumeProvider.EncryptableVolumes.ToList();
                // Unlike the status and percentage paths, this loop does not skip removable
                // volumes, and it keeps going after a match so every volume's reply is logged.
                foreach (var volumeInstance in allVolumes)
                {
                    const int ProtectionPercentage = 4;
                    var conversionStatus = volumeInstance.GetConversionStatus(ProtectionPercentage);

                    uint retVal = conversionStatus.Result;
                    uint conversionStatusMethodCall = conversionStatus.Item2;
                    Log.Logger.LogInformation("MMI call Result. MethodName:GetConversionStatus; ReturnValue:{ReturnValue}; PrecisionFactor:{PrecisionFactor}; ConversionStatus:{ConversionStatus};", retVal, ProtectionPercentage, conversionStatusMethodCall);
                    // A successful reply counts as encrypted when its status is not Unencrypted
                    // and not above DecryptionPaused, which relies on the enum's numeric order.
                    if (retVal != (uint)ReturnCode.Success)
                    {
                        Log.Logger.LogError("Exception occurred during fetching the progress details. Error code = {retVal}", retVal);
                    }
                    else if (conversionStatusMethodCall != (uint)BitLockerConversionStatus.Unencrypted && conversionStatusMethodCall <= (uint)BitLockerConversionStatus.DecryptionPaused)
                    {
                        isBitLockerEncrypted = true;
                        Log.Logger.LogDebug("The device is encrypted using bit-locker");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception part-way through the loop keeps any true value already found.
                Log.Logger.LogError(ex, "Exception occurred in GetConversionStatus");
            }
            Log.Logger.LogDebug("Is Bit locker enabled on the system : {isBitLockerEncrypted}", isBitLockerEncrypted);
            return isBitLockerEncrypted;
        }

        /// <summary>
        /// Reads the numerical password of the first protector recorded as Added. Returns an empty
        /// string if there is none, on any failure, or unless the call succeeds.
        /// </summary>
        public async Task<string> GetUserBitLockerRecoveryKeyAsync()
        {
            try
            {
                var protector = await bitLockerProtectorBusiness.GetBitLockerProtectorModelAsync(Core.Model.BitlockerProtectorStatus.Added);
                if (protector?.Count > 0)
                {
                    // Only the first Added protector is used, and its numerical password is always
                    // read from the OS volume.
                    var volumeKeyProtectorId = protector[0].ProtectorId;
                    var retVal = volumeProvider.OperatingSystemVolume.GetKeyProtectorNumericalPassword(volumeKeyProtectorId);
                    Log.Logger.LogInformation("MMI call Result. MethodName:GetKeyProtectorNumericalPassword; ReturnValue:{ReturnValue}; VolumeKeyProtectorID:{VolumeKeyProtectorID}", retVal.Result, volumeKeyProtectorId);
                    if (retVal.Result == (uint)ReturnCode.Success && !string.IsNullOrEmpty(retVal.NumericalPassword))
                    {
                        return retVal.NumericalPassword;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "An error occurred while trying to execute the WMI method.");
            }

            return string.Empty;
        }

        /// <summary>
        /// The percentage is an average over non-removable volumes. Encryption uses total / count,
        /// and decryption uses (100 * count - total) / count. For example, with two volumes at 60 and 80
        /// while encrypting, the result is 140 / 2 = 70.
        /// </summary>
        public BitLockerEncryptionDetails GetBitLockerDetails(DriveState driveState, bool isFullSystemStatusRequired = true)
        {

            BitLockerEncryptionDetails bitLockerEncryptionDetails = new()
            { EncryptedVolumes = new List<string>() };
            // Same selection as GetBitLockerEncryptDecryptStatus: only the OS volume when a
            // full-system status is not required.
            var volumesToProcess = !isFullSystemStatusRequired ? new List<IEncryptableVolume> { volumeProvider.OperatingSystemVolume } : volumeProvider.EncryptableVolumes.ToList();

            var removableDrive = volumeProvider.RemovableVolumes.ToList();
            // Example: four encryptable volumes of which one is removable give a divisor of 3.
            bitLockerEncryptionDetails.EncryptableVolumesCount = isFullSystemStatusRequired ? volumesToProcess.Count - removableDrive.Count : 1;

            if (driveState == DriveState.DriveUnknown || driveState == DriveState.EncryptionInProgress)
            {
                bitLockerEncryptionDetails.IsEncryption = true;
            }
            try
            {
                // Besides summing, this fills EncryptedVolumes through the list shared with the
                // struct copy it receives.
                var totalPercentage = GetTotalPercentage(volumesToProcess, bitLockerEncryptionDetails);
                Log.Logger.LogDebug("Calculating Encryption Percentage.");

                if (bitLockerEncryptionDetails.IsEncryption)
                {
                    Log.Logger.LogDebug("Encryption available - Percentage Total= {totalPercent} Volumes = {volumes}", totalPercentage, bitLockerEncryptionDetails.EncryptableVolumesCount);
                    // A count of zero or less leaves the percentage at 0 instead of dividing.
                    if (bitLockerEncryptionDetails.EncryptableVolumesCount > 0)
                    {
                        bitLockerEncryptionDetails.EncryptDecryptPercentage =
                            totalPercentage / bitLockerEncryptionDetails.EncryptableVolumesCount;
                    }
                }
                else
                {
                    Log.Logger.LogDebug("Decryption - Percentage Total= {totalPercent} Volumes ={volumes}", totalPercentage, bitLockerEncryptionDetails.EncryptableVolumesCount);
                    if (bitLockerEncryptionDetails.EncryptableVolumesCount > 0)
                    {
                        // During decryption the remaining encrypted share is inverted into
                        // progress: volumes at 30 and 50 give (200 - 80) / 2 = 60.
                        bitLockerEncryptionDetails.EncryptDecryptPercentage =
                            (100 * bitLockerEncryptionDetails.EncryptableVolumesCount - totalPercentage) / bitLockerEncryptionDetails.EncryptableVolumesCount;
                    }
                }

                return bitLockerEncryptionDetails;

            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception occurred in GetConversionStatus ");
            }

            // The default struct has zero numbers, IsEncryption false and a null EncryptedVolumes,
            // unlike the success path.
            return new BitLockerEncryptionDetails();
        }

        /// <summary>
        /// Sums the Item4 percentages of non-removable volumes whose call succeeded, and failed
        /// volumes add nothing. The caller's integer division truncates, so 50 + 25 over two
        /// volumes gives 37.
        /// </summary>
        private int GetTotalPercentage(IList<IEncryptableVolume> volumesList, BitLockerEncryptionDetails bitLockerEncryptionDetails)
        {
            int totalPercentage = 0;
            foreach (var volumeInstance in volumesList.Where(volume => !volume.IsRemovableDrive()))
            {
                Log.Logger.LogDebug("Is Bit Locker Encrypted - For Each Encrypted Volumes");

                const int PrecisionFactor = 4;
                var conversionStatus = volumeInstance.GetConversionStatus(PrecisionFactor);

                uint retVal = conversionStatus.Result;
                uint conversionStatusMethodCall = conversionStatus.Item2;
                uint encryptionPercentage = conversionStatus.Item4;
                Log.Logger.LogInformation("MMI call Result. MethodName:GetConversionStatus; ReturnValue:{ReturnValue}; PrecisionFactor:{PrecisionFactor}; ConversionStatus:{ConversionStatus}; EncryptionPercentage:{EncryptionPercentage};", retVal, PrecisionFactor, conversionStatusMethodCall, encryptionPercentage);
                if (retVal != (uint)ReturnCode.Success)
                {
                    Log.Logger.LogError("Exception occurred during fetching the progress details. Error code = {retVal}", retVal);
                }
                else
                {
                    GetEncryptedVolumes(bitLockerEncryptionDetails, conversionStatusMethodCall, volumeInstance);

                    // The uint percentage becomes an int through its invariant string form.
                    // Convert.ToInt32 throws on a value above int.MaxValue, and the caller's catch
                    // handles that.
                    var percentEncrytped = encryptionPercentage.ToString(CultureInfo.InvariantCulture);
                    totalPercentage += Convert.ToInt32(percentEncrytped);
                    Log.Logger.LogDebug("PercentEncrypted={percentEncrypted}, TotalEncryption={totalPercentage}", percentEncrytped, totalPercentage);
                }
            }
            return totalPercentage;
        }

        /// <summary>
        /// Statuses outside the Encrypted through DecryptionPaused numeric range, including
        /// Unencrypted, add no drive letter.
        /// </summary>
        private void GetEncryptedVolumes(BitLockerEncryptionDetails bitLockerEncryptionDetails, uint conversionStatus, IEncryptableVolume classInstance)
        {

            if (conversionStatus == (uint)BitLockerConversionStatus.Unencrypted)
            {
                Log.Logger.LogDebug("Decryption Complete.", null);
            }
            else if (conversionStatus >= (uint)BitLockerConversionStatus.Encrypted && conversionStatus <= (uint)BitLockerConversionStatus.DecryptionPaused)
            {
                Log.Logger.LogDebug("Drive Added.", null);
                bitLockerEncryptionDetails.EncryptedVolumes.Add(classInstance.DriveLetter);
            }
        }

        /// <summary>
        /// Appends one code per non-removable volume whose call succeeded; failed calls add no
        /// entry.
        /// </summary>
        private void GetVolumeStatus(IList<IEncryptableVolume> volumesList, List<int> volumeStatus)
        {
            foreach (var volumeInstance in volumesList.Where(volume => !volume.IsRemovableDrive()))
            {
                const int PrecisionFactor = 4;
                var conversionStatus = volumeInstance.GetConversionStatus(PrecisionFactor);

                uint retVal = conversionStatus.Result;
                uint conversionStatusMethodCall = conversionStatus.Item2;
                Log.Logger.LogInformation("MMI call Result. MethodName:GetConversionStatus; ReturnValue:{ReturnValue}; PrecisionFactor:{PrecisionFactor}; ConversionStatus:{ConversionStatus};", retVal, PrecisionFactor, conversionStatusMethodCall);
                if (retVal != (uint)ReturnCode.Success)
                {
                    Log.Logger.LogError("Exception occurred during fetching the progress details. Error code = {retVal}", retVal);
                }
                else
                {
                    GetVolumeStatus(conversionStatusMethodCall, volumeStatus);
                }
            }
        }

        /// <summary>
        /// The codes rank decryption above encryption above fully encrypted, so Max in the caller
        /// reports the most active state. Unencrypted and unknown statuses map to 0.
        /// </summary>
        private void GetVolumeStatus(uint conversionStatus, List<int> volumeStatus)
        {
            switch (conversionStatus)
            {
                case (uint)BitLockerConversionStatus.Encrypted:
                    volumeStatus.Add(1);
                    break;
                case (uint)BitLockerConversionStatus.EncryptionInProgress:
                case (uint)BitLockerConversionStatus.EncryptionPauses:
                    volumeStatus.Add(2);
                    break;
                case (uint)BitLockerConversionStatus.DecryptionInProgress:
                case (uint)BitLockerConversionStatus.DecryptionPaused:
                    volumeStatus.Add(3);
                    break;
                default:
                    volumeStatus.Add(0);
                    break;
            }
        }
    }

    public static class BitLockerExtension
    {
        private const uint VolumeTypeOsVolume = 0;
        private const uint VolumeTypeRemovableVolume = 2;

        //Get the drives which are marked as removable
        private static readonly IEnumerable<System.IO.DriveInfo> RemovableDrives = System.IO.DriveInfo.GetDrives().Where(d => d.DriveType == System.IO.DriveType.Removable);

        /// <summary>
        /// DriveInfo.GetDrives runs once when the class initializes, so drives attached later are
        /// not in RemovableDrives. A volume counts as removable when its letter appears in a
        /// removable drive's name, such as E: inside E:\, or when its VolumeType is 2. A volume
        /// with no drive letter is never removable.
        /// </summary>
        public static bool IsRemovableDrive(this IEncryptableVolume encryptableVolume)
        {
            var driveLetter = encryptableVolume.DriveLetter;
            return !string.IsNullOrEmpty(driveLetter) && ((RemovableDrives != null && RemovableDrives.Any(drive => drive.Name.Contains(driveLetter))) || encryptableVolume.VolumeType == VolumeTypeRemovableVolume);
        }

        /// <summary>
        /// The OS volume is identified only by VolumeType 0.
        /// </summary>
        public static bool IsOsDrive(this IEncryptableVolume encryptableVolume)
        {
            return encryptableVolume.VolumeType == VolumeTypeOsVolume;
        }
    }
}
