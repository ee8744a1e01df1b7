using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Messaging;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem;

[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[Alias("uem.certificate_create", SchemaUri = "avro://uem/certificate_create")]
[ProtoContract(Name = "UemCertificateCreate", Origin = "uem.certificate_create.proto",
UseProtoMembersOnly = true)]
public sealed class CertificateCreate :
    IEquatable<CertificateCreate>,
    ICertificateEvent,
    IEvent,
    IValidatable,
    IValidatableInternal
{
    private Certificate _CertificateField;

    /// <summary>
    ///     Gets or Sets Certificate
    /// </summary>
    [Alias("certificate", IsNullable = false)]
    [ProtoMember(1, Name = "certificate")]
    [JsonProperty("certificate")]
    [JsonPropertyName("certificate")]
public Certificate Certificate
    {
        get => _CertificateField;
        set => _CertificateField = Validator.ValidateAndReturn(this, "certificate", value, false);
    }

    private long _SequenceNumberField;

    /// <summary>
    ///     Gets or Sets SequenceNumber
    /// </summary>
    [Alias("sequence_number", IsNullable = false)]
    [ProtoMember(2, Name = "sequence_number")]
    [JsonProperty("sequence_number")]
    [JsonPropertyName("sequence_number")]
public long SequenceNumber
    {
        get => _SequenceNumberField;
        set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
    }

    IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

    /// <summary>
    ///     Override ==
    /// </summary>
    public static bool operator ==(CertificateCreate left, CertificateCreate right)
    {
        return Equals(left, right);
    }

    /// <summary>
    ///     Override !=
    /// </summary>
    public static bool operator !=(CertificateCreate left, CertificateCreate right)
    {
        return !Equals(left, right);
    }

    /// <summary>
    ///     Returns true if CertificateCreate instances are equal
    /// </summary>
    /// <param name="other">Instance of CertificateCreate to be compared</param>
    /// <returns>Boolean</returns>
    public bool Equals(CertificateCreate other)
    {
        return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    }

    /// <summary>
    ///     Returns true if objects are equal
    /// </summary>
    /// <param name="obj">Object to be compared</param>
    /// <returns>Boolean</returns>
    public override bool Equals(object obj)
    {
        return Equals(obj as CertificateCreate);
    }

    /// <summary>
    ///     Gets the hash code
    /// </summary>
    /// <returns>Hash code</returns>
    public override int GetHashCode()
    {
        return GetUniqueKeys().GetHashCode();
    }

    IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
    {
        return Validator.ConvertErrorMap(this, null, groupName);
    }

    private object GetUniqueKeys()
    {
        return new
        {
            Certificate,
            SequenceNumber
        };
    }

    private void SetUniqueKeys(object value)
    {
        Certificate = (value as dynamic).Certificate;
        SequenceNumber = (value as dynamic).SequenceNumber;
    }
}
