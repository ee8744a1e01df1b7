/*
 * Holds one device's power and battery readings as a record that protobuf, Newtonsoft.Json and
 * System.Text.Json serialize under snake_case names. Every property setter passes the incoming
 * value, the instance and the field's schema name through Validator.ValidateAndReturn, and stores
 * whatever that call returns. The manufacture date is stored as a DateTimeOffset? but reaches
 * serializers only through a string property that converts it to and from an ISO 8601 date-only
 * form. Equality and hashing use a tuple of all fourteen property values, so two instances with
 * the same readings are equal. Validate hands the instance to Validator.ConvertErrorMap to build
 * an immutable error dictionary.
 */
#pragma warning disable 1591

#region Designer generated code
using Avro;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs {
	/// <summary>
	/// UseProtoMembersOnly limits protobuf to members carrying ProtoMember, so
	/// BatteryManufacturedDate is left out and its value travels only through the string property
	/// at tag 6.
	/// </summary>
	[Alias("device_ns.power", SchemaUri = "avro://device_ns/power")]
	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Origin = "device_ns.power.proto", Name = "DevicePower")]
	public sealed class Power : IDeviceEntity, IEntity, global::System.IEquatable<Power>, IValidatable, IValidatableInternal {
		#region Backing Fields
		/// <summary>
		/// default! only silences nullable warnings; the two non-nullable floats start at 0. Apart
		/// from these initializers, the fields are written only by the property setters after
		/// validation.
		/// </summary>
		private float _BatteryHealthPercentageField = default!;
		private float _BatteryLifePercentageField = default!;
		private SupportedPowerAcLineStatus? _AcLineStatusField = default!;
		private int? _BatteryChargeCycleField = default!;
		private SupportedPowerBatteryHealth? _BatteryHealthField = default!;
		private DateTimeOffset? _BatteryManufacturedDateField = default!;
		private string? _BatteryPartNumberField = default!;
		private string? _BatterySerialNumberField = default!;
		private int? _FullChargeCapacityField = default!;
		private int? _DesignCapacityField = default!;
		private float? _BatteryVoltageField = default!;
		private float? _BatteryCurrentField = default!;
		private int? _RemainingCapacityField = default!;
		private float? _SensorBatteryVoltageField = default!;
		#endregion Backing Fields
		#region Properties
		/// <summary>
		/// The ProtoMember numbers 1 to 14 are the protobuf wire identity of each field;
		/// renumbering one stops existing encoded data from mapping back onto the right property.
		/// </summary>
		[Alias("battery_health_percentage", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(1, Name = "battery_health_percentage")]
		[JsonProperty("battery_health_percentage")]
		[global::System.Text.Json.Serialization.JsonPropertyName("battery_health_percentage")]
		public float BatteryHealthPercentage {
			get => _BatteryHealthPercentageField;
			// IsNullable is false here because the property type cannot hold null. Passing this
			// lets the validator act on the instance that owns the value.
			set => _BatteryHealthPercentageField = Validator.ValidateAndReturn(this, "battery_health_percentage", value, isNullable: false);
		}
		[Alias("battery_life_percentage", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(2, Name = "battery_life_percentage")]
		[JsonProperty("battery_life_percentage")]
		[global::System.Text.Json.Serialization.JsonPropertyName("battery_life_percentage")]
		public float BatteryLifePercentage {
			get => _BatteryLifePercentageField;
			set => _BatteryLifePercentageField = Validator.ValidateAndReturn(this, "battery_life_percentage", value, isNullable: false);
		}
		[Alias("ac_line_status", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(3, Name = "ac_line_status")]
		[JsonProperty("ac_line_status")]
		[global::System.Text.Json.Serialization.JsonPropertyName("ac_line_status")]
		public SupportedPowerAcLineStatus? AcLineStatus {
			get => _AcLineStatusField;
			set => _AcLineStatusField = Validator.ValidateAndReturn(this, "ac_line_status", value, isNullable: true);
		}
		[Alias("battery_charge_cycle", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(4, Name = "battery_charge_cycle"), NullWrappedValue]
		[JsonProperty("battery_charge_cycle")]
		[global::System.Text.Json.Serialization.JsonPropertyName("battery_charge_cycle")]
		public int? BatteryChargeCycle {
			get => _BatteryChargeCycleField;
			set => _BatteryChargeCycleField = Validator.ValidateAndReturn(this, "battery_charge_cycle", value, isNullable: true);
		}
		[Alias("battery_health", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(5, Name = "battery_health")]
		[JsonProperty("battery_health")]
		[global::System.Text.Json.Serialization.JsonPropertyName("battery_health")]
		public SupportedPowerBatteryHealth? BatteryHealth {
			get => _BatteryHealthField;
			set => _BatteryHealthField = Validator.ValidateAndReturn(this, "battery_health", value, isNullable: true);
		}
		/// <summary>
		/// Both JSON serializers ignore this property, and it has no ProtoMember, so code reads and
		/// writes the date here while wire formats use SerializedBatteryManufacturedDate.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public DateTimeOffset? BatteryManufacturedDate {
			get => _BatteryManufacturedDateField;
			// The validator key matches the alias of the string property below, so a date problem
			// is reported under one name whichever property set it.
			set => _BatteryManufacturedDateField = Validator.ValidateAndReturn(this, "battery_manufactured_date", value, isNullable: true);
		}
		#pragma warning disable 1591 // Missing XML comment for publicly visible type or member
		[Alias("battery_manufactured_date", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(6, Name = "battery_manufactured_date"), NullWrappedValue]
		[JsonProperty("battery_manufactured_date")]
		[global::System.Text.Json.Serialization.JsonPropertyName("battery_manufactured_date")]
		#pragma warning restore 1591 // Missing XML comment for publicly visible type or member
		public string SerializedBatteryManufacturedDate {
			// Reading converts the current DateTimeOffset? each time, so the string is never
			// stored. Assigning parses the text and then goes through the BatteryManufacturedDate
			// setter, so validation runs once, on the parsed date.
			get => ConvertLogicalType.ToSerializedIso8601DateOnly(BatteryManufacturedDate);
			set => BatteryManufacturedDate = ConvertLogicalType.FromSerializedIso8601DateOnly(value);
		}
		[Alias("battery_part_number", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(7, Name = "battery_part_number"), NullWrappedValue]
		[JsonProperty("battery_part_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("battery_part_number")]
		public string? BatteryPartNumber {
			get => _BatteryPartNumberField;
			set => _BatteryPartNumberField = Validator.ValidateAndReturn(this, "battery_part_number", value, isNullable: true);
		}
		[Alias("battery_serial_number", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(8, Name = "battery_serial_number"), NullWrappedValue]
		[JsonProperty("battery_serial_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("battery_serial_number")]
		public string? BatterySerialNumber {
			get => _BatterySerialNumberField;
			set => _BatterySerialNumberField = Validator.ValidateAndReturn(this, "battery_serial_number", value, isNullable: true);
		}
		[Alias("full_charge_capacity", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(9, Name = "full_charge_capacity"), NullWrappedValue]
		[JsonProperty("full_charge_capacity")]
		[global::System.Text.Json.Serialization.JsonPropertyName("full_charge_capacity")]
		public int? FullChargeCapacity {
			get => _FullChargeCapacityField;
			set => _FullChargeCapacityField = Validator.ValidateAndReturn(this, "full_charge_capacity", value, isNullable: true);
		}
		[Alias("design_capacity", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(10, Name = "design_capacity"), NullWrappedValue]
		[JsonProperty("design_capacity")]
		[global::System.Text.Json.Serialization.JsonPropertyName("design_capacity")]
		public int? DesignCapacity {
			get => _DesignCapacityField;
			set => _DesignCapacityField = Validator.ValidateAndReturn(this, "design_capacity", value, isNullable: true);
		}
		[Alias("battery_voltage", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(11, Name = "battery_voltage"), NullWrappedValue]
		[JsonProperty("battery_voltage")]
		[global::System.Text.Json.Serialization.JsonPropertyName("battery_voltage")]
		public float? BatteryVoltage {
			get => _BatteryVoltageField;
			set => _BatteryVoltageField = Validator.ValidateAndReturn(this, "battery_voltage", value, isNullable: true);
		}
		[Alias("battery_current", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(12, Name = "battery_current"), NullWrappedValue]
		[JsonProperty("battery_current")]
		[global::System.Text.Json.Serialization.JsonPropertyName("battery_current")]
		public float? BatteryCurrent {
			get => _BatteryCurrentField;
			set => _BatteryCurrentField = Validator.ValidateAndReturn(this, "battery_current", value, isNullable: true);
		}
		[Alias("remaining_capacity", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(13, Name = "remaining_capacity"), NullWrappedValue]
		[JsonProperty("remaining_capacity")]
		[global::System.Text.Json.Serialization.JsonPropertyName("remaining_capacity")]
		public int? RemainingCapacity {
			get => _RemainingCapacityField;
			set => _RemainingCapacityField = Validator.ValidateAndReturn(this, "remaining_capacity", value, isNullable: true);
		}
		[Alias("sensor_battery_voltage", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(14, Name = "sensor_battery_voltage"), NullWrappedValue]
		[JsonProperty("sensor_battery_voltage")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sensor_battery_voltage")]
		public float? SensorBatteryVoltage {
			get => _SensorBatteryVoltageField;
			set => _SensorBatteryVoltageField = Validator.ValidateAndReturn(this, "sensor_battery_voltage", value, isNullable: true);
		}
		#endregion Properties
		/// <summary>
		/// An explicit interface implementation keeps this dictionary off the public surface. Each
		/// instance gets its own dictionary at construction, and it takes no part in equality or
		/// hashing.
		/// </summary>
		IDictionary<string, object?> IValidatableInternal.ErrorMap {
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object?>();
		#region Equatable
		/// <summary>
		/// The static object.Equals returns true when both operands are null and false when only
		/// one is; otherwise it calls the virtual Equals below.
		/// </summary>
		public static bool operator ==(Power left, Power right) => Equals(left, right);
		public static bool operator !=(Power left, Power right) => !Equals(left, right);
		/// <summary>
		/// Both sides compare boxed tuples element by element with default comparers. Strings match
		/// by exact ordinal content, nullable values match when both are null, and float.Equals
		/// treats NaN as equal to NaN.
		/// </summary>
		public bool Equals(Power? other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object? obj) => Equals(obj as Power);
		/// <summary>
		/// The hash comes from the same tuple as Equals, so equal instances hash alike. Changing
		/// any property changes the hash, so an instance already used as a dictionary or set key
		/// cannot be found after it is mutated.
		/// </summary>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		#endregion Equatable
		/// <summary>
		/// groupName is passed through unchanged, and the second argument is left null.
		/// </summary>
		IImmutableDictionary<string, object?> IValidatable.Validate(string? groupName)
		=> Validator.ConvertErrorMap<Power>(this, null, groupName);
		/// <summary>
		/// With fourteen elements the ValueTuple nests its tail in a TRest tuple, but equality and
		/// hashing still cover every element. The DateTimeOffset? property is included, not its
		/// string form.
		/// </summary>
		private object GetUniqueKeys()
		=> (BatteryHealthPercentage, BatteryLifePercentage, AcLineStatus, BatteryChargeCycle, BatteryHealth, BatteryManufacturedDate, BatteryPartNumber, BatterySerialNumber, FullChargeCapacity, DesignCapacity, BatteryVoltage, BatteryCurrent, RemainingCapacity, SensorBatteryVoltage);
		/// <summary>
		/// Each assignment goes through the public setter, so every copied value is validated
		/// again. Member lookup on a dynamic argument is bound at runtime, so a source object that
		/// lacks one of these members throws at the line that reads it.
		/// </summary>
		private void SetUniqueKeys(dynamic value)
		{
			BatteryHealthPercentage = value.BatteryHealthPercentage;
			BatteryLifePercentage = value.BatteryLifePercentage;
			AcLineStatus = value.AcLineStatus;
			BatteryChargeCycle = value.BatteryChargeCycle;
			BatteryHealth = value.BatteryHealth;
			// The source's BatteryManufacturedDate must convert to DateTimeOffset?; a string value
			// does not bind here.
			BatteryManufacturedDate = value.BatteryManufacturedDate;
			BatteryPartNumber = value.BatteryPartNumber;
			BatterySerialNumber = value.BatterySerialNumber;
			FullChargeCapacity = value.FullChargeCapacity;
			DesignCapacity = value.DesignCapacity;
			BatteryVoltage = value.BatteryVoltage;
			BatteryCurrent = value.BatteryCurrent;
			RemainingCapacity = value.RemainingCapacity;
			SensorBatteryVoltage = value.SensorBatteryVoltage;
		}
	}
}
#endregion
#pragma warning restore 1591
