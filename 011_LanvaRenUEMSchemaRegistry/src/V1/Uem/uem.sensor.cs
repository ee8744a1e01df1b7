/*
 * Holds one sensor record and exposes its fields to Newtonsoft.Json, System.Text.Json and
 * protobuf-net, with alias attributes tying each field to its snake_case schema name. Every
 * property setter passes the incoming value through Validator.ValidateAndReturn with the field
 * name and a nullability flag before storing it. Guid fields are hidden from JSON and carried on
 * the wire by string companions that convert in both directions. Identity rests on Name alone:
 * equality, hashing, ordering and the unique-key accessors all read it. The event-payload methods
 * stamp a caller-supplied sequence number onto create, delete, update and full-state messages.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Microsoft.Extensions.ObjectPool;
    using Microsoft.Extensions.DependencyInjection;
    using global::Avro;
    using global::Avro.Specific;
    using global::Avro.Generic;
    using Newtonsoft.Json;
    using System.Text.Json.Serialization;
    using ProtoBuf;
    using LanvaRen.UEM.SchemaRegistry.Events;

    /// <summary>
    /// Represents a sensor (uem.sensor).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly=true, Name="UemSensor", Origin="uem.sensor.proto"), Alias(@"uem.sensor", SchemaUri=@"avro://uem/sensor")]
    public sealed class Sensor : ICreatable<Sensor, SensorCreate>, IEntityRef<Sensor>, IDeletable<Sensor, SensorDelete>, IUpdatable<Sensor, SensorUpdate>, IFullStateCapturable<Sensor, SensorFullState>, IHasOrganizationGroupUuid, IComparable<Sensor>, IEquatable<Sensor>, IAuditable, IEntity, IHasDefinedUniqueKeys, ISensorEntity, IValidatable, IValidatableInternal
    {
        private global::System.Guid _TenantUuidField;

        /// <summary>
        /// Gets or sets the value of the TenantUuid field.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore, global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid TenantUuid {
            get {
                return _TenantUuidField;
            }
            set {
                // The false flag matches IsNullable=false on the serialized companion; the stored
                // value is whatever the validator returns, not necessarily the raw input.
                _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }

        [global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        [global::ProtoBuf.ProtoMember(1, Name="tenant_uuid")]
        [Alias("tenant_uuid", IsNullable=false)]
        public string SerializedTenantUuid {
            get {
                // This string form is what JSON and protobuf read and write for the tenant, since
                // the Guid property is ignored by both JSON libraries. When ToSerializedUuid
                // yields null, the ?? falls back to DefaultValue.For<string>().
                return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            }
            set {
                // Assigning through TenantUuid, not the backing field, means deserialized text is
                // validated the same way as a direct Guid assignment. A null conversion result is
                // replaced by DefaultValue.For<Guid>().
                TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        private global::System.Guid _UuidField;

        /// <summary>
        /// Gets or sets the value of the Uuid field.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore, global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid Uuid {
            get {
                return _UuidField;
            }
            set {
                _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
            }
        }

        [global::Newtonsoft.Json.JsonProperty("uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        [global::ProtoBuf.ProtoMember(2, Name="uuid")]
        [Alias("uuid", IsNullable=false)]
        public string SerializedUuid {
            get {
                // Same round-trip as SerializedTenantUuid: proto tag 2 and JSON name "uuid" carry
                // this text, while Uuid itself is JSON-ignored.
                return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            }
            set {
                // Uuid is not part of the unique key, so changing it never alters equality or
                // hashing.
                Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;

        /// <summary>
        /// Gets or sets the value of the Audit field.
        /// </summary>
        [Alias("audit", IsNullable=false)]
        [ProtoMember(3, Name="audit")]
        [global::Newtonsoft.Json.JsonProperty("audit")]
        [global::System.Text.Json.Serialization.JsonPropertyName("audit")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit {
            get {
                return _AuditField;
            }
            set {
                // Audit is serialized directly as a nested object, so it has no string companion.
                _AuditField = Validator.ValidateAndReturn(this, "audit", value, false);
            }
        }

        private string _NameField;

        /// <summary>
        /// Gets or sets the value of the Name field.
        /// </summary>
        [Alias("name", IsNullable=false)]
        [ProtoMember(4, Name="name")]
        [global::Newtonsoft.Json.JsonProperty("name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name {
            get {
                return _NameField;
            }
            set {
                // Name is the sole unique key, so any value set here also changes Equals,
                // GetHashCode and CompareTo results for this instance.
                _NameField = Validator.ValidateAndReturn(this, "name", value, false);
            }
        }

        private global::System.Guid _OrganizationGroupUuidField;

        /// <summary>
        /// Gets or sets the value of the OrganizationGroupUuid field.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore, global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid OrganizationGroupUuid {
            get {
                return _OrganizationGroupUuidField;
            }
            set {
                _OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, false);
            }
        }

        [global::Newtonsoft.Json.JsonProperty("organization_group_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("organization_group_uuid")]
        [global::ProtoBuf.ProtoMember(5, Name="organization_group_uuid")]
        [Alias("organization_group_uuid", IsNullable=false)]
        public string SerializedOrganizationGroupUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(OrganizationGroupUuid) ?? DefaultValue.For<string>();
            }
            set {
                // Routed through OrganizationGroupUuid so the validator sees the converted Guid
                // rather than the raw string.
                OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        private IList<global::System.Guid> _ParentOrganizationGroupUuidsField;

        /// <summary>
        /// Gets or sets the value of the ParentOrganizationGroupUuids field.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore, global::System.Text.Json.Serialization.JsonIgnore]
        public IList<global::System.Guid> ParentOrganizationGroupUuids {
            get {
                return _ParentOrganizationGroupUuidsField;
            }
            set {
                // The list is stored by reference after validation; later edits to the caller's
                // list show through this property.
                _ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn(this, "parent_organization_group_uuids", value, false);
            }
        }

        [System.Text.Json.Serialization.JsonPropertyName("parent_organization_group_uuids")]
        [JsonProperty("parent_organization_group_uuids")]
        [ProtoMember(6, Name="parent_organization_group_uuids")]
        [Alias("parent_organization_group_uuids", IsNullable=false)]
        public IImmutableList<string> SerializedParentOrganizationGroupUuids {
            get {
                // Builds a new immutable list on every read, so changing the result cannot change
                // the entity; edit ParentOrganizationGroupUuids instead. Enumerable.Select throws
                // ArgumentNullException if the backing list is still null.
                return ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
            }
            set {
                // ToList materializes a new List<Guid>, so the entity does not hold the incoming
                // immutable list. Each unconvertible entry becomes DefaultValue.For<Guid>() rather
                // than being dropped, which keeps the count equal to the input.
                ParentOrganizationGroupUuids = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<global::System.Guid>()).ToList();
            }
        }

        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedSensorResponseType _ResponseTypeField;

        /// <summary>
        /// Gets or sets the value of the ResponseType field.
        /// </summary>
        [Alias("response_type", IsNullable=false)]
        [ProtoMember(7, Name="response_type")]
        [global::Newtonsoft.Json.JsonProperty("response_type")]
        [global::System.Text.Json.Serialization.JsonPropertyName("response_type")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedSensorResponseType ResponseType {
            get {
                return _ResponseTypeField;
            }
            set {
                // The enum-typed fields here and below are serialized directly, without string
                // companions.
                _ResponseTypeField = Validator.ValidateAndReturn(this, "response_type", value, false);
            }
        }

        private SupportedSensorExecutionContext _ExecutionContextField;

        /// <summary>
        /// Gets or sets the value of the ExecutionContext field.
        /// </summary>
        [Alias("execution_context", IsNullable=false)]
        [ProtoMember(8, Name="execution_context")]
        [global::Newtonsoft.Json.JsonProperty("execution_context")]
        [global::System.Text.Json.Serialization.JsonPropertyName("execution_context")]
        public SupportedSensorExecutionContext ExecutionContext {
            get {
                return _ExecutionContextField;
            }
            set {
                _ExecutionContextField = Validator.ValidateAndReturn(this, "execution_context", value, false);
            }
        }

        private SupportedSensorExecutionArchitecture _ExecutionArchitectureField;

        /// <summary>
        /// Gets or sets the value of the ExecutionArchitecture field.
        /// </summary>
        [Alias("execution_architecture", IsNullable=false)]
        [ProtoMember(9, Name="execution_architecture")]
        [global::Newtonsoft.Json.JsonProperty("execution_architecture")]
        [global::System.Text.Json.Serialization.JsonPropertyName("execution_architecture")]
        public SupportedSensorExecutionArchitecture ExecutionArchitecture {
            get {
                return _ExecutionArchitectureField;
            }
            set {
                _ExecutionArchitectureField = Validator.ValidateAndReturn(this, "execution_architecture", value, false);
            }
        }

        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField;

        /// <summary>
        /// Gets or sets the value of the DeviceType field.
        /// </summary>
        [Alias("device_type", IsNullable=false)]
        [ProtoMember(10, Name="device_type")]
        [global::Newtonsoft.Json.JsonProperty("device_type")]
        [global::System.Text.Json.Serialization.JsonPropertyName("device_type")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType {
            get {
                return _DeviceTypeField;
            }
            set {
                _DeviceTypeField = Validator.ValidateAndReturn(this, "device_type", value, false);
            }
        }

        private global::System.Guid? _CustomerUuidField;

        /// <summary>
        /// Gets or sets the value of the CustomerUuid field.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore, global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid? CustomerUuid {
            get {
                return _CustomerUuidField;
            }
            set {
                // The true flag is the only nullable case among these setters, matching
                // IsNullable=true on the serialized companion.
                _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }

        [global::Newtonsoft.Json.JsonProperty("customer_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        [global::ProtoBuf.ProtoMember(11, Name="customer_uuid")]
        [global::ProtoBuf.NullWrappedValue]
        [Alias("customer_uuid", IsNullable=true)]
        public string SerializedCustomerUuid {
            get {
                // Unlike the non-nullable UUID companions, there is no ?? fallback, so a null
                // CustomerUuid serializes as null.
                return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
            }
            set {
                CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }

        /// <summary>
        /// Both explicit UniqueKeys implementations delegate to GetUniqueKeys/SetUniqueKeys, so
        /// they always agree on what the key is.
        /// </summary>
        object IEntityRef<Sensor>.UniqueKeys {
            get {
                return GetUniqueKeys();
            }
        }

        object IUpdatable<Sensor, SensorUpdate>.UniqueKeys {
            get {
                return GetUniqueKeys();
            }
            set {
                // Writing the key assigns Name through SetUniqueKeys, so the usual Name validation
                // runs.
                SetUniqueKeys(value);
            }
        }

        /// <summary>
        /// Created once per instance at construction and reachable only through the
        /// IValidatableInternal interface.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(Sensor left, Sensor right)
        {
            // object.Equals returns true when both sides are null and false when only one is.
            // Otherwise it calls the Equals(object) override, which in turn reaches
            // Equals(Sensor).
            return object.Equals(left, right);
        }

        public static bool operator !=(Sensor left, Sensor right)
        {
            return !object.Equals(left, right);
        }

        public int CompareTo(Sensor other)
        {
            // The overloaded == goes to object.Equals(other, null), which returns without calling
            // Equals(Sensor) when other is null. A non-null sensor therefore sorts after null.
            if (other == null)
            { 
                return 1;
            }

            int result = 0;
            // string.CompareTo is culture-sensitive and needs this instance's Name to be non-null.
            // A null other.Name makes it return 1. For example, "alpha" against "beta" gives a
            // negative result.
            result = Name.CompareTo(other.Name);

            // Name is the only sort key, so a zero here means the two sensors are equal for
            // ordering.
            if(result != 0)
                return result;
            return 0;
        }

        public bool Equals(Sensor other)
        {
            // Anonymous types compare their members with default string equality. So two sensors
            // both named "cpu-load" are equal even if their TenantUuid or Uuid differ.
            return (other != null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Sensor);
        }

        public override int GetHashCode()
        {
            // Hashing the same anonymous key object as Equals keeps equal sensors in the same hash
            // bucket.
            return GetUniqueKeys().GetHashCode();
        }

        SensorCreate ICreatable<Sensor, SensorCreate>.GetEventPayload(long sequenceNumber)
        {
            // The create event carries the entity object itself, not a chosen subset of its
            // fields.
            return new SensorCreate(){
            Sensor = this,
            SequenceNumber = sequenceNumber,
            };
        }

        SensorDelete IDeletable<Sensor, SensorDelete>.GetEventPayload(long sequenceNumber)
        {
            // Delete, update and full-state payloads identify the sensor by tenant, name and
            // optional customer. They carry no Uuid and no other field values.
            return new SensorDelete(){
            TenantUuid = TenantUuid,
            SensorName = Name,
            SequenceNumber = sequenceNumber,
            CustomerUuid = CustomerUuid,
            };
        }

        SensorUpdate IUpdatable<Sensor, SensorUpdate>.GetEventPayload(long sequenceNumber)
        {
            return new SensorUpdate(){
            TenantUuid = TenantUuid,
            SensorName = Name,
            SequenceNumber = sequenceNumber,
            CustomerUuid = CustomerUuid,
            };
        }

        SensorFullState IFullStateCapturable<Sensor, SensorFullState>.GetEventPayload(long sequenceNumber)
        {
            return new SensorFullState(){
            TenantUuid = TenantUuid,
            SensorName = Name,
            SequenceNumber = sequenceNumber,
            CustomerUuid = CustomerUuid,
            };
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            // Hands this same instance, the one every setter passed to ValidateAndReturn, to
            // ConvertErrorMap together with the requested group name.
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            // A one-member anonymous object; the compiler gives it value-based Equals and
            // GetHashCode over Name.
            return new { Name };
        }

        private void SetUniqueKeys(object value)
        {
            // The dynamic access is bound at runtime, so any object with a readable Name property
            // works, for example new { Name = "disk-free" }. An object without one throws a
            // runtime binder exception.
            Name = ((dynamic)value).Name;
        }
    } // End of class Sensor
} // End of namespace
