#pragma warning disable CS8618
#pragma warning disable CS1591
#pragma warning disable CS8981

using System;
using Avro;
using Avro.Specific;
using System.Collections.Generic;
using global::LanvaRen.UEM.SchemaRegistry.V1;
using global::LanvaRen.UEM.SchemaRegistry.V1.Uem;
using global::LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using ProtoBuf;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using System.Text.Unicode;
using System.Numerics;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    [ProtoContract(UseProtoMembersOnly=true, Name=@"UemEventLogOrganizationGroup", Origin=@"uem.event_log.proto")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class EventLogOrganizationGroup : IEquatable<EventLogOrganizationGroup>, IAudit, IEventLogAudit, IValidatable, IValidatableInternal {
        private Guid _UuidField;
        private IList<Guid> _ParentOrganizationGroupUuidsField;
        /// <summary>
        /// UUID of the Organization Group
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid Uuid
         {
            get
             {
                return _UuidField;
            }
            set
             {
                _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
            }
        }
        
        [Alias("uuid", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("uuid")]
        [ProtoMember(1, Name = "uuid")]
        public string SerializedUuid
         {
            get
             {
                return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            }
            set
             {
                var val = ConvertLogicalType.FromSerializedUuid(value);
                Uuid = val.HasValue ?  val.Value : DefaultValue.For<Guid>();
            }
        }
        
        /// <summary>
        /// UUIDs of the parent organization groups
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        
        [System.Text.Json.Serialization.JsonIgnore]
        public IList<Guid> ParentOrganizationGroupUuids
         {
            get
             {
                return _ParentOrganizationGroupUuidsField;
            }
            set
             {
                _ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, false);
            }
        }
        
        [Alias("parent_organization_group_uuids", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
        [System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        [ProtoMember(2, Name = "parent_organization_group_uuids")]
        public IImmutableList<string> SerializedParentOrganizationGroupUuids
         {
            get
             {
                return ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            }
            set
             {
                ParentOrganizationGroupUuids = value.Select(val => { var uuid = ConvertLogicalType.FromSerializedUuid(val); return uuid.HasValue ?  uuid.Value : DefaultValue.For<Guid>();}).ToList();
            }
        }
        
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        public static bool operator == (EventLogOrganizationGroup left, EventLogOrganizationGroup right)
         {
            return Equals(left, right);
        }
        
        public static bool operator != (EventLogOrganizationGroup left, EventLogOrganizationGroup right)
         {
            return !Equals(left, right);
        }
        
        public bool Equals(EventLogOrganizationGroup other) {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        
        public override bool Equals(object obj) {
            return Equals(obj as EventLogOrganizationGroup);
        }
        
        public override int GetHashCode() {
            return GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        
        private object GetUniqueKeys() {
            return new { Uuid, ParentOrganizationGroupUuids = CollectionKey.Of(ParentOrganizationGroupUuids) };
        }

        private void SetUniqueKeys(object value) {
            Uuid = ((dynamic)value).Uuid;
            ParentOrganizationGroupUuids = ((dynamic)value).ParentOrganizationGroupUuids;
        }
    }
}
#pragma warning restore CS1591
#pragma warning restore CS8618
#pragma warning restore CS8981
