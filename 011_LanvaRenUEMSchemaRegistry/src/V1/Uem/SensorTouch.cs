#nullable enable
#pragma warning disable CS8618 // Non-nullable field is uninitialized

using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Represents a typed UemSensorTouch event.
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.sensor_touch", SchemaUri = "avro://uem/sensor_touch")]
	[ProtoContract(Name = "UemSensorTouch", Origin = "uem.sensor_touch.proto", UseProtoMembersOnly = true)]
	public sealed class SensorTouch: IEquatable<SensorTouch>, IEvent, ISensorEvent, IValidatable, IValidatableInternal
	{

		private Guid _TenantUuidField;
		private String _SensorNameField;
		private Int64 _SequenceNumberField;
		private Nullable<Guid> _CustomerUuidField;

		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid
		{
			get { return _TenantUuidField; }
			set { _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false); }
		}

		[Alias("tenant_uuid", IsNullable = false), ProtoMember(1, Name = "tenant_uuid"), Newtonsoft.Json.JsonProperty("tenant_uuid"), System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public String SerializedTenantUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<String>(); }
			set { TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>(); }
		}

		[Alias("sensor_name", IsNullable = false), ProtoMember(2, Name = "sensor_name"), Newtonsoft.Json.JsonProperty("sensor_name"), System.Text.Json.Serialization.JsonPropertyName("sensor_name")]
		public String SensorName
		{
			get { return _SensorNameField; }
			set { _SensorNameField = Validator.ValidateAndReturn(this, "sensor_name", value, false); }
		}

		[Alias("sequence_number", IsNullable = false), ProtoMember(3, Name = "sequence_number"), Newtonsoft.Json.JsonProperty("sequence_number"), System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public Int64 SequenceNumber
		{
			get { return _SequenceNumberField; }
			set { _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false); }
		}

		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public Nullable<Guid> CustomerUuid
		{
			get { return _CustomerUuidField; }
			set { _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true); }
		}

		[Alias("customer_uuid", IsNullable = true), ProtoMember(4, Name = "customer_uuid"), NullWrappedValue(), Newtonsoft.Json.JsonProperty("customer_uuid"), System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public String? SerializedCustomerUuid
        {
            get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid); }
			set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
		}

		IDictionary<String, Object> IValidatableInternal.ErrorMap { get; } = new Dictionary<String, Object>();

		public static bool operator ==(SensorTouch left, SensorTouch right) => Object.Equals(left, right);
		public static bool operator !=(SensorTouch left, SensorTouch right) => !Object.Equals(left, right);
		public bool Equals(SensorTouch other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(Object obj) => Equals(obj as SensorTouch);
		public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();
		IImmutableDictionary<String, Object> IValidatable.Validate(String groupName) => Validator.ConvertErrorMap(this, null, groupName);
		private Object GetUniqueKeys() => new { TenantUuid, SensorName, SequenceNumber, CustomerUuid }; 
		private void SetUniqueKeys(dynamic value) { this.TenantUuid = value.TenantUuid; this.SensorName = value.SensorName; this.SequenceNumber = value.SequenceNumber; this.CustomerUuid = value.CustomerUuid; }
	}
}
