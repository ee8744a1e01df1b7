#pragma warning disable 1591
#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
	using System;
	using global::Avro;
	using global::Avro.Specific;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.ComponentModel;
	using LanvaRen.UEM.Messaging;
	
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly=true, Name="UemDeviceTouch", Origin="uem.device_touch.proto")]
	[Alias("uem.device_touch", SchemaUri="avro://uem/device_touch")]
	public sealed class DeviceTouch : IEquatable<DeviceTouch>, IDeviceEvent, IEvent, IValidatable, IValidatableInternal {
		private global::System.Guid _TenantUuidField;
	
		private global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedChannelContext _ChannelContextField;
	
		private global::System.Guid _ChannelUuidField;
	
		private global::System.Guid _DeviceUuidField;
		private long _SequenceNumberField;
		private global::System.Nullable<global::System.Guid> _CustomerUuidField;
		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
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
	
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
			}
		}
		[Alias("channel_context", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "channel_context")]
		[global::Newtonsoft.Json.JsonProperty("channel_context")]
		[global::System.Text.Json.Serialization.JsonPropertyName("channel_context")]
		public global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedChannelContext ChannelContext 
		{
			get 
			{
				return _ChannelContextField;
			}
			set 
			{
				_ChannelContextField = Validator.ValidateAndReturn(this, "channel_context", value, false);
			}
		}
	
		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid ChannelUuid 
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
		[ProtoBuf.ProtoMember(3, Name = "channel_uuid")]
		[global::Newtonsoft.Json.JsonProperty("channel_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("channel_uuid")]
		public string SerializedChannelUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(ChannelUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				ChannelUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
			}
		}
	
		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid DeviceUuid 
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
		[ProtoBuf.ProtoMember(4, Name = "device_uuid")]
		[global::Newtonsoft.Json.JsonProperty("device_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
		public string SerializedDeviceUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
			}
		}
		[Alias("sequence_number", IsNullable = false)]
		[ProtoBuf.ProtoMember(5, Name = "sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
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
	
		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Nullable<global::System.Guid> CustomerUuid 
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
		[ProtoBuf.ProtoMember(6, Name = "customer_uuid")]
		[ProtoBuf.NullWrappedValue()]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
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
		IDictionary<string, object> IValidatableInternal.ErrorMap {get;} = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(DeviceTouch left, DeviceTouch right) => object.Equals(left, right);
		public static bool operator !=(DeviceTouch left, DeviceTouch right) => !object.Equals(left, right);
		public bool Equals(DeviceTouch other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => this.Equals(obj as DeviceTouch);
		public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<DeviceTouch>(this, default, groupName);
		private object GetUniqueKeys() => new { TenantUuid, ChannelContext, ChannelUuid, DeviceUuid, SequenceNumber, CustomerUuid };
		private void SetUniqueKeys(dynamic value) {
			TenantUuid = value.TenantUuid;
			ChannelContext = value.ChannelContext;
			ChannelUuid = value.ChannelUuid;
			DeviceUuid = value.DeviceUuid;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
	}
}
