/*
 * Describes an OS update that carries at most one platform-specific container (Windows, Android or
 * Apple), with shared name, device type, version and restart flag. It has no stored identity:
 * `Uuid` is recomputed on every read from the platform update identifiers. Equality, hashing and
 * ordering all derive from those same identifiers, so changing an identifier changes how the
 * object compares. Property setters pass values through `Validator.ValidateAndReturn`, and the
 * static constructor registers a cross-field rule that `Validate` reports alongside them.
 */
#region ReSharper disable InconsistentNaming

#pragma warning disable 0162, 0219

// ReSharper disable RedundantAttributeUsageProperty
// ReSharper disable RedundantNameQualifier
// ReSharper disable RedundantUsingDirective
// ReSharper disable RedundantTypeArgumentsOfMethod
// ReSharper disable RedundantCast
// ReSharper disable TooWideLocalVariableScope
// ReSharper disable ReplaceWithSingleAssignment

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	using global::Avro;
	using global::Avro.Specific;
	using global::System;
	using global::System.Collections.Concurrent;
	using global::System.Collections.Generic;
	using global::System.Collections.Immutable;
	using global::System.ComponentModel;
	using global::System.Linq;
	using global::System.Runtime.CompilerServices;
	using global::System.Text.Json.Serialization;

	[Alias("device_ns.os_update", SchemaUri = "avro://device_ns/os_update")]
	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(Name = "DeviceOsUpdate", Origin = "device_ns.os_update.proto", UseProtoMembersOnly = true)]
	public sealed class OsUpdate : global::System.IComparable<OsUpdate>, global::System.IEquatable<OsUpdate>, IDeviceEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
	{
		/// <summary>
		/// Operating system update display name.
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private string _NameField;
		/// <summary>
		/// Supported device platform types.
		/// </summary>
		// Required: "true".
		// Nullable: "false".
		private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField;
		/// <summary>
		/// A container that holds metadata for available OS updates in
		/// Windows.
		/// </summary>
		// Required: "false".
		// Nullable: "true".
		private OsUpdateWindows _WindowsField;
		/// <summary>
		/// Value indicating whether the OS update requires a device restart.
		/// </summary>
		// Required: "false".
		// Nullable: "true".
		private global::System.Nullable<bool> _RestartRequiredField;
		/// <summary>
		/// Version number of the OS update as specified by the OEM.
		///
		/// This is tied to each OEM and not a UEM-provided version value.
		/// </summary>
		// Required: "false".
		// Nullable: "true".
		private string _VersionField;
		/// <summary>
		/// A container that holds metadata for available OS updates in
		/// Android.
		/// </summary>
		// Required: "false".
		// Nullable: "true".
		private OsUpdateAndroid _AndroidField;
		/// <summary>
		/// A container that holds metadata for available OS updates in
		/// Apple platforms.
		/// </summary>
		// Required: "false".
		// Nullable: "true".
		private OsUpdateApple _AppleField;

		/// <summary>
		/// Computed on each read by passing all three platform update identifiers, nulls included,
		/// to `ComputedValue.Md5Guid`. Editing `UpdateIdentifier` on a nested container therefore
		/// changes this value.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonIgnore]
		[global::Newtonsoft.Json.JsonIgnore]
		public global::System.Guid Uuid => ComputedValue.Md5Guid(Windows?.UpdateIdentifier, Android?.UpdateIdentifier, Apple?.UpdateIdentifier);

		/// <summary>
		/// Serialized form of the computed `Uuid`, exposed as proto member 1 and JSON "uuid".
		/// </summary>
		[Alias("uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name = "uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
		[global::Newtonsoft.Json.JsonProperty("uuid")]
		public string SerializedUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
			// Deserializers may call this setter, but it discards the incoming text. After a round
			// trip the uuid is always re-derived from the platform identifiers.
			private set { /* Never set explicitly. */ }
		}

		[Alias("name", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "name")]
		[global::System.Text.Json.Serialization.JsonPropertyName("name")]
		[global::Newtonsoft.Json.JsonProperty("name")]
		public string Name
		{
			get => _NameField;
			// The final argument is false here, matching the non-nullable "name" alias. Optional
			// members below pass true.
			set => _NameField = Validator.ValidateAndReturn(this, "name", value, false);
		}

		[Alias("device_type", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name = "device_type")]
		[global::System.Text.Json.Serialization.JsonPropertyName("device_type")]
		[global::Newtonsoft.Json.JsonProperty("device_type")]
		public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType
		{
			get => _DeviceTypeField;
			set => _DeviceTypeField = Validator.ValidateAndReturn(this, "device_type", value, false);
		}

		[Alias("windows", IsNullable = true)]
		[ProtoBuf.ProtoMember(4, Name = "windows")]
		[global::System.Text.Json.Serialization.JsonPropertyName("windows")]
		[global::Newtonsoft.Json.JsonProperty("windows")]
		public OsUpdateWindows Windows
		{
			get => _WindowsField;
			// The one-platform rule is not enforced here. A second container can still be
			// assigned, and the conflict only appears when the object is validated.
			set => _WindowsField = Validator.ValidateAndReturn(this, "windows", value, true);
		}

		[Alias("restart_required", IsNullable = true)]
		[ProtoBuf.ProtoMember(5, Name = "restart_required")]
		[ProtoBuf.NullWrappedValue]
		[global::System.Text.Json.Serialization.JsonPropertyName("restart_required")]
		[global::Newtonsoft.Json.JsonProperty("restart_required")]
		public global::System.Nullable<bool> RestartRequired
		{
			get => _RestartRequiredField;
			set => _RestartRequiredField = Validator.ValidateAndReturn(this, "restart_required", value, true);
		}

		[Alias("version", IsNullable = true)]
		[ProtoBuf.ProtoMember(6, Name = "version")]
		[ProtoBuf.NullWrappedValue]
		[global::System.Text.Json.Serialization.JsonPropertyName("version")]
		[global::Newtonsoft.Json.JsonProperty("version")]
		public string Version
		{
			get => _VersionField;
			set => _VersionField = Validator.ValidateAndReturn(this, "version", value, true);
		}

		[Alias("android", IsNullable = true)]
		[ProtoBuf.ProtoMember(7, Name = "android")]
		[global::System.Text.Json.Serialization.JsonPropertyName("android")]
		[global::Newtonsoft.Json.JsonProperty("android")]
		public OsUpdateAndroid Android
		{
			get => _AndroidField;
			set => _AndroidField = Validator.ValidateAndReturn(this, "android", value, true);
		}

		[Alias("apple", IsNullable = true)]
		[ProtoBuf.ProtoMember(8, Name = "apple")]
		[global::System.Text.Json.Serialization.JsonPropertyName("apple")]
		[global::Newtonsoft.Json.JsonProperty("apple")]
		public OsUpdateApple Apple
		{
			get => _AppleField;
			set => _AppleField = Validator.ValidateAndReturn(this, "apple", value, true);
		}

		/// <summary>
		/// Registers the rule once per type, before the first instance or static member of
		/// `OsUpdate` is used.
		/// </summary>
		static OsUpdate()
		{
			// Counts the non-null containers. For example, Windows plus Apple gives 2, which
			// exceeds 1 and produces the message. Zero or one container yields no errors, so an
			// update with no platform data passes this rule.
			Validator.ComplexRuleFor<OsUpdate>(osUpdate => new object[] { osUpdate.Windows, osUpdate.Android, osUpdate.Apple }.Count(p => p != null) > 1 ? new[] { "Only one of windows, android, or apple should be set." } : Array.Empty<string>());
		}

		/// <summary>
		/// Per-instance store of validation errors, reachable only through `IValidatableInternal`.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(OsUpdate left, OsUpdate right)
		{
		    // `object.Equals` returns true when both sides are the same reference or both are
		    // null, and false when only one is null. Otherwise it defers to the virtual `Equals`,
		    // so these operators never throw on null.
		    return object.Equals(left, right);
		}

		public static bool operator !=(OsUpdate left, OsUpdate right)
		{
		    return !object.Equals(left, right);
		}

		/// <summary>
		/// Orders by the computed `Uuid` only. A null argument sorts before this instance.
		/// </summary>
		public int CompareTo(OsUpdate other)
		{
			if (other == null) return 1;
			if (this.Uuid.CompareTo(other.Uuid) is int __cmpUuid && __cmpUuid != 0) return __cmpUuid;
			return 0;
		}

		public bool Equals(OsUpdate other)
		{
			// Anonymous types compare member by member. Two updates whose three identifiers all
			// match are equal even if their names, versions or restart flags differ. Two updates
			// with no containers are also equal, since both key sets are all null.
			return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as OsUpdate);
		}

		public override int GetHashCode()
		{
			// Uses the same key object as `Equals`, so equal instances share a hash code. Mutating
			// an identifier while the object sits in a hash set or dictionary leaves it in the
			// wrong bucket.
			return this.GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			// Returns the errors collected for this instance under `groupName`, including any from
			// the static-constructor rule.
			return Validator.ConvertErrorMap<OsUpdate>(this, default, groupName);
		}

		private object GetUniqueKeys()
		{
			// Member names must match those read in `SetUniqueKeys`, because that method binds
			// them dynamically at run time.
			return new { WindowsUpdateIdentifier = Windows?.UpdateIdentifier, AndroidUpdateIdentifier = Android?.UpdateIdentifier, AppleUpdateIdentifier = Apple?.UpdateIdentifier };
		}

		private void SetUniqueKeys(object value)
		{
			// Each identifier is copied only into a container that already exists. A missing
			// container is not created, so its key from `value` is dropped, and a `value` lacking
			// a member fails at run time with a binder error.
			if (this.Windows != null) this.Windows.UpdateIdentifier = ((dynamic)value).WindowsUpdateIdentifier;
			if (this.Android != null) this.Android.UpdateIdentifier = ((dynamic)value).AndroidUpdateIdentifier;
			if (this.Apple != null) this.Apple.UpdateIdentifier = ((dynamic)value).AppleUpdateIdentifier;
		}
	}
}
#pragma warning restore 0162, 0219
#endregion // ReSharper restore InconsistentNaming
