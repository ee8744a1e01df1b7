/*
 * Holds one smart group record and exposes it both as typed properties for code and as
 * string-shaped twins for protobuf and JSON. Each Guid is kept once in a private field; its
 * "Serialized" property converts to and from a string on every access, so the two views can't
 * drift apart. Every setter passes its value through Validator.ValidateAndReturn with the field's
 * wire name. Identity rests on Uuid alone: unique keys, equality, hashing and ordering all use it.
 * The payload methods build create, delete, update and full-state event objects stamped with a
 * caller-supplied sequence number.
 */
using System;
using ProtoBuf;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using System.ComponentModel;
using System.Collections.Generic;
using Avro.Reflect;
using LanvaRen.UEM.SchemaRegistry.Events;
using Newtonsoft.Json;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    /// <summary>
    /// This entity represents a smart group.
    /// </summary>
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly=true, Name=@"UemSmartGroup", Origin=@"uem.smart_group.proto")]
    [global::System.CodeDom.Compiler.GeneratedCode(@"LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", @"8.2.9692.199")]
    [Alias(@"uem.smart_group", SchemaUri=@"avro://uem/smart_group")]
    public sealed class SmartGroup: global::LanvaRen.UEM.SchemaRegistry.Events.ICreatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupCreate>,global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup>,global::LanvaRen.UEM.SchemaRegistry.Events.IDeletable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupDelete>,global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupUpdate>,global::LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupFullState>,global::LanvaRen.UEM.SchemaRegistry.Events.IHasOrganizationGroupUuid,global::System.IComparable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup>,global::System.IEquatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup>,global::LanvaRen.UEM.SchemaRegistry.IAuditable,global::LanvaRen.UEM.SchemaRegistry.IEntity,global::LanvaRen.UEM.SchemaRegistry.IHasDefinedUniqueKeys,ISmartGroupEntity,global::LanvaRen.UEM.SchemaRegistry.IValidatable,global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
        // The key object is an anonymous type holding only Uuid, so it compares by value with any
        // other key built the same way.
        object global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup>.UniqueKeys => GetUniqueKeys();
        // The setter reads a Uuid member from whatever object it is given through dynamic binding,
        // so an object without that member fails at run time.
        object global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupUpdate>.UniqueKeys { get => GetUniqueKeys(); set => SetUniqueKeys(value); }
        // The create payload holds a reference to this instance, not a snapshot, so changes made
        // before the payload is serialized appear in it.
        global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupCreate global::LanvaRen.UEM.SchemaRegistry.Events.ICreatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupCreate>.GetEventPayload(long sequenceNumber) => new SmartGroupCreate { SmartGroup = this, SequenceNumber = sequenceNumber };
        // Only identifying fields are copied: tenant, smart group Uuid, customer and the sequence
        // number. Name, rule, type and audit are not carried.
        global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupDelete global::LanvaRen.UEM.SchemaRegistry.Events.IDeletable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupDelete>.GetEventPayload(long sequenceNumber) => new SmartGroupDelete { TenantUuid = this.TenantUuid, SmartGroupUuid = this.Uuid, SequenceNumber = sequenceNumber, CustomerUuid = this.CustomerUuid, };
        // Update payload copies the same four identifying values as the delete payload and nothing
        // else.
        global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupUpdate global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupUpdate>.GetEventPayload(long sequenceNumber) => new SmartGroupUpdate { TenantUuid = this.TenantUuid, SmartGroupUuid = this.Uuid, SequenceNumber = sequenceNumber, CustomerUuid = this.CustomerUuid, };
        // Full-state payload also receives only the identifying values here.
        global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupFullState global::LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroup, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SmartGroupFullState>.GetEventPayload(long sequenceNumber) => new SmartGroupFullState { TenantUuid = this.TenantUuid, SmartGroupUuid = this.Uuid, SequenceNumber = sequenceNumber, CustomerUuid = this.CustomerUuid, };
        
        // Backing fields store only typed values; string forms for the wire are computed from them
        // on each read.
        private global::System.Guid _UuidField;
        private global::System.Guid _TenantUuidField;
        private string _NameField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;
        private global::System.Guid _OrganizationGroupUuidField;
        private global::System.Collections.Generic.IList<global::System.Guid> _ParentOrganizationGroupUuidsField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedSmartGroupType _TypeField;
        private System.Guid? _CustomerUuidField;
        private string _RuleField;
        // Hidden from both JSON libraries because SerializedUuid carries this value under the name
        // "uuid".
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid Uuid
        {
            get
            {
                return _UuidField;
            }
            set
            {
                // The final false marks the field as non-nullable, matching IsNullable = false on
                // the serialized alias.
                _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
            }
        }
        // Protobuf tags 1 through 9 identify fields on the wire, so renumbering them breaks
        // reading of previously written data.
        [global::ProtoBuf.ProtoMember( 1, Name="uuid")]
        [global::Newtonsoft.Json.JsonProperty("uuid")]
        [JsonPropertyName("uuid")]
        [Alias("uuid", IsNullable = false)]
        public string SerializedUuid
        {
            // If conversion yields null, the default string value is written instead of null.
            get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
            // A null result from parsing becomes the default Guid rather than leaving the value
            // unset, and the assignment still goes through the Uuid setter's validation.
            set => Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
        }
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid TenantUuid
        {
            get
            {
                return _TenantUuidField;
            }
            set
            {
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }
        [global::ProtoBuf.ProtoMember( 2, Name="tenant_uuid")]
        [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [JsonPropertyName("tenant_uuid")]
        [Alias("tenant_uuid", IsNullable = false)]
        public string SerializedTenantUuid
        {
            // Same string round trip as SerializedUuid, applied to the tenant identifier.
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
            set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
        }
        [global::ProtoBuf.ProtoMember( 3, Name="name")]
        [global::Newtonsoft.Json.JsonProperty("name")]
        [JsonPropertyName("name")]
        [Alias("name", IsNullable = false)]
        public string Name
        {
            get
            {
                return _NameField;
            }
            set
            {
                // Name is stored directly with no string conversion because its wire type is
                // already string.
                _NameField = Validator.ValidateAndReturn(this, "name", value, false);
            }
        }
        [global::ProtoBuf.ProtoMember( 4, Name="audit")]
        [global::Newtonsoft.Json.JsonProperty("audit")]
        [JsonPropertyName("audit")]
        [Alias("audit", IsNullable = false)]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit
        {
            get
            {
                return _AuditField;
            }
            set
            {
                // Audit is passed through validation as a whole object under the "audit" name.
                _AuditField = Validator.ValidateAndReturn(this, "audit", value, false);
            }
        }
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid OrganizationGroupUuid
        {
            get
            {
                return _OrganizationGroupUuidField;
            }
            set
            {
                _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
            }
        }
        [global::ProtoBuf.ProtoMember( 5, Name="organization_group_uuid")]
        [global::Newtonsoft.Json.JsonProperty("organization_group_uuid")]
        [JsonPropertyName("organization_group_uuid")]
        [Alias("organization_group_uuid", IsNullable = false)]
        public string SerializedOrganizationGroupUuid
        {
            // Same conversion and default-value fallback as the other Guid twins.
            get => ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
            set => OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
        }
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Collections.Generic.IList<global::System.Guid> ParentOrganizationGroupUuids
        {
            get
            {
                return _ParentOrganizationGroupUuidsField;
            }
            set
            {
                // Validated under "parent_organization_group_uuids" as non-nullable.
                _ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, false);
            }
        }
        [global::ProtoBuf.ProtoMember( 6, Name="parent_organization_group_uuids")]
        [global::Newtonsoft.Json.JsonProperty("parent_organization_group_uuids")]
        [JsonPropertyName("parent_organization_group_uuids")]
        [Alias("parent_organization_group_uuids", IsNullable = false)]
        public System.Collections.Immutable.IImmutableList<string> SerializedParentOrganizationGroupUuids
        {
            // A new immutable list is built on every read, so edits made to it never reach the
            // stored list; reading while ParentOrganizationGroupUuids is null throws from Select.
            get => ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>()).ToImmutableList();
            // Each string is parsed separately, with null results becoming the default Guid, and a
            // mutable List is stored; for example ["a-valid-guid", unparsable] yields two entries,
            // the second being the default Guid.
            set => ParentOrganizationGroupUuids = value.Select(val =>  ConvertLogicalType.FromSerializedUuid(val) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>()).ToList();
        }
        [global::ProtoBuf.ProtoMember( 7, Name="type")]
        [global::Newtonsoft.Json.JsonProperty("type")]
        [JsonPropertyName("type")]
        [Alias("type", IsNullable = false)]
        public global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedSmartGroupType Type
        {
            get
            {
                return _TypeField;
            }
            set
            {
                // Type is an enum and, like Name, needs no conversion for serialization.
                _TypeField = Validator.ValidateAndReturn(this, "type", value, false);
            }
        }
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid
        {
            get
            {
                return _CustomerUuidField;
            }
            set
            {
                // True here, unlike the other Guid fields, because customer_uuid is declared
                // nullable.
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }
        // NullWrappedValue lets protobuf carry a null value for this field.
        [global::ProtoBuf.ProtoMember( 8, Name="customer_uuid"), global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
        [JsonPropertyName("customer_uuid")]
        [Alias("customer_uuid", IsNullable = true)]
        public string SerializedCustomerUuid
        {
            // No default fallback here, so an absent customer stays null in both directions.
            get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
        }
        [global::ProtoBuf.ProtoMember( 9, Name="rule"), global::ProtoBuf.NullWrappedValue]
        [global::Newtonsoft.Json.JsonProperty("rule")]
        [JsonPropertyName("rule")]
        [Alias("rule", IsNullable = true)]
        public string Rule
        {
            get
            {
                return _RuleField;
            }
            set
            {
                // Rule is the second nullable field and is validated with the nullable flag set.
                _RuleField = Validator.ValidateAndReturn(this, "rule", value, true);
            }
        }
        // Each instance owns its own empty dictionary, reachable only through the internal
        // interface.
        System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new System.Collections.Generic.Dictionary<string, object>();
        // Static object.Equals returns true for the same reference, false when exactly one side is
        // null, and otherwise calls the Equals(object) override.
        public static bool operator == (SmartGroup left, SmartGroup right) => Equals(left, right);
        public static bool operator != (SmartGroup left, SmartGroup right) => !Equals(left, right);
        // Ordering uses Uuid only, which keeps it consistent with Equals.
        public int CompareTo ( SmartGroup other )  {
            if ( other == null )  {
                // Any instance sorts after null.
                return 1;
            }
            
            // The first nonzero key comparison decides the result; with only Uuid as a key,
            // reaching the end means equal.
            var value = 0;
            value = Uuid.CompareTo(other.Uuid);
            if(value != 0)  {
                return value;
            }
            return 0;
        }
        
        // Anonymous types compare members by value, so two groups with the same Uuid but different
        // Name or Rule are equal.
        public bool Equals(SmartGroup other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => this.Equals(obj as SmartGroup);
        // The hash derives from Uuid, so changing Uuid while the object sits in a hash set or
        // dictionary key leaves it unfindable.
        public override int GetHashCode() => GetUniqueKeys().GetHashCode();
        // Passes this instance, a null second argument and the caller's group name to
        // Validator.ConvertErrorMap.
        System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
        // A fresh key object is created on each call; equality relies on value comparison, not on
        // reference.
        private object GetUniqueKeys() => new { Uuid };
        private void SetUniqueKeys(object value)
        {
            // Assigning through the Uuid property means the incoming key also goes through
            // validation.
            Uuid = ((dynamic)value).Uuid;
        }
    }
}
