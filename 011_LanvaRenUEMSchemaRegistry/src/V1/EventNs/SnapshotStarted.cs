using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SchemaRegistry.V1.EventNs
{
        [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
        [Alias("event_ns.snapshot_started", SchemaUri = "avro://event_ns/snapshot_started")]
        [ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EventSnapshotStarted", Origin = "event_ns.snapshot_started.proto")]
        public sealed partial class SnapshotStarted : global::System.IEquatable<SnapshotStarted>, ICommonEvent, IEvent, IValidatable, IValidatableInternal
        {
        private global::System.Collections.Generic.IList<string> _SchemaNamesField;

        [Alias("schema_names", IsNullable = false)]
        [ProtoBuf.ProtoMember(1, Name = "schema_names")]
        [Newtonsoft.Json.JsonProperty("schema_names")]
        [System.Text.Json.Serialization.JsonPropertyName("schema_names")]
        public global::System.Collections.Generic.IList<string> SchemaNames
        {
            get
            {
                return this._SchemaNamesField;
            }
            set
            {
                this._SchemaNamesField = Validator.ValidateAndReturn(this, "schema_names", value, false);
            }
        }

        private global::System.Collections.Generic.IList<global::System.Guid> _TenantUuidsField;

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Collections.Generic.IList<global::System.Guid> TenantUuids
        {
            get
            {
                return this._TenantUuidsField;
            }
            set
            {
                this._TenantUuidsField = Validator.ValidateAndReturn(this, "tenant_uuids", value, false);
            }
        }

        [Alias("tenant_uuids", IsNullable = false)]
        [ProtoBuf.ProtoMember(2, Name = "tenant_uuids")]
        [Newtonsoft.Json.JsonProperty("tenant_uuids")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuids")]
        public global::System.Collections.Immutable.IImmutableList<string> SerializedTenantUuids
        {
            get
            {
                return TenantUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            }
            set
            {
                this.TenantUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<global::System.Guid>()).ToList();
            }
        }
        private readonly IDictionary<string, object> ErrorMap = new Dictionary<string, object>();

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        IDictionary<string, object> IValidatableInternal.ErrorMap
        {
            get
            {
                return ErrorMap;
            }
        }

        public static bool operator ==(SnapshotStarted left, SnapshotStarted right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(SnapshotStarted left, SnapshotStarted right)
        {
            return !Equals(left, right);
        }

        public bool Equals(SnapshotStarted other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as SnapshotStarted);
        }
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<SnapshotStarted>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                SchemaNames = CollectionKey.Of(SchemaNames), TenantUuids = CollectionKey.Of(TenantUuids)
            };
        }
        private void SetUniqueKeys(dynamic value)
        {
            this.SchemaNames = value.SchemaNames;
            this.TenantUuids = value.TenantUuids;
        }

        }
}
