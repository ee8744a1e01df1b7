/*
 * Holds the reported state of one Android OS update on a device: identifiers, status and detail,
 * install and download times, and an optional message code with arguments. Every property setter
 * passes the incoming value through Validator.ValidateAndReturn, with a flag that matches the
 * IsNullable setting in that field's Alias attribute. The two timestamps are stored as nullable
 * DateTimeOffset, but JSON and protobuf see them only as string companion properties converted by
 * ConvertLogicalType. Equality and hashing compare all eight values together as one anonymous-type
 * tuple.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Text;
using global::LanvaRen.UEM.Messaging;
using global::Microsoft.Extensions.DependencyInjection;
using global::System.Text.Json.Serialization;
using global::Newtonsoft.Json;
using global::Avro;
using global::ProtoBuf;

/// <summary>
/// AVRO schema to capture device os_update android supported update status and error
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceOsUpdateAndroid", Origin="device_ns.os_update.proto")]
public sealed class OsUpdateAndroid : IEquatable<OsUpdateAndroid>, IDeviceEntity, IValidatableInternal
{
    /// <summary>
    /// The ActivatorUtilitiesConstructor attribute makes dependency-injection activation pick this
    /// parameterless constructor, so the instance starts with every field at its default.
    /// </summary>
    [global::Microsoft.Extensions.DependencyInjection.ActivatorUtilitiesConstructor]
    public OsUpdateAndroid()
    {}

    private string _UpdateIdentifierField;
    [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"update_identifier")]
    [global::Newtonsoft.Json.JsonPropertyAttribute(@"update_identifier")]
    [Alias("update_identifier", IsNullable=false)]
    [ProtoBuf.ProtoMemberAttribute(1, Name="update_identifier")]
    public string UpdateIdentifier
    {
        get => _UpdateIdentifierField;
        // The false flag matches IsNullable=false on the Alias attribute, marking
        // update_identifier as a required field for validation.
        set => _UpdateIdentifierField = Validator.ValidateAndReturn(this, "update_identifier", value, false);
    }

    private SupportedOsUpdateAndroidStatus _StatusField;
    [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"status")]
    [global::Newtonsoft.Json.JsonPropertyAttribute(@"status")]
    [Alias("status", IsNullable=false)]
    [ProtoBuf.ProtoMemberAttribute(2, Name="status")]
    public SupportedOsUpdateAndroidStatus Status
    {
        get => _StatusField;
        set => _StatusField = Validator.ValidateAndReturn(this, "status", value, false);
    }

    private SupportedOsUpdateAndroidStatusDetail _StatusDetailField;
    [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"status_detail")]
    [global::Newtonsoft.Json.JsonPropertyAttribute(@"status_detail")]
    [Alias("status_detail", IsNullable=false)]
    [ProtoBuf.ProtoMemberAttribute(3, Name="status_detail")]
    public SupportedOsUpdateAndroidStatusDetail StatusDetail
    {
        get => _StatusDetailField;
        set => _StatusDetailField = Validator.ValidateAndReturn(this, "status_detail", value, false);
    }

    /// <summary>
    /// Backing storage for the typed timestamp; serializers never read it directly and go through
    /// SerializedInstalledAt instead.
    /// </summary>
    private global::System.Nullable<DateTimeOffset> _InstalledAtField;
    /// <summary>
    /// Both JSON libraries skip this typed property so that only the string companion is written
    /// under the installed_at name; UseProtoMembersOnly on the contract likewise keeps it off the
    /// protobuf wire, since it carries no ProtoMember.
    /// </summary>
    [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    [global::Newtonsoft.Json.JsonIgnoreAttribute]
    public global::System.Nullable<DateTimeOffset> InstalledAt
    {
        get => _InstalledAtField;
        // Validation runs on the typed value, including when it arrives from deserialization
        // through SerializedInstalledAt's setter.
        set => _InstalledAtField = Validator.ValidateAndReturn(this, "installed_at", value, true);
    }

    /// <summary>
    /// Protobuf field 4 and the installed_at JSON key map here; NullWrappedValue lets protobuf-net
    /// carry an absent value as null rather than dropping it indistinguishably.
    /// </summary>
    [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"installed_at")]
    [global::Newtonsoft.Json.JsonPropertyAttribute(@"installed_at")]
    [Alias("installed_at", IsNullable=true)]
    [ProtoBuf.ProtoMemberAttribute(4, Name="installed_at")]
    [ProtoBuf.NullWrappedValueAttribute]
    public string SerializedInstalledAt
    {
        // Computed on every read, so the string always reflects the current InstalledAt and holds
        // no separate state.
        get => ConvertLogicalType.ToSerializedIso8601Utc(InstalledAt);
        set => InstalledAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
    }

    private global::System.Nullable<DateTimeOffset> _DownloadedAtField;
    [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
    [global::Newtonsoft.Json.JsonIgnoreAttribute]
    public global::System.Nullable<DateTimeOffset> DownloadedAt
    {
        get => _DownloadedAtField;
        set => _DownloadedAtField = Validator.ValidateAndReturn(this, "downloaded_at", value, true);
    }

    [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"downloaded_at")]
    [global::Newtonsoft.Json.JsonPropertyAttribute(@"downloaded_at")]
    [Alias("downloaded_at", IsNullable=true)]
    [ProtoBuf.ProtoMemberAttribute(5, Name="downloaded_at")]
    [ProtoBuf.NullWrappedValueAttribute]
    public string SerializedDownloadedAt
    {
        get => ConvertLogicalType.ToSerializedIso8601Utc(DownloadedAt);
        // Assigning through DownloadedAt rather than the field keeps the validation call in the
        // typed setter on this path as well.
        set => DownloadedAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
    }

    private string _DeploymentIdentifierField;
    [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"deployment_identifier")]
    [global::Newtonsoft.Json.JsonPropertyAttribute(@"deployment_identifier")]
    [Alias("deployment_identifier", IsNullable=true)]
    [ProtoBuf.ProtoMemberAttribute(6, Name="deployment_identifier")]
    [ProtoBuf.NullWrappedValueAttribute]
    public string DeploymentIdentifier
    {
        get => _DeploymentIdentifierField;
        set => _DeploymentIdentifierField = Validator.ValidateAndReturn(this, "deployment_identifier", value, true);
    }

    private string _MessageCodeField;
    [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"message_code")]
    [global::Newtonsoft.Json.JsonPropertyAttribute(@"message_code")]
    [Alias("message_code", IsNullable=true)]
    [ProtoBuf.ProtoMemberAttribute(7, Name="message_code")]
    [ProtoBuf.NullWrappedValueAttribute]
    public string MessageCode
    {
        get => _MessageCodeField;
        set => _MessageCodeField = Validator.ValidateAndReturn(this, "message_code", value, true);
    }

    private string _MessageArgsField;
    [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"message_args")]
    [global::Newtonsoft.Json.JsonPropertyAttribute(@"message_args")]
    [Alias("message_args", IsNullable=true)]
    [ProtoBuf.ProtoMemberAttribute(8, Name="message_args")]
    [ProtoBuf.NullWrappedValueAttribute]
    public string MessageArgs
    {
        get => _MessageArgsField;
        set => _MessageArgsField = Validator.ValidateAndReturn(this, "message_args", value, true);
    }
    #region "Equality operators"

    /// <summary>
    /// object.Equals treats two nulls as equal and a single null as unequal before calling the
    /// Equals(object) override, so neither operand may be null-dereferenced here.
    /// </summary>
    public static bool operator ==(OsUpdateAndroid left, OsUpdateAndroid right)
    {
        return object.Equals(left, right);
    }

    public static bool operator !=(OsUpdateAndroid left, OsUpdateAndroid right)
    {
        return !object.Equals(left, right);
    }

    #endregion

    public bool Equals(OsUpdateAndroid other)
    {
        // Every one of the eight properties takes part, so two updates with the same identifier
        // but a different status compare unequal.
        return other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    }

    public override bool Equals(object obj)
    {
        // A non-matching type becomes null through the as cast, which the typed Equals rejects.
        return this.Equals(obj as OsUpdateAndroid);
    }

    public override int GetHashCode()
    {
        // The hash is rebuilt from current property values, so changing any property while the
        // instance sits in a hash set or dictionary key strands it under its old hash.
        return GetUniqueKeys().GetHashCode();
    }

    /// <summary>
    /// Each instance gets its own empty map, exposed only through the explicit IValidatableInternal
    /// interface.
    /// </summary>
    IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

    /// <summary>
    /// Validation reporting is delegated to Validator.ConvertErrorMap with this instance, a null
    /// second argument and the caller's group name.
    /// </summary>
    global::System.Collections.Immutable.IImmutableDictionary<String, object> IValidatable.
           Validate(string groupName)
        => Validator.ConvertErrorMap(this, null, groupName);

    private object GetUniqueKeys()
    {
        // Anonymous types compare and hash by the values of their members in declaration order,
        // which gives the class value equality without hand-written comparisons.
        return new { UpdateIdentifier, Status, StatusDetail, InstalledAt, DownloadedAt, DeploymentIdentifier, MessageCode, MessageArgs };
    }

    private void SetUniqueKeys(object value)
    {
        // Members are resolved at run time, so the argument must expose all eight names with
        // assignable types, for example an object built by GetUniqueKeys; a missing member throws
        // a runtime binder exception.
        dynamic valueAsDynamic = value;
        // Each assignment goes through the property setter, so every value is validated in the
        // same order GetUniqueKeys lists them.
        UpdateIdentifier = valueAsDynamic.UpdateIdentifier;
        Status = valueAsDynamic.Status;
        StatusDetail = valueAsDynamic.StatusDetail;
        InstalledAt = valueAsDynamic.InstalledAt;
        DownloadedAt = valueAsDynamic.DownloadedAt;
        DeploymentIdentifier = valueAsDynamic.DeploymentIdentifier;
        MessageCode = valueAsDynamic.MessageCode;
        MessageArgs = valueAsDynamic.MessageArgs;
    }
};
} // end of namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
