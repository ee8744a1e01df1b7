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
	/// An os update has been deleted.
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="UemOsUpdateDelete", Origin="uem.os_update_delete.proto")]
	[Alias("uem.os_update_delete", SchemaUri="avro://uem/os_update_delete")]
	public sealed class OsUpdateDelete : IEquatable<OsUpdateDelete>, IEvent, IOsUpdateEvent, IValidatable, IValidatableInternal
	{
		private Guid _TenantUuidField;

		private string _UpdateIdentifierField;

		private long _SequenceNumberField;

		private Guid? _CustomerUuidField;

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
		/// Gets or sets the identifier of the update.
		/// </summary>
		[Alias("update_identifier", IsNullable=false)]
		[ global::ProtoBuf.ProtoMemberAttribute(2, Name="update_identifier")]
		[JsonPropertyAttribute("update_identifier")]
		[JsonPropertyName("update_identifier")]
		public string UpdateIdentifier
		{
			get
			{
				return this._UpdateIdentifierField;
			}
			set
			{
				this._UpdateIdentifierField = Validator.ValidateAndReturn(this, "update_identifier", value);
			}
		}

		/// <summary>
		/// Gets or sets a per tenant sequence number that is required to keep the order between different events.
		/// </summary>
		[ global::ProtoBuf.ProtoMemberAttribute(3, Name="sequence_number")]
		[Alias("sequence_number", IsNullable=false)]
		[JsonPropertyAttribute("sequence_number")]
		[JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get
			{
				return this._SequenceNumberField;
			}
			set
			{
				this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value);
			}
		}

		/// <summary>
		/// Gets or sets the customer's ID.
		/// </summary>
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		public Guid? CustomerUuid
		{
			get
			{
				return this._CustomerUuidField;
			}
			set
			{
				this._CustomerUuidField = Validator.ValidateAndReturn<OsUpdateDelete, Guid?>(this, "customer_uuid", value, true);
			}
		}

		/// <inheritdoc cref="this.CustomerUuid"/>
		[Alias("customer_uuid", IsNullable = true)]
		[ global::ProtoBuf.NullWrappedValueAttribute]
		[ global::ProtoBuf.ProtoMemberAttribute(4, Name="customer_uuid")]
		[JsonPropertyAttribute("customer_uuid")]
		[JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
			}

			set
			{
				this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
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
				this.UpdateIdentifier,
				this.SequenceNumber,
				this.CustomerUuid
			};
		}

		public bool Equals(OsUpdateDelete other)
		{
			return other?.GetUniqueKeys().Equals(this.GetUniqueKeys()) == true;
		}

		public override bool Equals(object obj) => this.Equals(obj as OsUpdateDelete);

		public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

		public static bool operator ==(OsUpdateDelete left, OsUpdateDelete right) =>
		    object.Equals(left, right);

		public static bool operator !=(OsUpdateDelete left, OsUpdateDelete right) =>
		    !object.Equals(left, right);

		private void SetUniqueKeys(dynamic value)
		{
			this.TenantUuid = value.TenantUuid;
			this.UpdateIdentifier = value.UpdateIdentifier;
			this.SequenceNumber = value.SequenceNumber;
			this.CustomerUuid = value.CustomerUuid;
		}
	}
}
