/*
 * Models one configuration profile reported by a device as a sample, carrying its payload
 * metadata, its signer certificates and, for declarative management, its installation status,
 * errors and references. Newtonsoft attributes and System.Text.Json attributes sit side by side,
 * so both serializers read and write the same shape, with snake_case names on the declarative
 * fields. GetSampleValueToComputeHash walks the fields in a fixed order into the caller's
 * StringBuilder. It calls AppendDeclarationItemValues and AppendInlinedEntitySample only when
 * ManagementType is Declarative. The nested Validator checks a sample and applies its declarative
 * rules under the same condition.
 */
namespace LanvaRen.UEM.DeviceSampling.Models.V2;

using LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;
using LanvaRen.UEM.Extensions.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;
using FluentValidation;
using SystemJson = System.Text.Json;

/// <summary>
/// Newtonsoft drops null items inside collections through ItemNullValueHandling. The JsonIgnore
/// attributes below are the System.Text.Json ones, via the using alias, so they steer only that
/// serializer.
/// </summary>
[Serializable]
[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
public class ProfileListSample : InterrogatorTypedSample
{
    /// <summary>
    /// Always false, and this value is itself appended to the hash text.
    /// </summary>
    public override bool IsComparable { get { return false; } }

    public override SampleTypes SampleType => SampleTypes.ProfileListSamples;
    public ProfileContext ProfileContext { get; set; }

    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public String PayloadUUID { get; set; }

    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public String PayloadIdentifier { get; set; }

    /// <summary>
    /// WhenWritingDefault means a PayloadVersion of 0 is left out by System.Text.Json, while
    /// Newtonsoft still writes it.
    /// </summary>
    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
    [JsonConverter(typeof(NumberConverter<int>))]
    public int PayloadVersion { get; set; }

    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public String PayloadDisplayName { get; set; }

    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public String PayloadOrganization { get; set; }

    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public String PayloadDescription { get; set; }

    [JsonConverter(typeof(BooleanConverter<bool>))]
    public bool PayloadRemovalDisallowed { get; set; }

    [JsonConverter(typeof(BooleanConverter<bool>))]
    public bool HasRemovalPasscode { get; set; }

    [JsonConverter(typeof(BooleanConverter<bool>))]
    public bool IsEncrypted { get; set; }

    [JsonConverter(typeof(BooleanConverter<bool>))]
    public bool IsManaged { get; set; }

    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public List<PayloadContent> Payload { get; set; }

    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public List<DeviceCertificateEntity> SignerCertificates { get; set; }

    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public List<CertificateInformation> SignerCertificateList { get; set; }

    [JsonConverter(typeof(NumberConverter<int>))]
    public int ProfileVersion { get; set; }

    /// <summary>
    /// Defaults to Imperative, so a new sample skips every declarative-only hash field and
    /// validator rule until this is set to Declarative.
    /// </summary>
    public ManagementType ManagementType { get; set; } = ManagementType.Imperative;

    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public String ApplicationPackageId { get; set; }

    [JsonConverter(typeof(BooleanConverter<bool>))]
    public bool CollectUnmanagedProfiles { get; set; }

    /// <summary>
    /// Guid.Empty is the default here, so System.Text.Json omits it on write, and the validator's
    /// NotEmpty rule rejects it.
    /// </summary>
    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingDefault)]
    public Guid DeviceProfileUUID { get; set; }

    [JsonConverter(typeof(BooleanConverter<bool>))]
    public bool IsProvisioningEnabled { get; set; }

    /// <summary>
    /// Not read by GetSampleValueToComputeHash, so changing it alone leaves the hash text
    /// unchanged.
    /// </summary>
    [Obsolete("Use Installation Status field")]
    public SampleEntityStatus Status { get; set; }

    /// <summary>
    /// JsonProperty and JsonPropertyName carry the same name so the two serializers agree on the
    /// key; the same pairing repeats below.
    /// </summary>
    [JsonProperty("installation_status")]
    [System.Text.Json.Serialization.JsonPropertyName("installation_status")]
    public InstallationStatus? InstallationStatus { get; set; }

    [JsonProperty("reason")]
    [System.Text.Json.Serialization.JsonPropertyName("reason")]
    public string Reason { get; set; }

    [JsonProperty("installation_token")]
    [System.Text.Json.Serialization.JsonPropertyName("installation_token")]
    public string InstallationToken { get; set; }

    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(BooleanConverter<bool?>))]
    public bool? IsSystemProfile { get; set; }

    [JsonProperty("active")]
    [System.Text.Json.Serialization.JsonPropertyName("active")]
    [JsonConverter(typeof(BooleanConverter<bool>))]
    public bool IsActive { get; set; }

    [JsonProperty("error_details")]
    [System.Text.Json.Serialization.JsonPropertyName("error_details")]
    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public List<ErrorAttributes> ErrorDetails { get; set; }

    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public List<ReferencedEntity> References { get; set; }

    [JsonProperty("inline_entities")]
    [System.Text.Json.Serialization.JsonPropertyName("inline_entities")]
    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public List<InlineEntitySampleInfo> InlineEntities { get; set; }

    [JsonProperty("is_orphan")]
    [System.Text.Json.Serialization.JsonPropertyName("is_orphan")]
    [JsonConverter(typeof(BooleanConverter<bool?>))]
    public bool? IsOrphan { get; set; }

    [JsonProperty("delivery_method")]
    [System.Text.Json.Serialization.JsonPropertyName("delivery_method")]
    [JsonIgnore(Condition = SystemJson.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public ResourceDeliveryMethod? DeliveryMethod { get; set; }

    /// <summary>
    /// Appends fields to the builder in a fixed order with no separators and returns the builder's
    /// whole content, including anything the caller wrote before. Reordering these lines changes
    /// the text produced for identical data. Null lists are skipped, so a null list and an empty
    /// list give the same text, and null strings or null nullable values add nothing.
    /// PayloadIdentifier, PayloadOrganization and Status are not included.
    /// </summary>
    public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
    {
        _ = stringBuilder.Append(SampleType);
        _ = stringBuilder.Append(PayloadUUID);
        _ = stringBuilder.Append(ApplicationPackageId);
        _ = stringBuilder.Append(CollectUnmanagedProfiles);
        _ = stringBuilder.Append(DeviceProfileUUID);
        _ = stringBuilder.Append(HasRemovalPasscode);
        _ = stringBuilder.Append(IsComparable);
        _ = stringBuilder.Append(IsEncrypted);
        _ = stringBuilder.Append(IsManaged);
        _ = stringBuilder.Append(ProfileContext);

        // Each payload adds its seven values in list order, so reordering the list changes the
        // text.
        if (Payload != null)
        {
            foreach (var payloadItem in Payload)
            {
                _ = stringBuilder.Append(payloadItem.PayloadDescription);
                _ = stringBuilder.Append(payloadItem.PayloadDisplayName);
                _ = stringBuilder.Append(payloadItem.PayloadIdentifier);
                _ = stringBuilder.Append(payloadItem.PayloadOrganization);
                _ = stringBuilder.Append(payloadItem.PayloadType);
                _ = stringBuilder.Append(payloadItem.PayloadUUID);
                _ = stringBuilder.Append(payloadItem.PayloadVersion);
            }
        }

        _ = stringBuilder.Append(PayloadDescription);
        _ = stringBuilder.Append(PayloadDisplayName);
        _ = stringBuilder.Append(PayloadVersion);
        _ = stringBuilder.Append(ProfileVersion);

        // Only the ID, IsLoaded and Uuid of each certificate entity take part.
        if (SignerCertificates != null)
        {
            foreach (var signerCert in SignerCertificates)
            {
                _ = stringBuilder.Append(signerCert.ID);
                _ = stringBuilder.Append(signerCert.IsLoaded);
                _ = stringBuilder.Append(signerCert.Uuid);
            }
        }

        if (SignerCertificateList != null)
        {
            foreach (var signerCert in SignerCertificateList)
            {
                _ = stringBuilder.Append(signerCert.CommonName);
                _ = stringBuilder.Append(signerCert.Thumbprint);
            }
        }

        // Appended on both paths, so switching the management type alone changes the text.
        _ = stringBuilder.Append(ManagementType);

        // Declarative samples add status, reason, token, activity, errors and references, then
        // each inline entity in list order; imperative samples skip all of these.
        if (ManagementType == ManagementType.Declarative)
        {
            AppendDeclarationItemValues(stringBuilder);

            if (InlineEntities != null)
            {
                foreach (var item in InlineEntities)
                {
                    AppendInlinedEntitySample(stringBuilder, item);
                }
            }
        }

        // A null IsSystemProfile, IsOrphan or DeliveryMethod adds nothing, whereas false or a set
        // value adds its text.
        _ = stringBuilder.Append(IsProvisioningEnabled);
        _ = stringBuilder.Append(IsSystemProfile);
        _ = stringBuilder.Append(IsOrphan);
        _ = stringBuilder.Append(DeliveryMethod);

        return stringBuilder.ToString();
    }


    /// <summary>
    /// Mirrors AppendDeclarationItemValues for one inline entity. It appends the resource UUID,
    /// version, status, type and activity, then each error's code and description and each
    /// reference's ResourceUuid, and skips null lists.
    /// </summary>
    private void AppendInlinedEntitySample(StringBuilder stringBuilder, InlineEntitySampleInfo inlineEntitySampleInfo)
    {
        _ = stringBuilder.Append(inlineEntitySampleInfo.ResourceUuid);
        _ = stringBuilder.Append(inlineEntitySampleInfo.Version);
        _ = stringBuilder.Append(inlineEntitySampleInfo.InstallationStatus);
        _ = stringBuilder.Append(inlineEntitySampleInfo.Type);
        _ = stringBuilder.Append(inlineEntitySampleInfo.IsActive);

        if (inlineEntitySampleInfo.ErrorDetails != null)
        {
            foreach (var errorAttributeInfo in inlineEntitySampleInfo.ErrorDetails)
            {
                _ = stringBuilder.Append(errorAttributeInfo.Code);
                _ = stringBuilder.Append(errorAttributeInfo.Description);
            }
        }

        if (inlineEntitySampleInfo.References != null)
        {
            foreach (var reference in inlineEntitySampleInfo.References)
            {
                _ = stringBuilder.Append(reference.ResourceUuid);
            }
        }

    }

    /// <summary>
    /// Appends this sample's own declarative state; it is called only from the Declarative branch
    /// of GetSampleValueToComputeHash, before the inline entities.
    /// </summary>
    private void AppendDeclarationItemValues(StringBuilder stringBuilder)
    {
        _ = stringBuilder.Append(InstallationStatus);
        _ = stringBuilder.Append(Reason);
        _ = stringBuilder.Append(InstallationToken);
        _ = stringBuilder.Append(IsActive);

        if (ErrorDetails != null)
        {
            foreach (var errorAttributeInfo in ErrorDetails)
            {
                _ = stringBuilder.Append(errorAttributeInfo.Code);
                _ = stringBuilder.Append(errorAttributeInfo.Description);
            }
        }

        if (References != null)
        {
            foreach (var reference in References)
            {
                _ = stringBuilder.Append(reference.ResourceUuid);
            }
        }

    }

    /// <summary>
    /// The constructor is private, so the single shared instance is reached through Instance, and
    /// the rules are registered once in it.
    /// </summary>
    internal sealed class Validator : AbstractValidator<ProfileListSample>
    {
        internal static Validator Instance { get; } = new Validator();

        private Validator()
        {
            // Applies to every management type; FluentValidation's NotEmpty rejects Guid.Empty.
            RuleFor(s => s.DeviceProfileUUID)
                .NotEmpty()
                .WithName(nameof(DeviceProfileUUID));

            RuleFor(s => s.InstallationStatus)
                .IsInEnum()
                .WithName(nameof(InstallationStatus))
                .When(s => s.ManagementType == ManagementType.Declarative);

            // For an int, NotEmpty fails on 0, so a declarative sample needs a non-zero
            // ProfileVersion, while imperative samples may leave it at 0.
            RuleFor(s => s.ProfileVersion)
                .NotEmpty()
                .WithName(nameof(ProfileVersion))
                .When(s => s.ManagementType == ManagementType.Declarative);

            RuleFor(s => s.PayloadIdentifier)
                .NotEmpty()
                .WithName(nameof(PayloadIdentifier))
                .When(s => s.ManagementType == ManagementType.Declarative);

            // Each inline entity is checked with its own validator, and the When guard keeps a
            // null list from being iterated.
            RuleForEach(s => s.InlineEntities)
                .SetValidator(InlineEntitySampleInfo.Validator.Instance)
                .When(s => s.InlineEntities != null);
        }
    }
}
