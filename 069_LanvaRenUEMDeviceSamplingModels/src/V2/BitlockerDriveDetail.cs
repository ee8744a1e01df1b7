/*
 * Describes one encrypted volume as a settable data object and carries a nested FluentValidation
 * validator for it. Numeric and boolean fields are read and written through the NumberConverter
 * and BooleanConverter types from the extension library. Validator checks that every enum field
 * holds a defined value, and it hands each key protector to KeyProtector.Validator.Instance.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public class BitlockerDriveDetail
    {
        public string VolumeIdentifier { get; set; }

        public string DriveLetter { get; set; }

        public string VolumeName { get; set; }

        public VolumeType VolumeType { get; set; }

        [JsonConverter(typeof(NumberConverter<long>))]
        public long SizeInBytes { get; set; }

        public string BitlockerVersion { get; set; }

        public ConversionStatus ConversionStatus { get; set; }

        [JsonConverter(typeof(NumberConverter<decimal>))]
        public decimal PercentageEncrypted { get; set; }

        public EncryptionMethod EncryptionMethod { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool ProtectionStatus { get; set; }

        /// <summary>
        /// Both Newtonsoft.Json and System.Text.Json map this property to the JSON name
        /// reboots_remaining rather than to its C# name.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("reboots_remaining")]
        [JsonPropertyName("reboots_remaining")]
        [JsonConverter(typeof(NumberConverter<int>))]
        public int NumRebootsRemaining { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool LockStatus { get; set; }

        public string IdentificationField { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool AutoUnlock { get; set; }

        public DellDdpeStatus DellDdpeStatus { get; set; }

        public SuspendedStatus SuspendedStatus { get; set; }

        public string ProfileUniqueKey { get; set; }

        public ICollection<KeyProtector> KeyProtectors { get; set; }

        /// <summary>
        /// Defaults to true, so a payload that omits the field deserializes as an active drive.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsActive { get; set; } = true;

        /// <summary>
        /// The private constructor and the static Instance make this one shared validator. Each
        /// IsInEnum rule fails a value that matches no declared enum member, and the error reports
        /// the name given by WithName.
        /// </summary>
        internal sealed class Validator : AbstractValidator<BitlockerDriveDetail>
        {
            private Validator()
            {
                RuleFor(s => s.DellDdpeStatus)
                    .IsInEnum()
                    .WithName(nameof(DellDdpeStatus));
                RuleFor(s => s.EncryptionMethod)
                    .IsInEnum()
                    .WithName(nameof(EncryptionMethod));
                RuleFor(s => s.ConversionStatus)
                    .IsInEnum()
                    .WithName(nameof(ConversionStatus));
                RuleFor(s => s.VolumeType)
                    .IsInEnum()
                    .WithName(nameof(VolumeType));
                RuleFor(s => s.SuspendedStatus)
                    .IsInEnum()
                    .WithName(nameof(SuspendedStatus));
                // The When guard skips this rule when KeyProtectors is null, so a drive with no
                // list passes validation.
                RuleForEach(s => s.KeyProtectors)
                    .SetValidator(KeyProtector.Validator.Instance)
                    .When(s => s.KeyProtectors != null);
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
