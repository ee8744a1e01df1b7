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
    [ProtoContract(Name = @"EventSnapshotCompleted", UseProtoMembersOnly = true, Origin = @"event_ns.snapshot_completed.proto")]
    [Alias(@"event_ns.snapshot_completed", SchemaUri = @"avro://event_ns/snapshot_completed")]
    public sealed class SnapshotCompleted : IEquatable<SnapshotCompleted>, ICommonEvent, IEvent, IValidatable, IValidatableInternal
    {
        private IList<global::System.String> _SchemaNamesField;
        private IList<global::System.Guid> _TenantUuidsField;
        
        
        [ProtoMember(1, Name = @"schema_names")]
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
        
        [ProtoMember(2, Name = @"tenant_uuids")]
        [Alias(@"tenant_uuids", IsNullable = false)]
        [JsonProperty(@"tenant_uuids")]
        [JsonPropertyName(@"tenant_uuids")]
        public IImmutableList<global::System.String> SerializedTenantUuids
        {
            get { return this.TenantUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<global::System.String>()).ToImmutableList(); }
            set { this.TenantUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<global::System.Guid>()).ToList(); }
        }
        
        System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(SnapshotCompleted left, SnapshotCompleted right)
        {
            return Equals(left, right);
        }
        
        public static bool operator !=(SnapshotCompleted left, SnapshotCompleted right)
        {
            return !Equals(left, right);
        }
        
        public bool Equals(SnapshotCompleted other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj)
        {
            return (obj as SnapshotCompleted)?.GetUniqueKeys().Equals(GetUniqueKeys()) ?? false;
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
            return new { SchemaNames = CollectionKey.Of(SchemaNames), TenantUuids = CollectionKey.Of(TenantUuids) };
        }
        
        private void SetUniqueKeys(object value)
        {
            SchemaNames = ((dynamic)value).SchemaNames;
            TenantUuids = ((dynamic)value).TenantUuids;
        }
    }
}
