using Avro;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json;
using ProtoBuf;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.device_desired_resources_update", SchemaUri = "avro://uem/device_desired_resources_update")]
    [ProtoContract(UseProtoMembersOnly = true, Origin = "uem.device_desired_resources_update.proto", Name = "UemDeviceDesiredResourcesUpdate")]
    public sealed class DeviceDesiredResourcesUpdate : EventNs.IUpdateEvent, IEquatable<DeviceDesiredResourcesUpdate>, IDeviceEvent, IEvent, IValidatable, IValidatableInternal
    {
		private Guid _TenantUuidField;
		private Guid _DeviceUuidField;
		private Guid _ChannelUuidField;
		private IList<EventNs.AttributeChange> _ChangesField;
		private long _SequenceNumberField;
		private Guid? _CustomerUuidField;
		private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType? _EvaluatedResourceTypeField;
		
		[JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid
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

		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = "tenant_uuid")]
		[JsonProperty("tenant_uuid"), System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				Guid? rawValue = ConvertLogicalType.FromSerializedUuid(value);
				TenantUuid = rawValue ?? DefaultValue.For<Guid>();
			}
		}
		
		[JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public Guid DeviceUuid
		{
			get
			{
				return _DeviceUuidField;
			}
			set
			{
				_DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false);
			}
		}

		[Alias("device_uuid", IsNullable = false)]
		[ProtoMember(2, Name = "device_uuid")]
		[JsonProperty("device_uuid"), System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
		public string SerializedDeviceUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				Guid? rawValue = ConvertLogicalType.FromSerializedUuid(value);
				DeviceUuid = rawValue ?? DefaultValue.For<Guid>();
			}
		}
		
		[JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public Guid ChannelUuid
		{
			get
			{
				return _ChannelUuidField;
			}
			set
			{
				_ChannelUuidField = Validator.ValidateAndReturn(this, "channel_uuid", value, false);
			}
		}

		[Alias("channel_uuid", IsNullable = false)]
		[ProtoMember(3, Name = "channel_uuid")]
		[JsonProperty("channel_uuid"), System.Text.Json.Serialization.JsonPropertyName("channel_uuid")]
		public string SerializedChannelUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(ChannelUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				Guid? rawValue = ConvertLogicalType.FromSerializedUuid(value);
				ChannelUuid = rawValue ?? DefaultValue.For<Guid>();
			}
		}
		
		[Alias("changes", IsNullable = false)]
		[ProtoMember(4, Name = "changes")]
		[JsonProperty("changes"), System.Text.Json.Serialization.JsonPropertyName("changes")]
		public IList<EventNs.AttributeChange> Changes
		{
			get
			{
				return _ChangesField;
			}
			set
			{
				_ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
			}
		}

		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(5, Name = "sequence_number")]
		[JsonProperty("sequence_number"), System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get
			{
				return _SequenceNumberField;
			}
			set
			{
				_SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
			}
		}
		
		[JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public Guid? CustomerUuid
		{
			get
			{
				return _CustomerUuidField;
			}
			set
			{
				_CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
			}
		}

		[Alias("customer_uuid", IsNullable = true)]
		[ProtoMember(6, Name = "customer_uuid"), NullWrappedValue]
		[JsonProperty("customer_uuid"), System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			}
			set
			{
				CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
			}
		}
		
		[Alias("evaluated_resource_type", IsNullable = true)]
		[ProtoMember(7, Name = "evaluated_resource_type")]
		[JsonProperty("evaluated_resource_type"), System.Text.Json.Serialization.JsonPropertyName("evaluated_resource_type")]
		public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedResourceType? EvaluatedResourceType
		{
			get
			{
				return _EvaluatedResourceTypeField;
			}
			set
			{
				_EvaluatedResourceTypeField = Validator.ValidateAndReturn(this, "evaluated_resource_type", value, true);
			}
		}
		
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		public static bool operator ==(DeviceDesiredResourcesUpdate left, DeviceDesiredResourcesUpdate right)
		{
			return Equals(left, right);
		}
		
		public static bool operator !=(DeviceDesiredResourcesUpdate left, DeviceDesiredResourcesUpdate right)
		{
			return !Equals(left, right);
		}
		
		public bool Equals(DeviceDesiredResourcesUpdate other)
		{
			return (other != null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		
		public override bool Equals(object obj)
		{
			return Equals(obj as DeviceDesiredResourcesUpdate);
		}
		
		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
		
		private object GetUniqueKeys() => new
		{
			TenantUuid,
			DeviceUuid,
			ChannelUuid,
			Changes = CollectionKey.Of(Changes),
			SequenceNumber,
			CustomerUuid,
			EvaluatedResourceType,
		};  
        
        private void SetUniqueKeys(dynamic value)
        {
			TenantUuid = value.TenantUuid;
			DeviceUuid = value.DeviceUuid;
			ChannelUuid = value.ChannelUuid;
			Changes = value.Changes;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
			EvaluatedResourceType = value.EvaluatedResourceType;
        }
    }
}
