/*
 * Holds an entity whose stored properties are each routed through Validator.ValidateAndReturn when
 * set, with the returned value kept in the backing field. Identity rests on Uuid alone: Equals,
 * GetHashCode and CompareTo look only at it, so other fields may differ between equal instances.
 * Uuid is hidden from JSON and travels as the string SerializedUuid. ResourceMatchHash is
 * recomputed from PersistentIdentifier and StoreId on every read rather than stored.
 */
#pragma warning disable 1591

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	using global::System;
	using global::System.Collections;
	using global::System.Collections.Concurrent;
	using global::System.Collections.Generic;
	using global::System.Collections.Immutable;
	using global::System.ComponentModel;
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
	[Alias("device_ns.book", SchemaUri = "avro://device_ns/book")]
	[ProtoContract(Name = "DeviceBook", Origin = "device_ns.book.proto",
		UseProtoMembersOnly = true)]
	public sealed class Book
		: IComparable<Book>, IEquatable<Book>, IDeviceEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
	{
		private string? _PersistentIdentifierField;
		private Guid _UuidField;
		private string? _StoreIdField;
		private bool _IsManagedField;
		private string? _NameField;
		private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedBookType _TypeField;
		private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedInternalBookFileType? _FileTypeField;
		private SupportedBookStatus _StatusField;

		/// <summary>Field {ResourceMatchHash} is computed from persistentIdentifier, storeId</summary>
		[Alias("resource_match_hash", IsNullable = false)]
		[ProtoMember(1, Name = "resource_match_hash")]
		[JsonProperty("resource_match_hash")]
		[JsonPropertyName("resource_match_hash")]
		public byte[] ResourceMatchHash
		{
			// The hash is recomputed on each get from the current PersistentIdentifier and
			// StoreId, so it tracks their latest values; the private empty setter discards any
			// value assigned to it.
			get => ComputedValue.Sha256Bytes(PersistentIdentifier, StoreId);
			private set {}
		}

		[Alias("persistent_identifier", IsNullable = true)]
		[ProtoMember(2, Name = "persistent_identifier"), NullWrappedValue]
		[JsonProperty("persistent_identifier")]
		[JsonPropertyName("persistent_identifier")]
		public string? PersistentIdentifier
		{
			get => _PersistentIdentifierField;
			set => _PersistentIdentifierField = Validator.ValidateAndReturn(this, "persistent_identifier", value, isNullable: true);
		}

		/// <summary>Field {Uuid} is defined as the Unique.</summary>
		[Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public Guid Uuid
		{
			get => _UuidField;
			// Validated under the name "uuid", the same name SerializedUuid carries in its Alias,
			// ProtoMember and JSON attributes.
			set => _UuidField = Validator.ValidateAndReturn(this, "uuid", value, isNullable: false);
		}

		[Alias("uuid", IsNullable = false)]
		[ProtoMember(3, Name = "uuid")]
		[JsonProperty("uuid")]
		[JsonPropertyName("uuid")]
		public string? SerializedUuid
		{
			// Serialized form of Uuid: the Guid is converted to a string, falling back to
			// DefaultValue.For<string>() when the converter yields null.
			get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>()!;
			// Assigning this string writes through the Uuid setter and its validation; an input
			// for which the converter returns null becomes DefaultValue.For<Guid>().
			set => Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}

		[Alias("store_id", IsNullable = true)]
		[ProtoMember(4, Name = "store_id"), NullWrappedValue]
		[JsonProperty("store_id")]
		[JsonPropertyName("store_id")]
		public string? StoreId
		{
			get => _StoreIdField;
			set => _StoreIdField = Validator.ValidateAndReturn(this, "store_id", value, isNullable: true);
		}

		[Alias("is_managed", IsNullable = false)]
		[ProtoMember(5, Name = "is_managed")]
		[JsonProperty("is_managed")]
		[JsonPropertyName("is_managed")]
		public bool IsManaged
		{
			get => _IsManagedField;
			set => _IsManagedField = Validator.ValidateAndReturn(this, "is_managed", value, isNullable: false);
		}

		[Alias("name", IsNullable = false)]
		[ProtoMember(6, Name = "name")]
		[JsonProperty("name")]
		[JsonPropertyName("name")]
		public string? Name
		{
			get => _NameField;
			set => _NameField = Validator.ValidateAndReturn(this, "name", value, isNullable: false);
		}

		[Alias("type", IsNullable = false)]
		[ProtoMember(7, Name = "type")]
		[JsonProperty("type")]
		[JsonPropertyName("type")]
		public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedBookType Type
		{
			get => _TypeField;
			set => _TypeField = Validator.ValidateAndReturn(this, "type", value, isNullable: false);
		}

		[Alias("file_type", IsNullable = true)]
		[ProtoMember(8, Name = "file_type")]
		[JsonProperty("file_type")]
		[JsonPropertyName("file_type")]
		public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedInternalBookFileType? FileType
		{
			get => _FileTypeField;
			set => _FileTypeField = Validator.ValidateAndReturn(this, "file_type", value, isNullable: true);
		}

		[Alias("status", IsNullable = false)]
		[ProtoMember(9, Name = "status")]
		[JsonProperty("status")]
		[JsonPropertyName("status")]
		public SupportedBookStatus Status
		{
			get => _StatusField;
			set => _StatusField = Validator.ValidateAndReturn(this, "status", value, isNullable: false);
		}

		/// <summary>
		/// Per-instance dictionary exposed only through the explicit IValidatableInternal
		/// interface.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		#region IComparable<Book> Members

		public static bool operator == (Book? left, Book? right) => object.Equals(left, right);
		public static bool operator != (Book? left, Book? right) => !object.Equals(left, right);
		public int CompareTo(Book other)
		{
			// A null other sorts this instance after it, so comparing any Book to null yields 1.
			if (other == null) { return 1; }
			int ret = default!;

			// Only Uuid is compared, the same key Equals and GetHashCode use, so for non-null
			// operands CompareTo returns 0 exactly when Equals is true.
			ret = this.Uuid.CompareTo(other.Uuid);
			if (ret != 0) { return ret; }

			return 0;
		}

		#endregion

		#region IEquatable<Book> Members

		/// <summary>
		/// For example, two Books with the same Uuid but Names "a" and "b" are equal, because the
		/// anonymous key holds Uuid only.
		/// </summary>
		public bool Equals(Book? other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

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

		public override bool Equals(object? obj) => Equals(obj as Book);
		/// <summary>
		/// The hash depends only on Uuid, so reassigning Uuid or SerializedUuid on an instance held
		/// in a hash-based collection breaks lookups.
		/// </summary>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		#endregion

		#region Unique Keys Support

		private object GetUniqueKeys()
		{
			return new
			{
				Uuid
			};
		}
		private void SetUniqueKeys(object value)
		{
			// Reads Uuid from any object with that member through dynamic binding and assigns it
			// through the validating setter; a missing member throws at run time.
			Uuid = ((dynamic)value).Uuid;
		}
		#endregion
		//- end of profile .BaseDeviceEntity
	}
}
#pragma warning restore
