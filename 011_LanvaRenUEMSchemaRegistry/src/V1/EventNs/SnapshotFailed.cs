namespace LanvaRen.UEM.SchemaRegistry.V1.EventNs
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Text.Json.Serialization;
    using Newtonsoft.Json;
    using ProtoBuf;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name = @"EventSnapshotFailed", UseProtoMembersOnly = true, Origin = @"event_ns.snapshot_failed.proto")]
    [Alias(@"event_ns.snapshot_failed", SchemaUri = @"avro://event_ns/snapshot_failed")]
    public sealed class SnapshotFailed : IEquatable<SnapshotFailed>, ICommonEvent, IEvent, IValidatable, IValidatableInternal
    {
        private global::System.Int64 _ErrorCodeField;
        private global::System.String _FailureMessageField;
        private IList<global::System.String> _SchemaNamesField;
        private IList<global::System.Guid> _TenantUuidsField;
        
        
        [ProtoMember(1, Name = @"error_code")]
        [Alias(@"error_code", IsNullable = false)]
        [JsonProperty(@"error_code")]
        [JsonPropertyName(@"error_code")]
        public global::System.Int64 ErrorCode
        {
            get { return this._ErrorCodeField; }
            set { this._ErrorCodeField = Validator.ValidateAndReturn(this, @"error_code", value, isNullable: false); }
        }
        
        [ProtoMember(2, Name = @"failure_message")]
        [Alias(@"failure_message", IsNullable = false)]
        [JsonProperty(@"failure_message")]
        [JsonPropertyName(@"failure_message")]
        public global::System.String FailureMessage
        {
            get { return this._FailureMessageField; }
            set { this._FailureMessageField = Validator.ValidateAndReturn(this, @"failure_message", value, isNullable: false); }
        }
        
        [ProtoMember(3, Name = @"schema_names")]
        [Alias(@"schema_names", IsNullable = false)]
        [JsonProperty(@"schema_names")]
        [JsonPropertyName(@"schema_names")]
        public IList<global::System.String> SchemaNames
        {
            get { return this._SchemaNamesField; }
            set { this._SchemaNamesField = Validator.ValidateAndReturn(this, @"schema_names", value, isNullable: false); }
        }
        
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public IList<global::System.Guid> TenantUuids
        {
            get { return this._TenantUuidsField; }
            set { this._TenantUuidsField = Validator.ValidateAndReturn(this, @"tenant_uuids", value, isNullable: false); }
        }
        
        [ProtoMember(4, Name = @"tenant_uuids")]
        [Alias(@"tenant_uuids", IsNullable = false)]
        [JsonProperty(@"tenant_uuids")]
        [JsonPropertyName(@"tenant_uuids")]
        public IImmutableList<global::System.String> SerializedTenantUuids
        {
            get { return this.TenantUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<global::System.String>()).ToImmutableList(); }
            set { this.TenantUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<global::System.Guid>()).ToList(); }
        }
        
        System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(SnapshotFailed left, SnapshotFailed right)
        {
            return Equals(left, right);
        }
        
        public static bool operator !=(SnapshotFailed left, SnapshotFailed right)
        {
            return !Equals(left, right);
        }
        
        public bool Equals(SnapshotFailed other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj)
        {
            return (obj as SnapshotFailed)?.GetUniqueKeys().Equals(GetUniqueKeys()) ?? false;
        }
        
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }
        
        System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        
        private object GetUniqueKeys()
        {
            return new { ErrorCode, FailureMessage, SchemaNames = CollectionKey.Of(SchemaNames), TenantUuids = CollectionKey.Of(TenantUuids) };
        }
        
        private void SetUniqueKeys(object value)
        {
            ErrorCode = ((dynamic)value).ErrorCode;
            FailureMessage = ((dynamic)value).FailureMessage;
            SchemaNames = ((dynamic)value).SchemaNames;
            TenantUuids = ((dynamic)value).TenantUuids;
        }
    }
}
