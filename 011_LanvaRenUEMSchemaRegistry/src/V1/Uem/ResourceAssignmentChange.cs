/*
 * Describes a change to a resource's assignment within a tenant and organization group: the
 * previous and current assignment, the device type, the resource type, optional model and
 * processor-architecture filters, and free-form notification data. Every property setter passes
 * its value to Validator.ValidateAndReturn, tagged with the schema field name and whether null is
 * allowed, and stores what that call returns in a private backing field. The three identifiers are
 * held as Guids but reach JSON and protobuf only through string-valued twins converted by
 * ConvertLogicalType. Equality and hashing are computed from an anonymous object holding all
 * eleven property values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    /// <summary>
    /// Indicates that Resource Assignment profile has been changed for a specific device(s).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.resource_assignment_change", SchemaUri = "avro://uem/resource_assignment_change")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemResourceAssignmentChange", Origin = "uem.resource_assignment_change.proto")]
    public sealed class ResourceAssignmentChange : IEquatable<ResourceAssignmentChange>, IValidatable, IValidatableInternal, IEvent, IResourceAssignmentEvent
    {
        /// <summary>
        /// Backing store for the TenantUuid Guid. SerializedTenantUuid reads and writes through
        /// that property instead of keeping its own copy, so the Guid view and the string view
        /// always agree.
        /// </summary>
        private global::System.Guid _TenantUuidField;
        private global::System.Guid _OrganizationGroupUuidField;
        private global::System.Guid _ResourceUuidField;
        /// <summary>
        /// The DeviceType and ResourceType fields hold enum values that their setters assign
        /// directly, with no string form in between.
        /// </summary>
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignment _CurrentAssignmentField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignment _PreviousAssignmentField;
        private string _ModelNameField;
        private global::System.Collections.Generic.IList<string> _ModelNamesField;
        private global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSystemProcessorArchitecture> _ProcessorArchitecturesField;
        private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType _ResourceTypeField;
        private string _AdditionalNotificationDataField;

        /// <summary>
        /// Both JSON serializers skip this property because the wire carries SerializedTenantUuid
        /// under the name tenant_uuid. The Guid has no ProtoMember either, so UseProtoMembersOnly
        /// keeps it out of protobuf output.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid TenantUuid
        {
            get
            {
                return _TenantUuidField;
            }

            set
            {
                // The final argument false marks tenant_uuid as non-nullable, which matches
                // IsNullable = false on the serialized alias. The nullable fields further down
                // pass true.
                _TenantUuidField = Validator.ValidateAndReturn<ResourceAssignmentChange, global::System.Guid>(this, "tenant_uuid", value, false);
            }
        }

        /// <summary>
        /// Tenant the change is associated with.
        /// </summary>
        [Alias("tenant_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
        [JsonPropertyName("tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                // Converts the stored Guid to its wire string. If the converter yields null, the
                // default string value is emitted instead.
                return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            }

            set
            {
                // Parses the incoming string and falls back to the Guid default when the converter
                // returns null. The result is assigned through TenantUuid, so validation still
                // runs on it.
                this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        /// <summary>
        /// Follows the same pattern as TenantUuid: JSON and protobuf see only
        /// SerializedOrganizationGroupUuid, which converts to and from this Guid.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid OrganizationGroupUuid
        {
            get
            {
                return _OrganizationGroupUuidField;
            }

            set
            {
                _OrganizationGroupUuidField = Validator.ValidateAndReturn<ResourceAssignmentChange, global::System.Guid>(this, "organization_group_uuid", value, false);
            }
        }

        /// <summary>
        /// Organization Group the change is associated with.
        /// </summary>
        [Alias("organization_group_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(2, Name = "organization_group_uuid")]
        [JsonPropertyName("organization_group_uuid")]
        [Newtonsoft.Json.JsonProperty("organization_group_uuid")]
        public string SerializedOrganizationGroupUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
            }

            set
            {
                this.OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        /// <summary>
        /// Serialized only through SerializedResourceUuid, protobuf member 3, using the same string
        /// conversion as the other two identifiers.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid ResourceUuid
        {
            get
            {
                return _ResourceUuidField;
            }

            set
            {
                _ResourceUuidField = Validator.ValidateAndReturn<ResourceAssignmentChange, global::System.Guid>(this, "resource_uuid", value, false);
            }
        }

        /// <summary>
        /// The Id of the Resource for which assignment has changed.
        /// </summary>
        [Alias("resource_uuid", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(3, Name = "resource_uuid")]
        [JsonPropertyName("resource_uuid")]
        [Newtonsoft.Json.JsonProperty("resource_uuid")]
        public string SerializedResourceUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.ResourceUuid) ?? DefaultValue.For<string>();
            }

            set
            {
                this.ResourceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
            }
        }

        /// <summary>
        /// The type of device the assignment has been changed for.
        /// </summary>
        [Alias("device_type", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(4, Name = "device_type")]
        [JsonPropertyName("device_type")]
        [Newtonsoft.Json.JsonProperty("device_type")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType
        {
            get
            {
                return _DeviceTypeField;
            }

            set
            {
                // This enum is serialized directly as protobuf member 4 with no string conversion,
                // unlike the three identifiers. The false flag makes it required.
                _DeviceTypeField = Validator.ValidateAndReturn<ResourceAssignmentChange, global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType>(this, "device_type", value, false);
            }
        }

        /// <summary>
        /// New state of the Resource Assignment profile.
        /// </summary>
        [Alias("current_assignment", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(5, Name = "current_assignment")]
        [JsonPropertyName("current_assignment")]
        [Newtonsoft.Json.JsonProperty("current_assignment")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignment CurrentAssignment
        {
            get
            {
                return _CurrentAssignmentField;
            }

            set
            {
                // Passes true because current_assignment is nullable.
                _CurrentAssignmentField = Validator.ValidateAndReturn<ResourceAssignmentChange, global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignment>(this, "current_assignment", value, true);
            }
        }

        /// <summary>
        /// Old state of the Resource Assignment profile.
        /// </summary>
        [Alias("previous_assignment", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(6, Name = "previous_assignment")]
        [JsonPropertyName("previous_assignment")]
        [Newtonsoft.Json.JsonProperty("previous_assignment")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignment PreviousAssignment
        {
            get
            {
                return _PreviousAssignmentField;
            }

            set
            {
                // Also nullable, so either side of the before-and-after pair may be null.
                _PreviousAssignmentField = Validator.ValidateAndReturn<ResourceAssignmentChange, global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignment>(this, "previous_assignment", value, true);
            }
        }

        /// <summary>
        /// Model targeted by the assignment.
        /// </summary>
        [Obsolete]
        [Alias("model_name", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(7, Name = "model_name")]
        [JsonPropertyName("model_name")]
        [Newtonsoft.Json.JsonProperty("model_name")]
        [global::ProtoBuf.NullWrappedValue]
        public string ModelName
        {
            get
            {
                return _ModelNameField;
            }

            set
            {
                // Despite the Obsolete marking, this value is still validated, serialized as
                // member 7 and included in the equality key. A value set here therefore changes
                // both the wire output and the results of Equals.
                _ModelNameField = Validator.ValidateAndReturn<ResourceAssignmentChange, string>(this, "model_name", value, true);
            }
        }

        /// <summary>
        /// List of models targeted by the assignment.
        /// </summary>
        [Alias("model_names", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(8, Name = "model_names")]
        [JsonPropertyName("model_names")]
        [Newtonsoft.Json.JsonProperty("model_names")]
        public IList<string> ModelNames
        {
            get
            {
                return _ModelNamesField;
            }

            set
            {
                // Stores the list reference that the validator returns. GetUniqueKeys wraps it in
                // CollectionKey.Of before it takes part in equality.
                _ModelNamesField = Validator.ValidateAndReturn<ResourceAssignmentChange, IList<string>>(this, "model_names", value, true);
            }
        }

        /// <summary>
        /// The processor architectures the assignment is valid for.
        /// </summary>
        [Alias("processor_architectures", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(9, Name = "processor_architectures")]
        [JsonPropertyName("processor_architectures")]
        [Newtonsoft.Json.JsonProperty("processor_architectures")]
        public IList<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSystemProcessorArchitecture> ProcessorArchitectures
        {
            get
            {
                return _ProcessorArchitecturesField;
            }

            set
            {
                _ProcessorArchitecturesField = Validator.ValidateAndReturn<ResourceAssignmentChange, IList<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSystemProcessorArchitecture>>(this, "processor_architectures", value, true);
            }
        }

        /// <summary>
        /// Since resource Event consist of various resource types, resourceType will help in identifying the resource.
        /// </summary>
        [Alias("resource_type", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(10, Name = "resource_type")]
        [JsonPropertyName("resource_type")]
        [Newtonsoft.Json.JsonProperty("resource_type")]
        public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType ResourceType
        {
            get
            {
                return _ResourceTypeField;
            }

            set
            {
                // Required like DeviceType: the setter passes false, so resource_type is treated
                // as non-nullable.
                _ResourceTypeField = Validator.ValidateAndReturn<ResourceAssignmentChange, global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType>(this, "resource_type", value, false);
            }
        }

        /// <summary>
        /// Additional information pertaining to the notification.
        /// </summary>
        [Alias("additional_notification_data", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(11, Name = "additional_notification_data")]
        [JsonPropertyName("additional_notification_data")]
        [Newtonsoft.Json.JsonProperty("additional_notification_data")]
        [global::ProtoBuf.NullWrappedValue]
        public string AdditionalNotificationData
        {
            get
            {
                return _AdditionalNotificationDataField;
            }

            set
            {
                // Like ModelName, this string carries NullWrappedValue, which makes protobuf-net
                // wrap the value so that null travels as a distinct state on the wire.
                _AdditionalNotificationDataField = Validator.ValidateAndReturn<ResourceAssignmentChange, string>(this, "additional_notification_data", value, true);
            }
        }

        /// <summary>
        /// Per-instance error store, created once per object and reachable only through the
        /// explicit IValidatableInternal implementation. Because of that it is not a public member
        /// and does not appear in either JSON serializer's output.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Object.Equals returns true for two nulls or for the same reference, and false when
        /// exactly one side is null. Otherwise it calls the virtual Equals(object) on left, which
        /// leads to the typed Equals below.
        /// </summary>
        public static bool operator ==(ResourceAssignmentChange left, ResourceAssignmentChange right) => Object.Equals(left, right);

        public static bool operator !=(ResourceAssignmentChange left, ResourceAssignmentChange right) => !Object.Equals(left, right);

        /// <summary>
        /// The other != null test uses the overloaded operator, which reaches Object.Equals(other,
        /// null) and returns there without calling back into this method, so there is no recursion.
        /// Two events are equal when every value in their GetUniqueKeys objects matches.
        /// </summary>
        public bool Equals(ResourceAssignmentChange other) => (other != null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

        /// <summary>
        /// An argument of any other type becomes null through the as cast and therefore compares
        /// unequal.
        /// </summary>
        public override bool Equals(object obj) => this.Equals(obj as ResourceAssignmentChange);

        /// <summary>
        /// Returns the anonymous key's hash, which combines the hashes of all eleven values, so
        /// objects that are equal under Equals hash alike.
        /// </summary>
        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

        /// <summary>
        /// Hands this instance to Validator.ConvertErrorMap with null as the second argument and
        /// the requested group name, and returns the immutable dictionary that call produces.
        /// </summary>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<ResourceAssignmentChange>(this, null, groupName);

        private object GetUniqueKeys()
        {
            // An anonymous type compares property by property using each type's default equality
            // comparer. Guids and enums therefore compare by value, the two assignments by
            // ResourceAssignment's own Equals, and the lists through whatever CollectionKey.Of
            // returns. A property added to the event but not added here is ignored by Equals and
            // GetHashCode.
            var keys = new
            {
                this.TenantUuid,
                this.OrganizationGroupUuid,
                this.ResourceUuid,
                this.DeviceType,
                this.CurrentAssignment,
                this.PreviousAssignment,
                this.ModelName,
                ModelNames = CollectionKey.Of(this.ModelNames),
                ProcessorArchitectures = CollectionKey.Of(this.ProcessorArchitectures),
                this.ResourceType,
                this.AdditionalNotificationData
            };

            return keys;
        }

        /// <summary>
        /// Reads members that share the key properties' names from a dynamic object, casts each to
        /// the property's type, and assigns it through the public setter, so every value is
        /// validated again. Member lookup happens at run time, so a missing member or an
        /// incompatible value fails only when this method runs.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            // The assignments follow the order used in GetUniqueKeys, and each setter validates on
            // its own. If one assignment throws part way through, the properties before it have
            // already been replaced.
            this.TenantUuid = (global::System.Guid)value.TenantUuid;
            this.OrganizationGroupUuid = (global::System.Guid)value.OrganizationGroupUuid;
            this.ResourceUuid = (global::System.Guid)value.ResourceUuid;
            this.DeviceType = (global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType)value.DeviceType;
            this.CurrentAssignment = (global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignment)value.CurrentAssignment;
            this.PreviousAssignment = (global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignment)value.PreviousAssignment;
            this.ModelName = (string)value.ModelName;
            this.ModelNames = (global::System.Collections.Generic.IList<string>)value.ModelNames;
            this.ProcessorArchitectures = (global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSystemProcessorArchitecture>)value.ProcessorArchitectures;
            this.ResourceType = (global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType)value.ResourceType;
            this.AdditionalNotificationData = (string)value.AdditionalNotificationData;
        }
    }
}
