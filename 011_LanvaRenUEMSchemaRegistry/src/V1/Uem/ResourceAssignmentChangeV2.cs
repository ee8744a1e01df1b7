    #pragma warning disable 618, 612, 414, 168

    namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
        using System;
        using System.Collections.Generic;
        using System.Collections.Immutable;
        using System.Linq;
        using global::Avro;
        using global::Avro.Specific;
        using global::Avro.Generic;
        using global::Avro.IO;
        using global::Avro.Reflect;
        using LanvaRen.UEM.Messaging;
        using ProtoBuf;
        using ProtoBuf.Meta;
        using Newtonsoft.Json;
        using System.Text.Json.Serialization;
        using System.CodeDom.Compiler;

        /// <summary>
        /// Model for Avro record type 'resource_assignment_change_v2'
        /// </summary>
        [Alias("uem.resource_assignment_change_v2", SchemaUri="avro://uem/resource_assignment_change_v2")]
        [ProtoContract(UseProtoMembersOnly = true, Name = "UemResourceAssignmentChangeV2", Origin = "uem.resource_assignment_change_v2.proto")]
        [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
        public sealed class ResourceAssignmentChangeV2 :
            global::System.IEquatable<ResourceAssignmentChangeV2>,
            global::LanvaRen.UEM.SchemaRegistry.IEvent,
            LanvaRen.UEM.SchemaRegistry.V1.Uem.IResourceAssignmentEvent,
            global::LanvaRen.UEM.SchemaRegistry.IValidatable,
            global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
        {
            #region Fields

            private System.Guid _TenantUuidField;

            [Newtonsoft.Json.JsonIgnore]
            [System.Text.Json.Serialization.JsonIgnore]
            public System.Guid TenantUuid
            {
                get => _TenantUuidField;
                set => _TenantUuidField = Validator.ValidateAndReturn<ResourceAssignmentChangeV2, System.Guid>(this, "tenant_uuid", value, isNullable: false);
            }

            /// <summary>
            /// For serialization/deserialization only.
            /// Do not use.
            /// </summary>
            [Alias("tenant_uuid", IsNullable = false)]
            [JsonPropertyName("tenant_uuid")]
            [JsonProperty("tenant_uuid")]
            [ProtoMember(1, Name = "tenant_uuid")]
            public string SerializedTenantUuid
            {
                get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
                set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }
            private System.Guid _OrganizationGroupUuidField;

            [Newtonsoft.Json.JsonIgnore]
            [System.Text.Json.Serialization.JsonIgnore]
            public System.Guid OrganizationGroupUuid
            {
                get => _OrganizationGroupUuidField;
                set => _OrganizationGroupUuidField = Validator.ValidateAndReturn<ResourceAssignmentChangeV2, System.Guid>(this, "organization_group_uuid", value, isNullable: false);
            }

            /// <summary>
            /// For serialization/deserialization only.
            /// Do not use.
            /// </summary>
            [Alias("organization_group_uuid", IsNullable = false)]
            [JsonPropertyName("organization_group_uuid")]
            [JsonProperty("organization_group_uuid")]
            [ProtoMember(2, Name = "organization_group_uuid")]
            public string SerializedOrganizationGroupUuid
            {
                get => ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
                set => this.OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }
            private System.Guid _ResourceUuidField;

            [Newtonsoft.Json.JsonIgnore]
            [System.Text.Json.Serialization.JsonIgnore]
            public System.Guid ResourceUuid
            {
                get => _ResourceUuidField;
                set => _ResourceUuidField = Validator.ValidateAndReturn<ResourceAssignmentChangeV2, System.Guid>(this, "resource_uuid", value, isNullable: false);
            }

            /// <summary>
            /// For serialization/deserialization only.
            /// Do not use.
            /// </summary>
            [Alias("resource_uuid", IsNullable = false)]
            [JsonPropertyName("resource_uuid")]
            [JsonProperty("resource_uuid")]
            [ProtoMember(3, Name = "resource_uuid")]
            public string SerializedResourceUuid
            {
                get => ConvertLogicalType.ToSerializedUuid(this.ResourceUuid) ?? DefaultValue.For<string>();
                set => this.ResourceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }
            private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField;

            [Alias("device_type", IsNullable = false)]
            [JsonPropertyName("device_type")]
            [JsonProperty("device_type")]
            [ProtoMember(4, Name = "device_type")]
            public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType
            {
                get => _DeviceTypeField;
                set => _DeviceTypeField = Validator.ValidateAndReturn<ResourceAssignmentChangeV2, LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType>(this, "device_type", value, isNullable: false);
            } 
            private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignmentV2 _CurrentAssignmentField;

            [Alias("current_assignment", IsNullable = true)]
            [JsonPropertyName("current_assignment")]
            [JsonProperty("current_assignment")]
            [ProtoMember(5, Name = "current_assignment")]
            public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignmentV2 CurrentAssignment
            {
                get => _CurrentAssignmentField;
                set => _CurrentAssignmentField = Validator.ValidateAndReturn<ResourceAssignmentChangeV2, LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignmentV2>(this, "current_assignment", value, isNullable: true);
            } 
            private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignmentV2 _PreviousAssignmentField;

            [Alias("previous_assignment", IsNullable = true)]
            [JsonPropertyName("previous_assignment")]
            [JsonProperty("previous_assignment")]
            [ProtoMember(6, Name = "previous_assignment")]
            public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignmentV2 PreviousAssignment
            {
                get => _PreviousAssignmentField;
                set => _PreviousAssignmentField = Validator.ValidateAndReturn<ResourceAssignmentChangeV2, LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ResourceAssignmentV2>(this, "previous_assignment", value, isNullable: true);
            } 
            private string _ModelNameField;

            [Obsolete]
            [Alias("model_name", IsNullable = true)]
            [JsonPropertyName("model_name")]
            [JsonProperty("model_name")]
            [ProtoMember(7, Name = "model_name")]
            [ProtoBuf.NullWrappedValue]
            public string ModelName
            {
                get => _ModelNameField;
                set => _ModelNameField = Validator.ValidateAndReturn<ResourceAssignmentChangeV2, string>(this, "model_name", value, isNullable: true);
            } 
            private global::System.Collections.Generic.IList<string> _ModelNamesField;

            [Alias("model_names", IsNullable = true)]
            [JsonPropertyName("model_names")]
            [JsonProperty("model_names")]
            [ProtoMember(8, Name = "model_names")]
            public global::System.Collections.Generic.IList<string> ModelNames
            {
                get => _ModelNamesField;
                set => _ModelNamesField = Validator.ValidateAndReturn<ResourceAssignmentChangeV2, global::System.Collections.Generic.IList<string>>(this, "model_names", value, isNullable: true);
            } 
            private global::System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSystemProcessorArchitecture> _ProcessorArchitecturesField;

            [Alias("processor_architectures", IsNullable = true)]
            [JsonPropertyName("processor_architectures")]
            [JsonProperty("processor_architectures")]
            [ProtoMember(9, Name = "processor_architectures")]
            public global::System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSystemProcessorArchitecture> ProcessorArchitectures
            {
                get => _ProcessorArchitecturesField;
                set => _ProcessorArchitecturesField = Validator.ValidateAndReturn<ResourceAssignmentChangeV2, global::System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedSystemProcessorArchitecture>>(this, "processor_architectures", value, isNullable: true);
            } 
            private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType _ResourceTypeField;

            [Alias("resource_type", IsNullable = false)]
            [JsonPropertyName("resource_type")]
            [JsonProperty("resource_type")]
            [ProtoMember(10, Name = "resource_type")]
            public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType ResourceType
            {
                get => _ResourceTypeField;
                set => _ResourceTypeField = Validator.ValidateAndReturn<ResourceAssignmentChangeV2, LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType>(this, "resource_type", value, isNullable: false);
            } 
            private string _AdditionalNotificationDataField;

            [Alias("additional_notification_data", IsNullable = true)]
            [JsonPropertyName("additional_notification_data")]
            [JsonProperty("additional_notification_data")]
            [ProtoMember(11, Name = "additional_notification_data")]
            [ProtoBuf.NullWrappedValue]
            public string AdditionalNotificationData
            {
                get => _AdditionalNotificationDataField;
                set => _AdditionalNotificationDataField = Validator.ValidateAndReturn<ResourceAssignmentChangeV2, string>(this, "additional_notification_data", value, isNullable: true);
            } 
            #endregion
            #region IValidatableInternal
            IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
            #endregion

            #region Equality

            /// <inheritdoc />
            public static bool operator ==(ResourceAssignmentChangeV2 left, ResourceAssignmentChangeV2 right) => Equals(left, right);
            
            /// <inheritdoc />
            public static bool operator !=(ResourceAssignmentChangeV2 left, ResourceAssignmentChangeV2 right) => !Equals(left, right);

            /// <inheritdoc />
            public bool Equals(ResourceAssignmentChangeV2 other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

            /// <inheritdoc />
            public override bool Equals(object obj) => Equals(obj as ResourceAssignmentChangeV2);

            /// <inheritdoc />
            public override int GetHashCode() => GetUniqueKeys().GetHashCode();

            #endregion

            #region IValidatable

            IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
            {
                return Validator.ConvertErrorMap<ResourceAssignmentChangeV2>(this, key: null, groupName);
            }

            #endregion
            #region IValuesModel

            /// <summary>
            /// Converts the exposed unique properties into a tuple of equatable types.
            /// </summary>
            private object GetUniqueKeys() => (this.TenantUuid, this.OrganizationGroupUuid, this.ResourceUuid, this.DeviceType, this.CurrentAssignment, this.PreviousAssignment, this.ModelName, CollectionKey.Of(this.ModelNames), CollectionKey.Of(this.ProcessorArchitectures), this.ResourceType, this.AdditionalNotificationData);
            
            /// <summary>
            /// Assigns the unique properties from a tuple representing their values.
            /// </summary>
            private void SetUniqueKeys(dynamic value)
            {
                this.TenantUuid = value.TenantUuid;
                this.OrganizationGroupUuid = value.OrganizationGroupUuid;
                this.ResourceUuid = value.ResourceUuid;
                this.DeviceType = value.DeviceType;
                this.CurrentAssignment = value.CurrentAssignment;
                this.PreviousAssignment = value.PreviousAssignment;
                this.ModelName = value.ModelName;
                this.ModelNames = value.ModelNames;
                this.ProcessorArchitectures = value.ProcessorArchitectures;
                this.ResourceType = value.ResourceType;
                this.AdditionalNotificationData = value.AdditionalNotificationData;
            }
            #endregion
        }
    }
    #pragma warning restore 168, 414, 612, 618
