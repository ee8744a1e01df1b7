namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.Text.Json.Serialization;
	using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;
	using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

	/// <summary>
	/// Statistics of OS Updates per tenant and customer.
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="UemOsUpdateStatistics", Origin="uem.os_update_statistics.proto")]
	[Alias("uem.os_update_statistics", SchemaUri="avro://uem/os_update_statistics")]
	public sealed class OsUpdateStatistics : IEquatable<OsUpdateStatistics>, IEvent, IOsUpdateEvent, IValidatable, IValidatableInternal
	{
		private Guid _TenantUuidField;

		private Guid _CustomerUuidField;

		private int _CountField;

		/// <summary>
		/// Gets or sets the tenant's ID.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		public Guid TenantUuid
		{
			get
			{
				return this._TenantUuidField;
			}
			set
			{
				this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value);
			}
		}

		/// <inheritdoc cref="this.TenantUuid"/>
		[Alias("tenant_uuid", IsNullable=false)]
		[ global::ProtoBuf.ProtoMemberAttribute(1, Name="tenant_uuid")]
		[JsonPropertyAttribute("tenant_uuid")]
		[JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
			}

			set
			{
				this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
			}
		}

		/// <summary>
		/// Gets or sets the customer's ID.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		public Guid CustomerUuid
		{
			get
			{
				return this._CustomerUuidField;
			}
			set
			{
				this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value);
			}
		}

		/// <inheritdoc cref="this.CustomerUuid"/>
		[ global::ProtoBuf.ProtoMemberAttribute(2, Name="customer_uuid")]
		[Alias("customer_uuid", IsNullable=false)]
		[JsonPropertyAttribute("customer_uuid")]
		[JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid) ?? DefaultValue.For<string>();
			}

			set
			{
				this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
			}
		}

		/// <summary>
		/// The number of updates.
		/// </summary>
		[Alias("count", IsNullable=false)]
		[ global::ProtoBuf.ProtoMemberAttribute(3, Name="count")]
		[JsonPropertyAttribute("count")]
		[JsonPropertyName("count")]
		public int Count
		{
			get
			{
				return this._CountField;
			}
			set
			{
				this._CountField = Validator.ValidateAndReturn(this, "count", value);
			}
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this, null, groupName);
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		private object GetUniqueKeys()
		{
			return new
			{
				this.TenantUuid,
				this.CustomerUuid,
				this.Count
			};
		}

		public bool Equals(OsUpdateStatistics other)
		{
			return other?.GetUniqueKeys().Equals(this.GetUniqueKeys()) == true;
		}

		public override bool Equals(object obj) => this.Equals(obj as OsUpdateStatistics);

		public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

		public static bool operator ==(OsUpdateStatistics left, OsUpdateStatistics right) =>
		    object.Equals(left, right);

		public static bool operator !=(OsUpdateStatistics left, OsUpdateStatistics right) =>
		    !object.Equals(left, right);

		private void SetUniqueKeys(dynamic value)
		{
			this.TenantUuid = value.TenantUuid;
			this.CustomerUuid = value.CustomerUuid;
			this.Count = value.Count;
		}
	}
}
