using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Text.Json.Serialization;
using global::Avro;
using global::Avro.Generic;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	#region Records

	/// <summary>
	/// Event published for sensor metrics create and update operations
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSensorCreate", Origin = "uem.sensor_create.proto")]
	[Alias("uem.sensor_create", SchemaUri = "avro://uem/sensor_create")]
	public sealed class SensorCreate : IEquatable<SensorCreate>, IEvent, ISensorEvent, IValidatable, IValidatableInternal
	{

		private Sensor _SensorField;

		private long _SequenceNumberField;
		/// <summary>
		/// Gets or sets the value for the Sensor field.
		/// </summary>
		[ProtoBuf.ProtoMember(1, Name = "sensor")]
		[Alias("sensor", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("sensor")]
		[System.Text.Json.Serialization.JsonPropertyName("sensor")]
		public Sensor Sensor
		{
			get => _SensorField;
			set => _SensorField = Validator.ValidateAndReturn<SensorCreate, Sensor>(this, "sensor", value, false);
		}

		/// <summary>
		/// Gets or sets the value for the SequenceNumber field.
		/// </summary>
		[ProtoBuf.ProtoMember(2, Name = "sequence_number")]
		[Alias("sequence_number", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn<SensorCreate, long>(this, "sequence_number", value, false);
		}

		/// <summary>
		/// Gets the error map of the current object, if validation was called and there were errors.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		/// Compares a left and right and returns the equality.
		/// </summary>
		public static bool operator ==(SensorCreate left, SensorCreate right)
		{
			return object.Equals(left, right);
		}

		/// <summary>
		/// Compares a left and right and returns the inequality.
		/// </summary>
		public static bool operator !=(SensorCreate left, SensorCreate right)
		{
			return !(object.Equals(left, right));
		}

		/// <summary>
		/// Compares the object's unique keys.
		/// </summary>
		/// <param name="other">Other object for comparison</param>
		/// <returns>True if the object's unique keys are equal, otherwise false</returns>
		public bool Equals(SensorCreate other)
		{
			return other != null &&
				GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		/// <summary>
		/// Compares the object's unique keys.
		/// </summary>
		/// <param name="obj">Other object for comparison</param>
		/// <returns>True if the object's unique keys are equal, otherwise false</returns>
		public override bool Equals(object obj)
		{
			return Equals(obj as SensorCreate);
		}

		/// <summary>
		/// Returns the hash code of the object's unique keys.
		/// </summary>
		/// <returns>Hash code</returns>
		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		/// <summary>
		/// Validates the current object and return an error map.
		/// </summary>
		/// <param name="groupName">Name of the group.</param>
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap<SensorCreate>(this, null, groupName);
		}

		private object GetUniqueKeys()
		{
			return new { Sensor, SequenceNumber };
		}

		#pragma warning disable CS8321
		private void SetUniqueKeys(dynamic value)
		{
			Sensor = value.Sensor;
			SequenceNumber = value.SequenceNumber;
		}
		#pragma warning restore CS8321
	} // class SensorCreate

	/// <summary>
	/// Event published for sensor delete operations
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSensorDelete", Origin = "uem.sensor_delete.proto")]
	[Alias("uem.sensor_delete", SchemaUri = "avro://uem/sensor_delete")]
	public sealed class SensorDelete : IEquatable<SensorDelete>, IEvent, ISensorEvent, IValidatable, IValidatableInternal
	{

		private Guid _TenantUuidField;

		private string _SensorNameField;

		private long _SequenceNumberField;

		private Guid? _CustomerUuidField;
		/// <summary>
		/// Gets or sets the value for the TenantUuid field.
		/// When serialized, the SerializedTenantUuid field is referenced.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn<SensorDelete, Guid>(this, "tenant_uuid", value, false);
		}

		/// <summary>
		/// Gets or sets the serialized value for the TenantUuid field.
		/// </summary>
		[ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
		[Alias("tenant_uuid", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}

		/// <summary>
		/// Gets or sets the value for the SensorName field.
		/// </summary>
		[ProtoBuf.ProtoMember(2, Name = "sensor_name")]
		[Alias("sensor_name", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("sensor_name")]
		[System.Text.Json.Serialization.JsonPropertyName("sensor_name")]
		public string SensorName
		{
			get => _SensorNameField;
			set => _SensorNameField = Validator.ValidateAndReturn<SensorDelete, string>(this, "sensor_name", value, false);
		}

		/// <summary>
		/// Gets or sets the value for the SequenceNumber field.
		/// </summary>
		[ProtoBuf.ProtoMember(3, Name = "sequence_number")]
		[Alias("sequence_number", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn<SensorDelete, long>(this, "sequence_number", value, false);
		}

		/// <summary>
		/// Gets or sets the value for the CustomerUuid field.
		/// When serialized, the SerializedCustomerUuid field is referenced.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid? CustomerUuid
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = Validator.ValidateAndReturn<SensorDelete, Guid?>(this, "customer_uuid", value, true);
		}

		/// <summary>
		/// Gets or sets the serialized value for the CustomerUuid field.
		/// </summary>
		[ProtoBuf.ProtoMember(4, Name = "customer_uuid")]
		[ProtoBuf.NullWrappedValue]
		[Alias("customer_uuid", IsNullable = true)]
		[Newtonsoft.Json.JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string? SerializedCustomerUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		/// <summary>
		/// Gets the error map of the current object, if validation was called and there were errors.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		/// Compares a left and right and returns the equality.
		/// </summary>
		public static bool operator ==(SensorDelete left, SensorDelete right)
		{
			return object.Equals(left, right);
		}

		/// <summary>
		/// Compares a left and right and returns the inequality.
		/// </summary>
		public static bool operator !=(SensorDelete left, SensorDelete right)
		{
			return !(object.Equals(left, right));
		}

		/// <summary>
		/// Compares the object's unique keys.
		/// </summary>
		/// <param name="other">Other object for comparison</param>
		/// <returns>True if the object's unique keys are equal, otherwise false</returns>
		public bool Equals(SensorDelete other)
		{
			return other != null &&
				GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		/// <summary>
		/// Compares the object's unique keys.
		/// </summary>
		/// <param name="obj">Other object for comparison</param>
		/// <returns>True if the object's unique keys are equal, otherwise false</returns>
		public override bool Equals(object obj)
		{
			return Equals(obj as SensorDelete);
		}

		/// <summary>
		/// Returns the hash code of the object's unique keys.
		/// </summary>
		/// <returns>Hash code</returns>
		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		/// <summary>
		/// Validates the current object and return an error map.
		/// </summary>
		/// <param name="groupName">Name of the group.</param>
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap<SensorDelete>(this, null, groupName);
		}

		private object GetUniqueKeys()
		{
			return new { TenantUuid, SensorName, SequenceNumber, CustomerUuid };
		}

		#pragma warning disable CS8321
		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = value.TenantUuid;
			SensorName = value.SensorName;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
		#pragma warning restore CS8321
	} // class SensorDelete

	/// <summary>
	/// Event published with sensor statistics
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSensorStatistics", Origin = "uem.sensor_statistics.proto")]
	[Alias("uem.sensor_statistics", SchemaUri = "avro://uem/sensor_statistics")]
	public sealed class SensorStatistics : IEquatable<SensorStatistics>, IEvent, ISensorEvent, IValidatable, IValidatableInternal
	{

		private Guid _TenantUuidField;

		private Guid _CustomerUuidField;

		private int _CountField;
		/// <summary>
		/// Gets or sets the value for the TenantUuid field.
		/// When serialized, the SerializedTenantUuid field is referenced.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn<SensorStatistics, Guid>(this, "tenant_uuid", value, false);
		}

		/// <summary>
		/// Gets or sets the serialized value for the TenantUuid field.
		/// </summary>
		[ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
		[Alias("tenant_uuid", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}

		/// <summary>
		/// Gets or sets the value for the CustomerUuid field.
		/// When serialized, the SerializedCustomerUuid field is referenced.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid CustomerUuid
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = Validator.ValidateAndReturn<SensorStatistics, Guid>(this, "customer_uuid", value, false);
		}

		/// <summary>
		/// Gets or sets the serialized value for the CustomerUuid field.
		/// </summary>
		[ProtoBuf.ProtoMember(2, Name = "customer_uuid")]
		[Alias("customer_uuid", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<string>();
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}

		/// <summary>
		/// Gets or sets the value for the Count field.
		/// </summary>
		[ProtoBuf.ProtoMember(3, Name = "count")]
		[Alias("count", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("count")]
		[System.Text.Json.Serialization.JsonPropertyName("count")]
		public int Count
		{
			get => _CountField;
			set => _CountField = Validator.ValidateAndReturn<SensorStatistics, int>(this, "count", value, false);
		}

		/// <summary>
		/// Gets the error map of the current object, if validation was called and there were errors.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		/// Compares a left and right and returns the equality.
		/// </summary>
		public static bool operator ==(SensorStatistics left, SensorStatistics right)
		{
			return object.Equals(left, right);
		}

		/// <summary>
		/// Compares a left and right and returns the inequality.
		/// </summary>
		public static bool operator !=(SensorStatistics left, SensorStatistics right)
		{
			return !(object.Equals(left, right));
		}

		/// <summary>
		/// Compares the object's unique keys.
		/// </summary>
		/// <param name="other">Other object for comparison</param>
		/// <returns>True if the object's unique keys are equal, otherwise false</returns>
		public bool Equals(SensorStatistics other)
		{
			return other != null &&
				GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		/// <summary>
		/// Compares the object's unique keys.
		/// </summary>
		/// <param name="obj">Other object for comparison</param>
		/// <returns>True if the object's unique keys are equal, otherwise false</returns>
		public override bool Equals(object obj)
		{
			return Equals(obj as SensorStatistics);
		}

		/// <summary>
		/// Returns the hash code of the object's unique keys.
		/// </summary>
		/// <returns>Hash code</returns>
		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		/// <summary>
		/// Validates the current object and return an error map.
		/// </summary>
		/// <param name="groupName">Name of the group.</param>
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap<SensorStatistics>(this, null, groupName);
		}

		private object GetUniqueKeys()
		{
			return new { TenantUuid, CustomerUuid, Count };
		}

		#pragma warning disable CS8321
		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = value.TenantUuid;
			CustomerUuid = value.CustomerUuid;
			Count = value.Count;
		}
		#pragma warning restore CS8321
	} // class SensorStatistics

	#endregion // Records
}
