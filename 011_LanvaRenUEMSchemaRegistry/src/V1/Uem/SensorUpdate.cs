#nullable disable
#pragma warning disable 108
using System;
using System.Dynamic;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using Avro;
using Avro.Specific;
using ProtoBuf;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[Alias("uem.sensor_update", SchemaUri = "avro://uem/sensor_update")]
	[ProtoContract(Name = "UemSensorUpdate", Origin = "uem.sensor_update.proto", UseProtoMembersOnly = true)]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class SensorUpdate :
		ISensorEvent, 
		EventNs.IUpdateEvent, 
		IEquatable<SensorUpdate>, 
		IEvent, 
		IValidatable, 
		IValidatableInternal 
	{
		private Guid _TenantUuidField;
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
		}
		[JsonProperty("tenant_uuid")]
		[JsonPropertyName("tenant_uuid")]
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = "tenant_uuid")]
		
		public string SerializedTenantUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}
		private string _SensorNameField;
		[Alias("sensor_name", IsNullable = false)]
		[JsonProperty("sensor_name")]
		[JsonPropertyName("sensor_name")]
		[ProtoMember(2, Name = "sensor_name")]
		public string SensorName
		{
			get => _SensorNameField;
			set => _SensorNameField = Validator.ValidateAndReturn(this, "sensor_name", value, false);
		}
		private IList<AttributeChange> _ChangesField;
		[Alias("changes", IsNullable = false)]
		[JsonProperty("changes")]
		[JsonPropertyName("changes")]
		[ProtoMember(3, Name = "changes")]
		public IList<AttributeChange> Changes
		{
			get => _ChangesField;
			set => _ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
		}
		private long _SequenceNumberField;
		[Alias("sequence_number", IsNullable = false)]
		[JsonProperty("sequence_number")]
		[JsonPropertyName("sequence_number")]
		[ProtoMember(4, Name = "sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
		}
		private Guid? _CustomerUuidField;
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid? CustomerUuid
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
		}
		[JsonProperty("customer_uuid")]
		[JsonPropertyName("customer_uuid")]
		[Alias("customer_uuid", IsNullable = true)]
		[ProtoMember(5, Name = "customer_uuid")]
		[ProtoBuf.NullWrappedValue]
		public string SerializedCustomerUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator == (SensorUpdate left, SensorUpdate right) =>
			Equals(left, right);
		public static bool operator != (SensorUpdate left, SensorUpdate right) =>
			!Equals(left, right);
		public bool Equals(SensorUpdate other) =>
			other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(Object obj) =>
			Equals(obj as SensorUpdate);
		public override int GetHashCode() =>
			GetUniqueKeys().GetHashCode();
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) =>
			Validator.ConvertErrorMap(this, null, groupName);
		private object GetUniqueKeys() =>
			( 
				TenantUuid,
				SensorName,
				CollectionKey.Of(Changes),
				SequenceNumber,
				CustomerUuid
				);
		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = value.TenantUuid;
			SensorName = value.SensorName;
			Changes = value.Changes;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
	}
}
#pragma warning restore 108
