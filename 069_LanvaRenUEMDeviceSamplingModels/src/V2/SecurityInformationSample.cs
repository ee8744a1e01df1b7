/*
 * Models a device security information sample whose typed, mostly nullable properties carry
 * passcode, encryption, firewall, antivirus, update, boot, bootstrap token, recovery key and Play
 * Integrity state. GetSampleValueToComputeHash turns the sample into one string by appending the
 * sample type and then each property, in a fixed order, onto a builder the caller supplies. It
 * returns the builder's full text. The nested Validator keeps one shared instance. Its rules check
 * only that the enum values that are present are defined members, including each listed Play
 * Integrity verdict, so absent values pass.
 */
using System;
using System.Text;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using LanvaRen.UEM.DeviceSampling.Models.Enumerations;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class SecurityInformationSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.SecurityInformationSamples;

        /// <summary>
        /// Each converter attribute applies only to System.Text.Json serialization of its property.
        /// </summary>
        [System.Text.Json.Serialization.JsonConverter(typeof(NumberConverter<int>))]
        public int HardwareEncryptionCaps { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool>))]
        public bool PasscodeCompliant { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool>))]
        public bool PasscodeCompliantWithProfiles { get; set; }

        /// <summary>
        /// A null flag appends nothing to the hash input, while a value appends True or False, so
        /// null and false give different strings.
        /// </summary>
        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? PasscodePresent { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? EncryptionStatus { get; set; }

        /// <summary>
        /// The validator checks this only when it is set; the hash input receives its enum text, or
        /// nothing when it is null.
        /// </summary>
        public SecurityComponentState? FirewallStatus { get; set; }

        public SecurityComponentState? AntivirusStatus { get; set; }

        public SecurityUpdateState? AutoUpdateStatus { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool>))]
        public bool FDEHasPersonalRecoveryKey { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool>))]
        public bool FDEHasInstitutionalRecoveryKey { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(NumberConverter<int?>))]
        public int? PasscodeLockGracePeriod { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(NumberConverter<int?>))]
        public int? PasscodeLockGracePeriodEnforced { get; set; }

        public string PersonalRecoveryKeyDeviceKey { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? UserApprovedEnrollment { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? EnrolledViaDEP { get; set; }

        public string ExternalBootLevel { get; set; }

        public string SecureBootLevel { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsActivationLockManageable { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? AuthenticatedRootVolumeEnabled { get; set; }
        public string BootstrapTokenAllowedForAuthentication { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? BootstrapTokenRequiredForKernelExtensionApproval { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? BootstrapTokenRequiredForSoftwareUpdate { get; set; }

        [System.Text.Json.Serialization.JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsRecoveryLockEnabled { get; set; }

        public string CurrentPersonalRecoveryKeyValue { get; set; }

        public string OldPersonalRecoveryKeyValue { get; set; }

        /// <summary>
        /// The three recovery key timestamps are appended as created, modified, then last valid,
        /// which is not their declaration order, and the hash depends on that append order.
        /// </summary>
        public System.DateTime? RecoveryKeyModifiedOn { get; set; }

        public DateTime? RecoveryKeyCreatedOn { get; set; }

        public DateTime? RecoveryKeyLastValidOn { get; set; }

        /// <summary>
        /// A null value appends nothing to the hash input; otherwise its ToString supplies the
        /// sorted, comma-joined verdicts.
        /// </summary>
        public SecurityPlayIntegrity PlayIntegrity { get; set; }

        /// <summary>
        /// Values are joined with no separators, so the sequence of appends alone defines the
        /// input. For example, with caps 3, compliant true, with-profiles false and PasscodePresent
        /// null, the text begins SecurityInformationSamples3TrueFalse. Adding or moving an append
        /// changes the string for samples with the same values.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(this.HardwareEncryptionCaps);
            stringBuilder.Append(this.PasscodeCompliant);
            stringBuilder.Append(this.PasscodeCompliantWithProfiles);
            stringBuilder.Append(this.PasscodePresent);
            stringBuilder.Append(this.EncryptionStatus);
            stringBuilder.Append(this.FirewallStatus);
            stringBuilder.Append(this.AntivirusStatus);
            stringBuilder.Append(this.AutoUpdateStatus);
            stringBuilder.Append(this.FDEHasPersonalRecoveryKey);
            stringBuilder.Append(this.FDEHasInstitutionalRecoveryKey);
            stringBuilder.Append(this.PasscodeLockGracePeriod);
            stringBuilder.Append(this.PasscodeLockGracePeriodEnforced);
            stringBuilder.Append(this.PersonalRecoveryKeyDeviceKey);
            stringBuilder.Append(this.UserApprovedEnrollment);
            stringBuilder.Append(this.EnrolledViaDEP);
            stringBuilder.Append(this.ExternalBootLevel);
            stringBuilder.Append(this.SecureBootLevel);
            stringBuilder.Append(this.IsActivationLockManageable);
            stringBuilder.Append(this.AuthenticatedRootVolumeEnabled);
            stringBuilder.Append(this.BootstrapTokenAllowedForAuthentication);
            stringBuilder.Append(this.BootstrapTokenRequiredForKernelExtensionApproval);
            stringBuilder.Append(this.BootstrapTokenRequiredForSoftwareUpdate);
            stringBuilder.Append(this.IsRecoveryLockEnabled);
            stringBuilder.Append(this.CurrentPersonalRecoveryKeyValue);
            stringBuilder.Append(this.OldPersonalRecoveryKeyValue);
            stringBuilder.Append(this.RecoveryKeyCreatedOn);
            stringBuilder.Append(this.RecoveryKeyModifiedOn);
            stringBuilder.Append(this.RecoveryKeyLastValidOn);
            stringBuilder.Append(this.PlayIntegrity);

            // The result is the whole builder, so any text the caller put in before this call is
            // part of it.
            return stringBuilder.ToString();
        }

        /// <summary>
        /// The private constructor and single static instance mean the rules are built once and
        /// shared by every validation.
        /// </summary>
        internal sealed class Validator : AbstractValidator<SecurityInformationSample>
        {
            internal static Validator Instance { get; } = new Validator();

            private Validator()
            {
                const string firewallStatus = "FirewallStatus";
                const string antivirusStatus = "AntivirusStatus";
                const string autoUpdateStatus = "AutoUpdateStatus";
                const string playIntegrity = "PlayIntegrity";

                // Registers a presence-gated enum check for each of the three status properties
                // through the local function below.
                WhenInEnumIsOptional(firewallStatus, antivirusStatus, autoUpdateStatus);

                // The When guard lets a null PlayIntegrity or a null verdict list pass; otherwise
                // each listed verdict must be a defined enum member, and failures are reported
                // under the name PlayIntegrity.
                RuleForEach(x => x.PlayIntegrity.RecognitionVerdict).IsInEnum().WithName(playIntegrity).When(s => s.PlayIntegrity?.RecognitionVerdict != null);

                // Maps each name to its own rule; a name that matches no case falls to the default
                // branch and adds nothing.
                void WhenInEnumIsOptional(params string[] propertyNames)
                {
                    foreach (string propertyName in propertyNames)
                    {
                        switch (propertyName)
                        {
                            case firewallStatus:
                                // The HasValue guard makes the property optional: null passes, and
                                // only a set value must be a defined SecurityComponentState. The
                                // next two cases work the same way for their properties.
                                RuleFor(s => s.FirewallStatus).IsInEnum().WithName(firewallStatus).When(s => s.FirewallStatus.HasValue);
                                break;
                            case antivirusStatus:
                                RuleFor(s => s.AntivirusStatus).IsInEnum().WithName(antivirusStatus).When(s => s.AntivirusStatus.HasValue);
                                break;
                            case autoUpdateStatus:
                                RuleFor(s => s.AutoUpdateStatus).IsInEnum().WithName(autoUpdateStatus).When(s => s.AutoUpdateStatus.HasValue);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
    }
}
