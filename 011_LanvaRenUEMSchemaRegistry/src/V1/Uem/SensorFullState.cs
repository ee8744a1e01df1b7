using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Avro.Specific;
using ProtoBuf;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using Avro;
using LanvaRen.UEM.SchemaRegistry.V1;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.sensor_full_state", SchemaUri = "avro://uem/sensor_full_state")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemSensorFullState", Origin = "uem.sensor_full_state.proto")]
	public sealed class SensorFullState : IFullStateEvent, IEquatable<SensorFullState>, IValidatable, IValidatableInternal
	{
		private Guid _TenantUuidField;
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid 
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value);
		}
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = @"tenant_uuid")]
		[JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid 
		{
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}
		private string _SensorNameField;
		[Alias("sensor_name", IsNullable = false)]
		[ProtoMember(2, Name = @"sensor_name")]
		[JsonProperty("sensor_name")]
		[System.Text.Json.Serialization.JsonPropertyName("sensor_name")]
		public string SensorName 
		{
			get => _SensorNameField;
			set => _SensorNameField = Validator.ValidateAndReturn(this, "sensor_name", value);
		}
		private IList<AttributeChange> _AttributesField;
		[Alias("attributes", IsNullable = false)]
		[ProtoMember(3, Name = @"attributes")]
		[JsonProperty("attributes")]
		[System.Text.Json.Serialization.JsonPropertyName("attributes")]
		public IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes 
		{
			get => _AttributesField;
			set => _AttributesField = Validator.ValidateAndReturn(this, "attributes", value);
		}
		private long _SequenceNumberField;
		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(4, Name = @"sequence_number")]
		[JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber 
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value);
		}
		private Guid? _CustomerUuidField;
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid? CustomerUuid 
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
		}
		[Alias("customer_uuid", IsNullable = true)]
		[ProtoMember(5, Name = @"customer_uuid")]
		[ProtoBuf.NullWrappedValue]
		[JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid 
		{
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(SensorFullState left, SensorFullState right)
		{
			return System.Object.Equals(left, right);
		}
		public static bool operator !=(SensorFullState left, SensorFullState right)
		{
			return !System.Object.Equals(left, right);
		}
		public bool Equals(SensorFullState other)
		{
			return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		public override bool Equals(object obj)
		{
			return this.Equals(obj as SensorFullState);
		}
		public override int GetHashCode()
		{
			return this.GetUniqueKeys().GetHashCode();
		}
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this, null, groupName);
		}

		object GetUniqueKeys() => new { TenantUuid, SensorName, Attributes = CollectionKey.Of(Attributes), SequenceNumber, CustomerUuid };
		void SetUniqueKeys(dynamic value)
		{
			this.TenantUuid = value.TenantUuid;
			this.SensorName = value.SensorName;
			this.Attributes = value.Attributes;
			this.SequenceNumber = value.SequenceNumber;
			this.CustomerUuid = value.CustomerUuid;
		}
	}
}
