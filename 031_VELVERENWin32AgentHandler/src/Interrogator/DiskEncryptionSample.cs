using VELVEREN.Win32.Agent.Entity;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Providers;
using Core.Business;
using Core.Model;
using LanvaRen.UEM.SamplesDataModel.BitLocker;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Extensions;
using EvviNo.Hub.Device.Management.Models;
using LanvaRen.UEM.DeviceSampling.Models;
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Common;
using EvviNo.Hub.Logging;
using Google.Protobuf;
using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    /// <summary>
    /// DiskEncryptionClass to collect DiskDetails
    /// </summary>
    public class DiskEncryptionSample : IDiskEncryptionSample
    {
        private readonly IDriveDetailsProvider driveDetailsProvider;
        private readonly IBitLockerEncryptionHelper bitLockerEncryptionHelper;
        private readonly IFeatureHelper featureHelper;
        private readonly IHelper helper;
        private readonly IDeviceManagementProvider deviceManagementProvider;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IProfileGroupBusiness profileGroupBusiness;
        private readonly IProfileGroupSettingBusiness profileGroupSettingBusiness;
        private readonly IDellDdpeSample dellDdpeSample;
        private readonly ILogger<DiskEncryptionSample> logger;
        /// <summary>
        /// Set by GetSampleAsync from the server version and read by PrepareSamplesAsync right
        /// after. It keeps its last value between calls, but it is only used when the payload just
        /// built is non-empty, which means GetSampleAsync reached the point where it is reset.
        /// </summary>
        private bool isDdpStatusSupported;

        /// <summary>
        /// Instantiate DiskEncryptionSample
        /// </summary>
        /// <param name="helper"></param>
        /// <param name="featureHelper"></param>
        /// <param name="driveDetailsProvider"></param>
        /// <param name="bitLockerEncryptionHelper"></param>
        /// <param name="deviceManagementProvider"></param>
        /// <param name="agentSettingBusiness"></param>
        /// <param name="profileGroupBusiness"></param>
        /// <param name="profileGroupSettingBusiness"></param>
        /// <param name="dellDdpeSample"></param>
        /// <param name="logger"></param>
        public DiskEncryptionSample(IHelper helper, IFeatureHelper featureHelper, IDriveDetailsProvider driveDetailsProvider, IBitLockerEncryptionHelper bitLockerEncryptionHelper,
                                    IDeviceManagementProvider deviceManagementProvider,
                                    IAgentSettingBusiness agentSettingBusiness, IProfileGroupBusiness profileGroupBusiness, IProfileGroupSettingBusiness profileGroupSettingBusiness,
                                    IDellDdpeSample dellDdpeSample, ILogger<DiskEncryptionSample> logger)
        {
            this.helper = helper;
            this.featureHelper = featureHelper;
            this.driveDetailsProvider = driveDetailsProvider;
            this.bitLockerEncryptionHelper = bitLockerEncryptionHelper;
            this.deviceManagementProvider = deviceManagementProvider;
            this.agentSettingBusiness = agentSettingBusiness;
            this.profileGroupBusiness = profileGroupBusiness;
            this.profileGroupSettingBusiness = profileGroupSettingBusiness;
            this.dellDdpeSample = dellDdpeSample;
            this.logger = logger;
        }

        public object SampleObject { get; set; }


        /// <summary>
        /// Set by the caller before PrepareSamplesAsync: UserSpecificSample selects the removable
        /// drive message, and ForceSample makes the binary path build a payload even without an
        /// encryption profile.
        /// </summary>
        public Agent.Entity.SampleType SampleType { get; set; }


        /// <summary>
        /// Returns true as soon as any encryptable volume reports ProtectionOn. An empty volume
        /// list gives false, and any exception from the provider is logged through the static
        /// logger and also gives false.
        /// </summary>
        public bool CheckFoBitLockerEncryption()
        {
            try
            {

                var volume = deviceManagementProvider.GetEncryptableVolumes();
                bool isEncrypted = volume.Any(p => p.ProtectionStatus == (uint)EncryptableVolumeProtectionStatus.ProtectionOn);
                if (isEncrypted)
                    return true;
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "{Scope} {Method}", nameof(DiskEncryptionSample), nameof(CheckFoBitLockerEncryption));
            }

            return false;
        }

        /// <summary>
        /// Generate Disk Encryption Sample
        /// </summary>
        public async Task<List<byte>> GetSampleAsync()
        {
            try
            {
                var sample = new List<byte>();
                // bitLockerStatus is a bit field: 1 means BitLocker is on, 16 means encryption
                // completed or in progress, 32 means encryption or decryption in progress, and 4
                // or 8 give the scope as all volumes or system volume only.
                short bitLockerStatus = 0;
                short encryptPercentage = 0;
                var isBitLockerProfilePresent = await IsBitLockerProfilePresentAsync().ConfigureAwait(false);
                var isBitLockerEnabledForSystemVolumeOnly = false;
                // Without a profile and without a forced sample, the method returns an empty list,
                // which PrepareSamplesAsync treats as no sample.
                if (isBitLockerProfilePresent || (SampleType == SampleType.ForceSample))
                {
                    isBitLockerEnabledForSystemVolumeOnly = false;
                    // Only the first encryption profile group is read. Its EncryptedVolume setting
                    // value "2" restricts the scope to the system drive, and any other value or a
                    // missing setting or profile keeps the scope at all volumes.
                    var profileGroupModel = (await profileGroupBusiness.SelectProfileGroupsByTypeAsync("com.lanvaren.winrt.encryption").ConfigureAwait(false)).FirstOrDefault();
                    const string encryptionScope = "EncryptedVolume";

                    //If profileGroupModel is the returned value is null it means that the device does not have the encryption profile
                    if (profileGroupModel is not null)
                    {
                        var profileGroupSettingModels = (await profileGroupSettingBusiness.SelectAllProfileGroupSettingsAsync(profileGroupModel.Id).ConfigureAwait(false));
                        var encryptionScopeSettings = profileGroupSettingModels.FirstOrDefault(o => o.Name == encryptionScope);
                        if (encryptionScopeSettings?.Value == "2")
                        {
                            this.logger.LogDebug("Bitlocker-Scope: System drive");
                            isBitLockerEnabledForSystemVolumeOnly = true;
                        }
                    }

                    isDdpStatusSupported = false;
                    var sfwVersionString = await this.helper.GetServerVersionAsync().ConfigureAwait(false);
                    _ = Version.TryParse(sfwVersionString, out var sfwVersion);
                    if (sfwVersion is not null && sfwVersion >= Version.Parse("9.0.1.0"))
                    {
                        this.logger.LogDebug("Server Supports DDPE.");
                        this.isDdpStatusSupported = true;
                    }

                    var isDeviceEncrypted = bitLockerEncryptionHelper.IsDeviceBitLockerEncrypted();
                    if (isDeviceEncrypted)
                    {
                        this.logger.LogDebug("Bit locker enabled");
                        bitLockerStatus |= (short)1;
                        var bitLockerEncryptionDetails = new BitLockerEncryptionDetails();
                        // Going by the logged states, code 1 is finished encryption, 2 is
                        // encryption in progress and 3 is decryption in progress, and the details
                        // fetched for that state supply the percentage. Any other code leaves the
                        // newly created details object in place.
                        switch (bitLockerEncryptionHelper.GetBitLockerEncryptDecryptStatus(isBitLockerEnabledForSystemVolumeOnly))
                        {
                            case 1:
                                bitLockerEncryptionDetails = bitLockerEncryptionHelper.GetBitLockerDetails(DriveState.Encrypted, isBitLockerEnabledForSystemVolumeOnly);
                                this.logger.LogDebug("Bit Locker Encryption : Encryption is completed");
                                bitLockerStatus |= (short)16;
                                break;
                            case 2:
                                bitLockerEncryptionDetails = bitLockerEncryptionHelper.GetBitLockerDetails(DriveState.EncryptionInProgress, isBitLockerEnabledForSystemVolumeOnly);
                                bitLockerStatus |= (short)32;
                                this.logger.LogDebug("Bit Locker  encryption InProgress");
                                bitLockerStatus |= (short)16;
                                break;
                            case 3:
                                bitLockerStatus |= (short)32;
                                this.logger.LogDebug("Bit locker decryption InProgress");
                                bitLockerEncryptionDetails = bitLockerEncryptionHelper.GetBitLockerDetails(DriveState.DecryptionInProgress, isBitLockerEnabledForSystemVolumeOnly);
                                break;
                            default:
                                this.logger.LogDebug("Bit Locker Not encrypted or decrypted completely");
                                break;
                        }
                        encryptPercentage = (short)bitLockerEncryptionDetails.EncryptDecryptPercentage;
                        // Worked example: encryption in progress on the system drive only gives 1
                        // | 32 | 16 | 8 = 57, finished encryption on all volumes gives 1 | 16 | 4
                        // = 21, and decryption in progress on all volumes gives 1 | 32 | 4 = 37.
                        // When BitLocker is off, status and percentage both stay 0.
                        bitLockerStatus |= (short)(isBitLockerEnabledForSystemVolumeOnly ? 8 : 4);
                    }

                    // The recovery key is read even when BitLocker is off and may be empty. If the
                    // helper's catch returns null, reading its Length below throws and the outer
                    // catch returns an empty list.
                    string recoveryKey = await GetAllRecoveryKeysAsync().ConfigureAwait(false);
                    // The layout is status, percentage and key length as 2-byte values in the
                    // machine byte order used by BitConverter, then the key as ASCII bytes, two
                    // zero bytes and an optional 2-byte DDPE status. For a 13-character key the
                    // payload is 2 + 2 + 2 + 13 + 2 = 21 bytes, or 23 with DDPE.
                    var encStatus = BitConverter.GetBytes(bitLockerStatus);
                    var encPercentage = BitConverter.GetBytes(encryptPercentage);
                    var byteKeyLength = BitConverter.GetBytes((short)recoveryKey.Length);
                    var reserved = BitConverter.GetBytes((short)0);
                    sample.AddRange(encStatus);
                    sample.AddRange(encPercentage);
                    sample.AddRange(byteKeyLength);
                    sample.AddRange(Encoding.ASCII.GetBytes(recoveryKey));
                    sample.AddRange(reserved);

                    if (isDdpStatusSupported)
                    {
                        var ddpeStatus = BitConverter.GetBytes((short)dellDdpeSample.IsDdpeEnabled());
                        sample.AddRange(ddpeStatus);
                    }
                }

                return sample;
            }

            catch (Exception ex)
            {
                // Any failure gives an empty list, so PrepareSamplesAsync sends an empty payload
                // instead of a partial one.
                logger.LogError(ex, "GetSampleAsync");
                return new List<byte>();
            }
        }

        /// <summary>
        /// Get SampleMessage
        /// </summary>
        /// <returns>SampleMessageEntity</returns>
        public async Task<SampleMessageEntity> PrepareSamplesAsync()
        {
            // Both conditions must hold for the protobuf format; the second argument of
            // IsFeatureSupportedOnServer is the minimum server version for it. This branch has no
            // try/catch, so exceptions from the providers reach the caller.
            if (await featureHelper.IsFeatureEnabledAsync("BitlockerEnhancementMode").ConfigureAwait(false) &&
                helper.IsFeatureSupportedOnServer(await this.helper.GetServerVersionAsync().ConfigureAwait(false), "21.01.0.0"))
            {
                var protocol = InterrogatorEnumerations.DiskEncryptionV3Sample;

                byte[] sampleMessage;
                // User-specific samples carry removable drive details read from the database and
                // switch the header to the BitLocker To Go protocol; every other sample type keeps
                // the V3 disk encryption protocol.
                if (SampleType == Agent.Entity.SampleType.UserSpecificSample)
                {
                    var removableDrivesSampleMessage = new RemovableDrivesSampleMessage();
                    removableDrivesSampleMessage.Drives.Add(await driveDetailsProvider.GetRemovableDriveDetailsFromDBAsync());
                    var sample = removableDrivesSampleMessage;
                    this.logger.LogDebug("{Drives}", sample.Drives.ToString().RemoveRecoveryKey());
                    sampleMessage = sample.ToByteArray();
                    protocol = InterrogatorEnumerations.DiskEncryptionBitlockerToGoSample;
                }
                else
                {
                    var sampleMessageRawDeviceSampling = new DiskEncryptionSampleMessage();
                    sampleMessageRawDeviceSampling.Drives.Add(await driveDetailsProvider.GetDriveDetailsAsync());
                    var sampleMessageFromRaw = sampleMessageRawDeviceSampling;
                    // When the message holds no drives, sampleMessage stays null and the returned
                    // entity carries an empty byte array instead of a header-only payload.
                    if (sampleMessageFromRaw.Drives is null || sampleMessageFromRaw.Drives.Count == 0)
                    {
                        sampleMessage = null;
                        this.logger.LogInformation("Bitlocker Sample message has drives count as zero or null.");
                    }
                    else
                    {
                        this.logger.LogDebug("{Drives}", sampleMessageFromRaw.Drives.ToString().RemoveRecoveryKey());
                        sampleMessage = sampleMessageFromRaw.ToByteArray();
                    }
                }

                return new SampleMessageEntity
                {
                    SampleMessage = ((sampleMessage is not null) ? Utility.AddHeaderToSample(new List<byte>(sampleMessage), protocol) : Array.Empty<byte>())
                };
            }

            var sampleMessageEntity = new SampleMessageEntity();
            // GetSampleAsync must finish before isDdpStatusSupported is read below, since it sets
            // that field for the current server.
            var encryptionSampleBinaryPayload = await GetSampleAsync().ConfigureAwait(false);
            if(encryptionSampleBinaryPayload.Count > 0)
            {
                var sampleType = isDdpStatusSupported ? InterrogatorEnumerations.DiskEncryptionSampleV2 : InterrogatorEnumerations.DiskEncryption; //v2 sample for DDPE support
                sampleMessageEntity.SampleMessage = Utility.AddHeaderToSample(encryptionSampleBinaryPayload, sampleType);
            }
            else
            {
                sampleMessageEntity.SampleMessage = Array.Empty<byte>();
            }

            return sampleMessageEntity;
        }

        /// <summary>
        /// If the BitLockerEncryptionSample has ENcryption details to be sent
        /// </summary>
        /// <returns></returns>
        public bool SystemSecurityStatus()
        {
            // This reports only the volume-level protection check and does not look at profiles or
            // the sample type.
            if (CheckFoBitLockerEncryption())
                return true;

            return false;
        }

        /// <summary>
        /// A stored agent setting exactly equal to "True" (ordinal and case-sensitive) short-cuts
        /// the check. Otherwise at least one encryption profile group must exist, and a null or
        /// empty array gives false.
        /// </summary>
        private async Task<bool> IsBitLockerProfilePresentAsync()
        {
            var model = await agentSettingBusiness.GetSettingsAsync("BitLockerProfilePresent").ConfigureAwait(false);
            if (model != null && model.Value.Equals("True"))
            {
                Log.Logger.LogDebug("BitLocker Profile is present on the device ");
                return true;
            }
            var profilePresent = false;
            ProfileGroupModel[] profileGroupModel = await profileGroupBusiness
                    .SelectProfileGroupsByTypeAsync("com.lanvaren.winrt.encryption")
                    .ConfigureAwait(false);
            if (profileGroupModel != null && profileGroupModel.Length > 0)
            {
                profilePresent = true;
            }

            Log.Logger.LogDebug("Is BitLocker Profile Present {profilePresent} ", profilePresent);
            return profilePresent;
        }

        private async Task<string> GetAllRecoveryKeysAsync()
        {
            try
            {
                //// fetch the bitlocker keys.
                var recoveryKeyString = string.Empty;
                var bitLockerKey = string.Empty;
                // ForceSample skips the profile lookup, in the same way as the gate in
                // GetSampleAsync.
                bool isBitLockerProfilePresent = (SampleType == SampleType.ForceSample) || (await IsBitLockerProfilePresentAsync().ConfigureAwait(false));

                if (isBitLockerProfilePresent)
                {
                    bitLockerKey = await bitLockerEncryptionHelper.GetUserBitLockerRecoveryKeyAsync();
                }

                if (!string.IsNullOrEmpty(bitLockerKey))
                {
                    // A non-empty key gets the "BL:" prefix, so key K becomes "BL:K", and
                    // GetSampleAsync measures and writes that prefixed string. An empty or null
                    // key yields an empty string.
                    recoveryKeyString = "BL:" + bitLockerKey;
                }

                if (!string.IsNullOrEmpty(recoveryKeyString) && recoveryKeyString.StartsWith(";"))
                {
                    recoveryKeyString = recoveryKeyString.Replace(";", string.Empty);
                }

                return recoveryKeyString;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "GetAllRecoveryKeysAsync");
                // On failure this returns null rather than an empty string.
                return null;
            }
        }
    }
}
