/*
 * Holds a version string and two optional flags as an entity serialized under the same snake_case
 * names for Avro, protobuf, Newtonsoft and System.Text.Json. Each property setter passes the
 * incoming value through Validator.ValidateAndReturn and stores whatever that call returns.
 * Validate hands the whole instance to Validator.ConvertErrorMap. Equality and hashing both build
 * an anonymous object from all three properties, so two instances with identical values compare
 * equal.
 */
#pragma warning disable 1591

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	using global::System;
	using global::System.Collections;
	using global::System.Collections.Concurrent;
	using global::System.Collections.Generic;
	using global::System.Collections.Immutable;
	using global::System.Runtime.ExceptionServices;
	using global::System.Runtime.CompilerServices;

#nullable enable annotations

	using global::System.Text.Json.Serialization;
	using global::Avro;
	using global::Avro.IO;
	using Microsoft.Extensions.ObjectPool;
	using Newtonsoft.Json;
	using ProtoBuf;
	using ProtoBuf.Meta;
	using LanvaRen.UEM.Messaging;

	//- end of file prelude

	//- start of profile .BaseDeviceEntity

	[global::System.CodeDom.Compiler.GeneratedCode(
		"LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("device_ns.bios", SchemaUri = "avro://device_ns/bios")]
	[ProtoContract(Name = "DeviceBios", Origin = "device_ns.bios.proto",
		UseProtoMembersOnly = true)]
	public sealed class Bios
		: IEquatable<Bios>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
	{
		private string? _VersionField;
		private bool? _HasTpmChipField;
		private bool? _IsTrustedExecutionEnabledField;

		[Alias("version", IsNullable = false)]
		[ProtoMember(1, Name = "version")]
		[JsonProperty("version")]
		[JsonPropertyName("version")]
		public string? Version
		{
			get => _VersionField;
			// The validator is told this value is not nullable even though the C# type allows
			// null, and the field keeps the return value of ValidateAndReturn rather than the raw
			// argument.
			set => _VersionField = Validator.ValidateAndReturn(this, "version", value, isNullable: false);
		}

		[Alias("has_tpm_chip", IsNullable = true)]
		[ProtoMember(2, Name = "has_tpm_chip"), NullWrappedValue]
		[JsonProperty("has_tpm_chip")]
		[JsonPropertyName("has_tpm_chip")]
		public bool? HasTpmChip
		{
			get => _HasTpmChipField;
			set => _HasTpmChipField = Validator.ValidateAndReturn(this, "has_tpm_chip", value, isNullable: true);
		}

		[Alias("is_trusted_execution_enabled", IsNullable = true)]
		[ProtoMember(3, Name = "is_trusted_execution_enabled"), NullWrappedValue]
		[JsonProperty("is_trusted_execution_enabled")]
		[JsonPropertyName("is_trusted_execution_enabled")]
		public bool? IsTrustedExecutionEnabled
		{
			get => _IsTrustedExecutionEnabledField;
			set => _IsTrustedExecutionEnabledField = Validator.ValidateAndReturn(this, "is_trusted_execution_enabled", value, isNullable: true);
		}

		/// <summary>
		/// Per-instance dictionary reachable only through the explicit IValidatableInternal
		/// interface, so it is not part of the public surface.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		#region IEquatable<Bios> Members

		public static bool operator == (Bios? left, Bios? right) => object.Equals(left, right);
		public static bool operator != (Bios? left, Bios? right) => !object.Equals(left, right);
		/// <summary>
		/// The other != null test uses the overloaded operator, which calls object.Equals(other,
		/// null) and so cannot recurse back here for a null argument; the anonymous-type Equals
		/// then compares the three properties by value.
		/// </summary>
		public bool Equals(Bios? other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

		#endregion

		//- start of methods .BaseDeviceEntity

		#region IValidatable Members

		/// <inheritdoc />
		IImmutableDictionary<string, object> IValidatable.Validate(string? groupName) =>
			Validator.ConvertErrorMap(this, key: null, groupName: groupName);

		#endregion

		#region additional constructors for records
		#endregion
		#region additional static members and factories for records
		#endregion

		#region Equals and GetHashCode implementation

		public override bool Equals(object? obj) => Equals(obj as Bios);
		/// <summary>
		/// The hash comes from mutable properties, so changing any of them after the instance is
		/// used as a hash set member or dictionary key makes it unfindable.
		/// </summary>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		#endregion

		#region Unique Keys Support

		private object GetUniqueKeys()
		{
			return new
			{
				Version,
				HasTpmChip,
				IsTrustedExecutionEnabled
			};
		}
		private void SetUniqueKeys(object value)
		{
			// Dynamic binding lets any object exposing these three property names supply the keys;
			// a missing member throws at run time, and each assignment runs through the validating
			// setter.
			Version = ((dynamic)value).Version;
			HasTpmChip = ((dynamic)value).HasTpmChip;
			IsTrustedExecutionEnabled = ((dynamic)value).IsTrustedExecutionEnabled;
		}
		#endregion
		//- end of profile .BaseDeviceEntity
	}
}
#pragma warning restore
