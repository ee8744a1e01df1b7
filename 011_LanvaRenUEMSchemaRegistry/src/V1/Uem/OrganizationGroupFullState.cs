/*
 * Holds the full state of an organization group as a schema-bound event with two required
 * identifiers, a required attribute list, a sequence number and an optional customer identifier.
 * Each identifier is stored as a Guid, while a paired string property is what JSON and protobuf
 * see, so reads and writes go through conversion to and from the string form. Every setter passes
 * the value through the shared validator, with the schema field name and a nullability flag,
 * before storing it. Equality and hashing are both built from one anonymous object of all five
 * values.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Protobuf is told to use only members marked ProtoMember, so the Guid-typed properties never
    /// reach the wire; only their string companions and the two plain members do.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.organization_group_full_state", SchemaUri="avro://uem/organization_group_full_state")]
    [global::ProtoBuf.ProtoContract(Name="UemOrganizationGroupFullState", UseProtoMembersOnly=true, Origin="uem.organization_group_full_state.proto")]
    public sealed class OrganizationGroupFullState : global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.IFullStateEvent, System.IEquatable<OrganizationGroupFullState>, IEvent, IOrganizationGroupEvent, global::LanvaRen.UEM.SchemaRegistry.IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
        private System.Guid _TenantUuidField;

        private System.Guid _OrganizationGroupUuidField;

        private System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _AttributesField;

        private long _SequenceNumberField;

        /// <summary>
        /// Null here means no customer; this is the only field whose validation call allows null.
        /// </summary>
        private System.Nullable<System.Guid> _CustomerUuidField;

        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public System.Guid TenantUuid
        {
            get
            {
                return this._TenantUuidField;
            }
            set
            {
                // The false flag matches IsNullable=false on the serialized alias, and what gets
                // stored is the validator's return value rather than the raw argument.
                this._TenantUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }

        /// <summary>
        /// Field number 1 and the name tenant_uuid identify this value on the wire and in JSON, so
        /// renumbering or renaming breaks reading data written earlier.
        /// </summary>
        [Alias("tenant_uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(1, Name="tenant_uuid")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                // If the conversion yields null, the getter substitutes the registry's default
                // string instead of passing the null through.
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
            }
            set
            {
                global::System.Nullable<System.Guid> converted = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
                // When the string produces no Guid, the default Guid is assigned; the assignment
                // goes through TenantUuid, so validation still runs.
                this.TenantUuid = converted.HasValue ? converted.GetValueOrDefault() : global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>();
            }
        }

        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public System.Guid OrganizationGroupUuid
        {
            get
            {
                return this._OrganizationGroupUuidField;
            }
            set
            {
                this._OrganizationGroupUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
            }
        }

        [Alias("organization_group_uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(2, Name="organization_group_uuid")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("organization_group_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid
        {
            get
            {
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
            }
            set
            {
                global::System.Nullable<System.Guid> converted = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
                // Same fallback as for the tenant: a string with no conversion result becomes the
                // default Guid, validated through the OrganizationGroupUuid setter.
                this.OrganizationGroupUuid = converted.HasValue ? converted.GetValueOrDefault() : global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>();
            }
        }

        /// <summary>
        /// Attributes has no string companion; the list itself is serialized under field number 3.
        /// </summary>
        [Alias("attributes", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(3, Name="attributes")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("attributes")]
        [global::System.Text.Json.Serialization.JsonPropertyName("attributes")]
        public System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes
        {
            get
            {
                return this._AttributesField;
            }
            set
            {
                // A null list reaches the validator with nullability false, matching the required
                // alias.
                this._AttributesField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "attributes", value, false);
            }
        }

        [Alias("sequence_number", IsNullable=false)]
        [global::ProtoBuf.ProtoMember(4, Name="sequence_number")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("sequence_number")]
        [global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get
            {
                return this._SequenceNumberField;
            }
            set
            {
                this._SequenceNumberField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }

        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public System.Nullable<System.Guid> CustomerUuid
        {
            get
            {
                return this._CustomerUuidField;
            }
            set
            {
                this._CustomerUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }

        /// <summary>
        /// NullWrappedValue wraps the value on the wire so that a null customer_uuid can be
        /// represented.
        /// </summary>
        [Alias("customer_uuid", IsNullable=true)]
        [global::ProtoBuf.ProtoMember(5, Name="customer_uuid")]
        [global::ProtoBuf.NullWrappedValue()]
        [global::Newtonsoft.Json.JsonPropertyAttribute("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                // Unlike the required identifiers, no default is substituted: a null CustomerUuid
                // goes to the converter as is, and its result is returned.
                return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set
            {
                // The nullable conversion result goes straight into CustomerUuid, so a string with
                // no Guid stays null rather than becoming a default Guid.
                this.CustomerUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
            }
        }

        /// <summary>
        /// Each instance owns its own error map, reachable only through IValidatableInternal.
        /// </summary>
        System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator== (OrganizationGroupFullState left, OrganizationGroupFullState right)
        {
            // object.Equals returns true for two nulls and false when exactly one side is null,
            // and only otherwise calls the overridden Equals.
            return object.Equals(left, right);
        }

        public static bool operator!= (OrganizationGroupFullState left, OrganizationGroupFullState right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(OrganizationGroupFullState other)
        {
            // A null other gives false; otherwise the two anonymous key objects compare member by
            // member.
            return !object.ReferenceEquals(other, null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            // The as cast turns any argument that is not an OrganizationGroupFullState into null,
            // which the typed overload answers with false.
            return this.Equals(obj as OrganizationGroupFullState);
        }

        public override int GetHashCode()
        {
            // The hash is recomputed from the current values on every call, so changing a property
            // after storing the instance in a hash-based collection leaves it filed under the old
            // hash.
            return GetUniqueKeys().GetHashCode();
        }

        System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName)
        {
            // Passes this instance, a null second argument and the group name to the shared
            // converter, and returns its immutable result.
            return global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            // Equality and the hash code both come from this anonymous object, so two instances
            // match only when all five members match. Attributes is compared by content, so equal
            // lists held in separate instances make the records equal.
            return new
            {
                TenantUuid = this.TenantUuid, OrganizationGroupUuid = this.OrganizationGroupUuid, Attributes = CollectionKey.Of(this.Attributes), SequenceNumber = this.SequenceNumber, CustomerUuid = this.CustomerUuid
            };
        }

        /// <summary>
        /// Reads the five members from any object at run time, so a missing member throws a runtime
        /// binder exception. Each value is assigned through its setter, so validation runs for each
        /// one in the order shown.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = value.TenantUuid;
            this.OrganizationGroupUuid = value.OrganizationGroupUuid;
            this.Attributes = value.Attributes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
