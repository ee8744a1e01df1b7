#pragma warning disable CS1591
#pragma warning disable CS0612
#pragma warning disable CS8981
#nullable enable
using System;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs {
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceTargetedSystemUpdateWindows", Origin = "device_ns.targeted_system_update.proto")]
    public sealed partial class TargetedSystemUpdateWindows: global::System.IEquatable<TargetedSystemUpdateWindows>, LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.IDeviceEntity, IEntity, LanvaRen.UEM.SchemaRegistry.IValidatable, LanvaRen.UEM.SchemaRegistry.IValidatableInternal {
        /// <summary>
        /// Holds the update's external id; stays Guid.Empty until a value is assigned, so an unset
        /// record still yields a key.
        /// </summary>
        private global::System.Guid _ExternalUpdateUuidField = default!;
    
        /// <remarks>
        /// Field Origin: external_update_uuid
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        [global::Newtonsoft.Json.JsonIgnoreAttribute]
        public global::System.Guid ExternalUpdateUuid {
            get => _ExternalUpdateUuidField;
            // Every assignment goes through the validator with this record and the field name, so
            // each write is checked against the external_update_uuid rules.
            set => _ExternalUpdateUuidField = Validator.ValidateAndReturn(this, "external_update_uuid", value, isNullable: false);
        }
    
        /// <summary>
        /// WARNING! This type is for internal use only!
        /// It must remain public because of the source generators.
        /// DO NOT use this property in your code, this is not the setter you are looking for.
        /// </summary>
        /// <remarks>
        /// Field Origin: external_update_uuid
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("external_update_uuid")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("external_update_uuid")]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = "external_update_uuid")]
        [AliasAttribute("external_update_uuid", IsNullable = false)]
        public string SerializedExternalUpdateUuid {
            // The wire form is a string made from the Guid; if the converter returns null, the
            // string default is sent instead of no value.
            get => ConvertLogicalType.ToSerializedUuid(ExternalUpdateUuid) ?? DefaultValue.For<string>();
            // A null or unparsable string falls back to the Guid default, and the result then
            // passes through the ExternalUpdateUuid setter, so validation still runs.
            set => ExternalUpdateUuid = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>());
        }
    
        /// <summary>
        /// Starts as null, even though the property is declared non-nullable, until a value is
        /// assigned or deserialized.
        /// </summary>
        private string _RevisionNumberField = default!;
    
        /// <remarks>
        /// Field Origin: revision_number
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("revision_number")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("revision_number")]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = "revision_number")]
        [AliasAttribute("revision_number", IsNullable = false)]
        public string RevisionNumber {
            get => _RevisionNumberField;
            // The field is declared non-nullable, so the validator is told that null is not an
            // allowed value here.
            set => _RevisionNumberField = Validator.ValidateAndReturn(this, "revision_number", value, isNullable: false);
        }
    
        private SupportedTargetedSystemUpdateStatus _StatusField = default!;
    
        /// <remarks>
        /// Field Origin: status
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("status")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("status")]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = "status")]
        [AliasAttribute("status", IsNullable = false)]
        public SupportedTargetedSystemUpdateStatus Status {
            get => _StatusField;
            // The enum's default value is what a new record holds until Status is set.
            set => _StatusField = Validator.ValidateAndReturn(this, "status", value, isNullable: false);
        }
    
        private SupportedTargetedSystemUpdateStatusDetail _StatusDetailField = default!;
    
        /// <remarks>
        /// Field Origin: status_detail
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("status_detail")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("status_detail")]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name = "status_detail")]
        [AliasAttribute("status_detail", IsNullable = false)]
        public SupportedTargetedSystemUpdateStatusDetail StatusDetail {
            get => _StatusDetailField;
            // Validated the same way as Status; the two are assigned separately, so one can be
            // updated without the other.
            set => _StatusDetailField = Validator.ValidateAndReturn(this, "status_detail", value, isNullable: false);
        }
    
        private string _ArticleIdField = default!;
    
        /// <remarks>
        /// Field Origin: article_id
        /// </remarks>
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("article_id")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("article_id")]
        [global::ProtoBuf.ProtoMemberAttribute(5, Name = "article_id")]
        [AliasAttribute("article_id", IsNullable = false)]
        public string ArticleId {
            get => _ArticleIdField;
            // Part of the record key, so changing ArticleId changes both the equality result and
            // the hash code.
            set => _ArticleIdField = Validator.ValidateAndReturn(this, "article_id", value, isNullable: false);
        }
    
        /// <summary>
        /// Determines whether the specified LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdateWindows are equal.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator ==(TargetedSystemUpdateWindows left, TargetedSystemUpdateWindows right)
        {
            // Object.Equals returns true for two nulls and false for one null before it calls
            // Equals, so a null operand never throws.
            return global::System.Object.Equals(left, right);
        }
    
        /// <summary>
        /// Determines whether the specified LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdateWindows are not equal.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator !=(TargetedSystemUpdateWindows left, TargetedSystemUpdateWindows right)
        {
            return !global::System.Object.Equals(left, right);
        }
    
        /// <summary>
        /// Determines whether the specified <see cref = "LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.TargetedSystemUpdateWindows"/> is equal to this instance.
        /// </summary>
        public bool Equals(TargetedSystemUpdateWindows? other)
        {
            // Records are equal when all five key fields match; a null other is never equal.
            return other is not null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
    
        /// <summary>
        /// Determines whether the specified <see cref = "System.Object"/> is equal to this instance.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return Equals(obj as TargetedSystemUpdateWindows);
        }
    
        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash comes from the same key object as Equals, so records that are equal always
            // hash the same way.
            return GetUniqueKeys().GetHashCode();
        }
    
        /// <summary>
        /// The interface gives no setter, so the map is only assigned when the record is built; the
        /// validator reads and writes errors through it.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
    
        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string? groupName)
        {
            // No validation context is passed, so only the group name selects which rules are
            // reported.
            return LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, key: null, groupName);
        }
    
        private object GetUniqueKeys()
        {
            // Anonymous types compare and hash field by field, in the order listed; all five
            // fields form the key.
            return new { ExternalUpdateUuid, RevisionNumber, Status, StatusDetail, ArticleId };
        }
    
        private void SetUniqueKeys(object value)
        {
            // Members are resolved at run time, so the value must expose these five names with
            // assignable types or the call throws a binder exception; each assignment is
            // validated.
            ExternalUpdateUuid = ((dynamic) value).ExternalUpdateUuid;
            RevisionNumber = ((dynamic) value).RevisionNumber;
            Status = ((dynamic) value).Status;
            StatusDetail = ((dynamic) value).StatusDetail;
            ArticleId = ((dynamic) value).ArticleId;
        }
    }
}
#pragma warning restore CS8981
#pragma warning restore CS0612
#pragma warning restore CS1591
