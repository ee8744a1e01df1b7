namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	
	/*
		DSL dependency files
	*/
	using global::Avro;
	using global::Avro.Generic;
	using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
	
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.configuration_update", SchemaUri="avro://uem/configuration_update")]
	[global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "UemConfigurationUpdate", Origin = "uem.configuration_update.proto")]
	public sealed class ConfigurationUpdate : LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, System.IEquatable<ConfigurationUpdate>, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.IConfigurationEvent, IEvent, IValidatable, IValidatableInternal {
		
		private System.Guid _TenantUuidField;
		private System.Guid _OrganizationGroupUuidField;
		private IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;
		private long _SequenceNumberField;
		private System.Guid? _CustomerUuidField;
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid TenantUuid {
			get {
				return this._TenantUuidField;
			}
			set {
				this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
			}
		}
		
		/// <summary>
		/// This property is used by Protocol Buffers, Apache Avro and JSON projections.
		/// </summary>
		[Alias("tenant_uuid", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(1, Name = "tenant_uuid")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("tenant_uuid")]
		public string SerializedTenantUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
			}
			set {
				this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
			}
		}
		
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid OrganizationGroupUuid {
			get {
				return this._OrganizationGroupUuidField;
			}
			set {
				this._OrganizationGroupUuidField = Validator.ValidateAndReturn(this, "organization_group_uuid", value, isNullable: false);
			}
		}
		
		/// <summary>
		/// This property is used by Protocol Buffers, Apache Avro and JSON projections.
		/// </summary>
		[Alias("organization_group_uuid", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(2, Name = "organization_group_uuid")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("organization_group_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("organization_group_uuid")]
		public string SerializedOrganizationGroupUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
			}
			set {
				this.OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
			}
		}
		
		[Alias("changes", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(3, Name = "changes")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("changes")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("changes")]
		public IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes {
			get {
				return this._ChangesField;
			}
			set {
				this._ChangesField = Validator.ValidateAndReturn(this, "changes", value, isNullable: false);
			}
		}
		
		[Alias("sequence_number", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(4, Name = "sequence_number")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("sequence_number")]
		public long SequenceNumber {
			get {
				return this._SequenceNumberField;
			}
			set {
				this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false);
			}
		}
		
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid? CustomerUuid {
			get {
				return this._CustomerUuidField;
			}
			set {
				this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
			}
		}
		
		/// <summary>
		/// This property is used by Protocol Buffers, Apache Avro and JSON projections.
		/// </summary>
		[Alias("customer_uuid", IsNullable=true)]
		[global::ProtoBuf.ProtoMemberAttribute(5, Name = "customer_uuid"), global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonPropertyAttribute("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("customer_uuid")]
		public string SerializedCustomerUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
			}
			set {
				this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
			}
		}
		
		IDictionary<string, object> IValidatableInternal.ErrorMap {
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object>();
		
		/// <summary>
		/// Equality test operator. Performs a deep equality comparison.
		/// </summary>
		public static bool operator ==(ConfigurationUpdate left, ConfigurationUpdate right) {
			return object.Equals(left, right);
		}
		
		/// <summary>
		/// Inequality test operator. Performs a deep equality comparison.
		/// </summary>
		public static bool operator !=(ConfigurationUpdate left, ConfigurationUpdate right) {
			return !object.Equals(left, right);
		}
		
		public bool Equals(ConfigurationUpdate other) {
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		
		public override bool Equals(object obj) {
			return (this.Equals(obj as ConfigurationUpdate));
		}
		
		public override int GetHashCode() {
			return GetUniqueKeys().GetHashCode();
		}
		
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		
		private object GetUniqueKeys() {
			return (this.TenantUuid, this.OrganizationGroupUuid, CollectionKey.Of(this.Changes), this.SequenceNumber, this.CustomerUuid);
		}
		
		private void SetUniqueKeys(object value) {
			dynamic keys = value;
			this.TenantUuid = keys.TenantUuid;
			this.OrganizationGroupUuid = keys.OrganizationGroupUuid;
			this.Changes = keys.Changes;
			this.SequenceNumber = keys.SequenceNumber;
			this.CustomerUuid = keys.CustomerUuid;
		}
	}
}
