/*
 * Holds a baseline delete event made of a tenant id, an event id, a sequence number and an
 * optional customer id, and converts the ids between Guid and string form. Each typed setter
 * passes its value to Validator.ValidateAndReturn with the schema field name and a flag for
 * whether null is allowed. A paired string property carries each Guid for protobuf and both JSON
 * libraries. Equality and hashing both come from one anonymous object built from all four values,
 * so two instances match only when every value matches.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Collections.Immutable;
using global::System.Linq;
using global::System.Runtime.CompilerServices;
using global::System.Xml.Serialization;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemBaselineDelete", Origin = "uem.baseline_delete.proto")]
	[Alias("uem.baseline_delete", SchemaUri = "avro://uem/baseline_delete")]
	public sealed class BaselineDelete
		: global::System.IEquatable<BaselineDelete>, IBaselineEvent, IEvent, IValidatable, IValidatableInternal
	{
		private global::System.Guid _TenantUuidField;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid TenantUuid
		{
			get
			{
				return this._TenantUuidField;
			}
			set
			{
				// The false flag marks tenant_uuid as not nullable, and the name passed is the
				// same schema name used by the Alias on SerializedTenantUuid.
				this._TenantUuidField = Validator.ValidateAndReturn<BaselineDelete, global::System.Guid>(this, "tenant_uuid", value, false);
			}
		}

		/// <summary>
		/// Only this string form is serialized: both JSON libraries ignore the Guid property, and
		/// UseProtoMembersOnly limits protobuf to members marked ProtoMember. Field number 1
		/// identifies the value on the wire, so it must stay stable for data already encoded.
		/// </summary>
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				// Assigning through TenantUuid rather than the field sends decoded values through
				// the same validation as direct sets. A null conversion result becomes
				// DefaultValue.For<Guid>() because the property cannot hold null.
				this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
			}
		}

		private global::System.Guid _UuidField;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid Uuid
		{
			get
			{
				return this._UuidField;
			}
			set
			{
				this._UuidField = Validator.ValidateAndReturn<BaselineDelete, global::System.Guid>(this, "uuid", value, false);
			}
		}

		[Alias("uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "uuid")]
		[global::Newtonsoft.Json.JsonProperty("uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
		public string SerializedUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
			}
			set
			{
				this.Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
			}
		}

		private long _SequenceNumberField;
		[Alias("sequence_number", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name = "sequence_number")]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get
			{
				return this._SequenceNumberField;
			}
			set
			{
				this._SequenceNumberField = Validator.ValidateAndReturn<BaselineDelete, long>(this, "sequence_number", value, false);
			}
		}
		private global::System.Guid? _CustomerUuidField;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid? CustomerUuid
		{
			get
			{
				return this._CustomerUuidField;
			}
			set
			{
				// The true flag marks customer_uuid as nullable, matching IsNullable = true on its
				// serialized form.
				this._CustomerUuidField = Validator.ValidateAndReturn<BaselineDelete, global::System.Guid?>(this, "customer_uuid", value, true);
			}
		}

		[Alias("customer_uuid", IsNullable = true)]
		[ProtoBuf.ProtoMember(4, Name = "customer_uuid"), ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string? SerializedCustomerUuid
		{
			get
			{
				// There is no fallback here, so a null Guid stays null in string form, and
				// NullWrappedValue lets protobuf encode that absence.
				return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
			}
			set
			{
				this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
			}
		}

		/// <summary>
		/// Each instance gets its own dictionary when it is created, and the dictionary is
		/// reachable only through the IValidatableInternal interface.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

		/// <summary>
		/// The static object.Equals returns true for two nulls and false when only one side is
		/// null. Otherwise it calls the instance Equals.
		/// </summary>
		public static bool operator ==(BaselineDelete left, BaselineDelete right) => Equals(left, right);

		public static bool operator !=(BaselineDelete left, BaselineDelete right) => !Equals(left, right);

		public bool Equals(BaselineDelete? other) => other is not null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

		public override bool Equals(object? obj) => this.Equals(obj as BaselineDelete);

		public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

		IImmutableDictionary<string, object> IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap(this, null, groupName);

		/// <summary>
		/// Anonymous types compare and hash member by member. For example, two deletes with the
		/// same tenant, uuid and sequence 7 are unequal when one customer id is null and the other
		/// is set. All four values are settable, so an instance must not change while it is used as
		/// a hash key.
		/// </summary>
		private object GetUniqueKeys() =>
			new { this.TenantUuid, this.Uuid, this.SequenceNumber, this.CustomerUuid };

		/// <summary>
		/// Assigns through the public setters so each value passes validation. Members of the
		/// dynamic argument are bound at run time, so a missing member throws there rather than at
		/// compile time.
		/// </summary>
		private void SetUniqueKeys(dynamic value)
		{
			this.TenantUuid = value.TenantUuid;
			this.Uuid = value.Uuid;
			this.SequenceNumber = value.SequenceNumber;
			this.CustomerUuid = value.CustomerUuid;
		}
	}
}
