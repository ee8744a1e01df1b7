/*
 * Carries a Windows device's full-disk encryption state, made of summary flags and a per-drive
 * detail list, and turns it into one string for hashing. GetSampleValueToComputeHash writes the
 * summary fields first, then each drive's fields followed by that drive's key protectors, in
 * collection order. The nested Validator checks only the drive list, handing each drive to
 * BitlockerDriveDetail's validator.
 */
using System.Collections.Generic;
using System.Text;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Windows device full disk encryption information
    /// </summary>
    public class DiskEncryptionV3Sample : InterrogatorTypedSample
    {
        /// <summary>
        /// Value indicating whether the OS volume is encrypted or not
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool SystemDriveEncrypted { get; set; }

        /// <summary>
        /// The encryption status of disk, whether it is fully encrypted or being encrypted or decrypted
        /// </summary>
        public BitlockerStatus EncryptionStatus { get; set; }

        /// <summary>
        /// The encryption method used on OS volume
        /// </summary>
        public EncryptionMethod EncryptionMethod { get; set; }

        /// <summary>
        /// Value indicating whether any of the disks on the device is not encrypted
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool AnyDriveNotEncrypted { get; set; }

        /// <summary>
        /// Indicates that recovery key has been generated for Encrypted
        /// disk
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool RecoveryKeyPresent { get; set; }

        /// <summary>
        /// BitLocker details of each drive
        /// </summary>
        public ICollection<BitlockerDriveDetail> BitlockerDriveDetails { get; set; }

        /// <summary>
        /// Shares DiskEncryptionSamples with DiskEncryptionSample, so the leading value of the hash
        /// string does not tell the two shapes apart; only the fields that follow do.
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.DiskEncryptionSamples;

        /// <summary>
        /// The builder is not cleared first, so the returned string also holds whatever the caller
        /// already appended; values go in with no separator, so changing the order or adding an
        /// append changes every resulting string.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(this.SampleType);
            // Append(bool) writes True or False.
            stringBuilder.Append(this.SystemDriveEncrypted);
            stringBuilder.Append(this.EncryptionStatus);
            stringBuilder.Append(this.EncryptionMethod);
            stringBuilder.Append(this.AnyDriveNotEncrypted);
            stringBuilder.Append(this.RecoveryKeyPresent);
            // A null drive list adds nothing, the same as an empty one; the same drives listed in
            // a different order give a different string.
            if (this.BitlockerDriveDetails != null)
            {
                foreach (var drive in this.BitlockerDriveDetails)
                {
                    stringBuilder.Append(drive.VolumeIdentifier);
                    stringBuilder.Append(drive.DriveLetter);
                    stringBuilder.Append(drive.VolumeName);
                    stringBuilder.Append(drive.VolumeType);
                    stringBuilder.Append(drive.SizeInBytes);
                    stringBuilder.Append(drive.BitlockerVersion);
                    stringBuilder.Append(drive.ConversionStatus);
                    stringBuilder.Append(drive.PercentageEncrypted);
                    stringBuilder.Append(drive.EncryptionMethod);
                    stringBuilder.Append(drive.ProtectionStatus);
                    stringBuilder.Append(drive.NumRebootsRemaining);
                    stringBuilder.Append(drive.LockStatus);
                    stringBuilder.Append(drive.IdentificationField);
                    stringBuilder.Append(drive.AutoUnlock);
                    stringBuilder.Append(drive.IsActive);
                    stringBuilder.Append(drive.DellDdpeStatus);
                    stringBuilder.Append(drive.SuspendedStatus);
                    stringBuilder.Append(drive.ProfileUniqueKey);
                    // Protectors are written right after their own drive's fields, so moving a
                    // protector from one drive to another changes the string.
                    if (drive.KeyProtectors != null)
                    {
                        foreach (var protector in drive.KeyProtectors)
                        {
                            stringBuilder.Append(protector.KeyProtectorId);
                            stringBuilder.Append(protector.KeyProtectorType);
                            stringBuilder.Append(protector.RecoveryKey);
                            stringBuilder.Append(protector.CreatedOn);
                            stringBuilder.Append(protector.IsActive);
                        }
                    }
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Only the drive list has rules; the summary fields on the sample are not checked here.
        /// </summary>
        internal sealed class Validator : AbstractValidator<DiskEncryptionV3Sample>
        {
            internal static readonly Validator Instance = new Validator();
            private Validator()
            {
                // The When condition skips the rule when the list is null, and an empty list
                // passes with nothing to check.
                _ = this.RuleForEach(s => s.BitlockerDriveDetails)
                 .SetValidator(BitlockerDriveDetail.Validator.Instance)
                 .When(s => s.BitlockerDriveDetails != null);
            }
        }
    }
}
