using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Immutable;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using ProtoBuf;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("device_ns.product", SchemaUri = "avro://device_ns/product")]
	[ProtoContract(Name = "DeviceProduct", Origin = "device_ns.product.proto", UseProtoMembersOnly = true)]
	public sealed class Product : IComparable<Product>, IEquatable<Product>, IDeviceEntity, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
	{
		private Guid _UuidField;
		private int _VersionField;
		private SupportedProductComplianceStatus _ComplianceStatusField;
		private ProductJob? _JobField;

		[JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public Guid Uuid
		{
			get => this._UuidField;
			set => this._UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
		}

		[Alias("uuid", IsNullable = false)]
		[ProtoMember(1, Name = "uuid", IsRequired = false)]
		[JsonProperty("uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
		public string SerializedUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
			set => Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
		}

		[Alias("version", IsNullable = false)]
		[ProtoMember(2, Name = "version", IsRequired = false)]
		[JsonProperty("version")]
		[global::System.Text.Json.Serialization.JsonPropertyName("version")]
		public int Version
		{
			get => this._VersionField;
			set => this._VersionField = Validator.ValidateAndReturn(this, "version", value, false);
		}

		[Alias("compliance_status", IsNullable = false)]
		[ProtoMember(3, Name = "compliance_status", IsRequired = false)]
		[JsonProperty("compliance_status")]
		[global::System.Text.Json.Serialization.JsonPropertyName("compliance_status")]
		public SupportedProductComplianceStatus ComplianceStatus
		{
			get => this._ComplianceStatusField;
			set => this._ComplianceStatusField = Validator.ValidateAndReturn(this, "compliance_status", value, false);
		}

		[Alias("job", IsNullable = true)]
		[ProtoMember(4, Name = "job", IsRequired = false)]
		[JsonProperty("job")]
		[global::System.Text.Json.Serialization.JsonPropertyName("job")]
		public ProductJob? Job
		{
			get => this._JobField;
			set => this._JobField = Validator.ValidateAndReturn(this, "job", value, true);
		}

		/// <summary>
		/// A set of error messages pertaining to object validation.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(Product left, Product right) => Equals(left, right);

		public static bool operator !=(Product left, Product right) => !Equals(left, right);

		public int CompareTo(Product? other)
		{
			if (other == null)
			{
				return 1;
			}
			int sort = 0;
			sort = this.Uuid.CompareTo(other.Uuid);
			if (sort != 0)
			{
				return sort;
			}
			sort = this.Version.CompareTo(other.Version);
			if (sort != 0)
			{
				return sort;
			}
			return 0;
		}

		public bool Equals(Product? other)
		{
			return other is not null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object? obj)
		{
			return Equals(obj as Product);
		}

		public override int GetHashCode()
		{
			return this.GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object>? IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap(this, null, groupName);

		private object GetUniqueKeys() => new 
		{ 
			Uuid,
			Version,
		};

		private void SetUniqueKeys(object value)
		{
			this.Uuid = ((dynamic)value).Uuid;
			this.Version = ((dynamic)value).Version;
		}
	}
}
