using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [Alias("uem.device_desired_resources_delete", SchemaUri = "avro://uem/device_desired_resources_delete")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name = "UemDeviceDesiredResourcesDelete", Origin = "uem.device_desired_resources_delete.proto", UseProtoMembersOnly = true)]
    public sealed class DeviceDesiredResourcesDelete : IEquatable<DeviceDesiredResourcesDelete>, IDeviceEvent, IEvent, IValidatable, IValidatableInternal
    {
        private Guid _TenantUuidField;

        private Guid _DeviceUuidField;

        private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType _EvaluatedResourceTypeField;

        private Nullable<long> _SequenceNumberField;

        private Nullable<Guid> _CustomerUuidField;

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid TenantUuid
        {
            get
            {
                return this._TenantUuidField;
            }
            set
            {
                this._TenantUuidField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesDelete, Guid>(this, "tenant_uuid", value, false);
            }
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoMember(1, Name = "tenant_uuid")]
        [JsonProperty(PropertyName = "tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(new Nullable<Guid>(this.TenantUuid)) ?? DefaultValue.For<string>();
            }
            set
            {
                Nullable<Guid> a = ConvertLogicalType.FromSerializedUuid(value);
                this.TenantUuid = (a.HasValue ? a.GetValueOrDefault() : DefaultValue.For<Guid>());
            }
        }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid DeviceUuid
        {
            get
            {
                return this._DeviceUuidField;
            }
            set
            {
                this._DeviceUuidField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesDelete, Guid>(this, "device_uuid", value, false);
            }
        }

        [Alias("device_uuid", IsNullable = false)]
        [ProtoMember(2, Name = "device_uuid")]
        [JsonProperty(PropertyName = "device_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
        public string SerializedDeviceUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(new Nullable<Guid>(this.DeviceUuid)) ?? DefaultValue.For<string>();
            }
            set
            {
                Nullable<Guid> a = ConvertLogicalType.FromSerializedUuid(value);
                this.DeviceUuid = (a.HasValue ? a.GetValueOrDefault() : DefaultValue.For<Guid>());
            }
        }

        [Alias("evaluated_resource_type", IsNullable = false)]
        [ProtoMember(3, Name = "evaluated_resource_type")]
        [JsonProperty(PropertyName = "evaluated_resource_type")]
        [System.Text.Json.Serialization.JsonPropertyName("evaluated_resource_type")]
        public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType EvaluatedResourceType
        {
            get
            {
                return this._EvaluatedResourceTypeField;
            }
            set
            {
                this._EvaluatedResourceTypeField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesDelete, LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType>(this, "evaluated_resource_type", value, false);
            }
        }

        [Alias("sequence_number", IsNullable = true)]
        [NullWrappedValue]
        [ProtoMember(4, Name = "sequence_number")]
        [JsonProperty(PropertyName = "sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public Nullable<long> SequenceNumber
        {
            get
            {
                return this._SequenceNumberField;
            }
            set
            {
                this._SequenceNumberField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesDelete, Nullable<long>>(this, "sequence_number", value, true);
            }
        }

        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public Nullable<Guid> CustomerUuid
        {
            get
            {
                return this._CustomerUuidField;
            }
            set
            {
                this._CustomerUuidField = Validator.ValidateAndReturn<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesDelete, Nullable<Guid>>(this, "customer_uuid", value, true);
            }
        }

        [Alias("customer_uuid", IsNullable = true)]
        [NullWrappedValue]
        [ProtoMember(5, Name = "customer_uuid")]
        [JsonProperty(PropertyName = "customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set
            {
                this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap
        {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesDelete left, LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesDelete right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesDelete left, LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesDelete right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesDelete other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesDelete);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<LanvaRen.UEM.SchemaRegistry.V1.Uem.DeviceDesiredResourcesDelete>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                TenantUuid = this.TenantUuid,
                DeviceUuid = this.DeviceUuid,
                EvaluatedResourceType = this.EvaluatedResourceType,
                SequenceNumber = this.SequenceNumber,
                CustomerUuid = this.CustomerUuid
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.TenantUuid = (Guid)value.TenantUuid;
            this.DeviceUuid = (Guid)value.DeviceUuid;
            this.EvaluatedResourceType = (LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType)value.EvaluatedResourceType;
            this.SequenceNumber = (long?)value.SequenceNumber;
            this.CustomerUuid = (Guid?)value.CustomerUuid;
        }
    } 
} 
