using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Avro;
using Avro.Generic;
using Avro.Specific;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using LanvaRen.UEM.SchemaRegistry.V1;
using System.Collections.Immutable;
using ProtoBuf;
using static Avro.Schema;
using DeviceNs = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[Alias("uem.device_full_state", SchemaUri = "avro://uem/device_full_state")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemDeviceFullState", Origin = "uem.device_full_state.proto")]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class DeviceFullState : IFullStateEvent, IEquatable<DeviceFullState>, IDeviceEvent, IEvent, IValidatable, IValidatableInternal
	{
		#region Private fields
		private System.Guid _TenantUuidField;
		private DeviceNs.SupportedChannelContext _ChannelContextField;
		private System.Guid _ChannelUuidField;
		private System.Guid _DeviceUuidField;
		private IList<AttributeChange> _AttributesField;
		private long _SequenceNumberField;
		private System.Guid? _CustomerUuidField;
		#endregion

		#region Avro-visible properties
		[JsonIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public System.Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
		}

		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = "tenant_uuid")]
		[JsonPropertyName("tenant_uuid")]
		[Newtonsoft.Json.JsonProperty("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}

		[Alias("channel_context", IsNullable = false)]
		[ProtoMember(2, Name = "channel_context")]
		[JsonPropertyName("channel_context")]
		[Newtonsoft.Json.JsonProperty("channel_context")]
		public DeviceNs.SupportedChannelContext ChannelContext
		{
			get => _ChannelContextField;
			set => _ChannelContextField = Validator.ValidateAndReturn(this, "channel_context", value, false);
		}

		[JsonIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public System.Guid ChannelUuid
		{
			get => _ChannelUuidField;
			set => _ChannelUuidField = Validator.ValidateAndReturn(this, "channel_uuid", value, false);
		}

		[Alias("channel_uuid", IsNullable = false)]
		[ProtoMember(3, Name = "channel_uuid")]
		[JsonPropertyName("channel_uuid")]
		[Newtonsoft.Json.JsonProperty("channel_uuid")]
		public string SerializedChannelUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(ChannelUuid) ?? DefaultValue.For<string>();
			set => ChannelUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}

		[JsonIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public System.Guid DeviceUuid
		{
			get => _DeviceUuidField;
			set => _DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false);
		}

		[Alias("device_uuid", IsNullable = false)]
		[ProtoMember(4, Name = "device_uuid")]
		[JsonPropertyName("device_uuid")]
		[Newtonsoft.Json.JsonProperty("device_uuid")]
		public string SerializedDeviceUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<string>();
			set => DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}

		[Alias("attributes", IsNullable = false)]
		[ProtoMember(5, Name = "attributes")]
		[JsonPropertyName("attributes")]
		[Newtonsoft.Json.JsonProperty("attributes")]
		public IList<AttributeChange> Attributes
		{
			get => _AttributesField;
			set => _AttributesField = Validator.ValidateAndReturn(this, "attributes", value, false);
		}

		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(6, Name = "sequence_number")]
		[JsonPropertyName("sequence_number")]
		[Newtonsoft.Json.JsonProperty("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
		}

		[JsonIgnore]
		[Newtonsoft.Json.JsonIgnore]
		public System.Guid? CustomerUuid
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
		}

		[Alias("customer_uuid", IsNullable = true)]
		[ProtoMember(7, Name = "customer_uuid"), NullWrappedValue()]
		[JsonPropertyName("customer_uuid")]
		[Newtonsoft.Json.JsonProperty("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}


		#endregion

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		#region Equality operators

		// Get Hash Code by generating a set of keys.
		private object GetUniqueKeys() => new
		{
			TenantUuid,
			ChannelContext,
			ChannelUuid,
			DeviceUuid,
			Attributes = CollectionKey.Of(Attributes),
			SequenceNumber,
			CustomerUuid,
		};

		/// <inheritdoc />
		public static bool operator ==(DeviceFullState left, DeviceFullState right)
		{
			return Equals(left, right);
		}

		/// <inheritdoc />
		public static bool operator !=(DeviceFullState left, DeviceFullState right)
		{
			return !Equals(left, right);
		}

		/// <inheritdoc />
		public bool Equals(DeviceFullState other)
		{
			if (other == null)
				return false;
			return GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return Equals(obj as DeviceFullState);
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}
		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = value.TenantUuid;
			ChannelContext = value.ChannelContext;
			ChannelUuid = value.ChannelUuid;
			DeviceUuid = value.DeviceUuid;
			Attributes = value.Attributes;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}

		System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		#endregion



	}
}
