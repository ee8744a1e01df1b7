/*
 * Holds a tenant id, a customer id and a count, and maps the two Guid ids to strings for protobuf
 * and JSON. Each setter passes its value to Validator.ValidateAndReturn under its schema name with
 * null not allowed. The string properties assign back through those setters, so decoded values are
 * validated as well. Equality and hashing come from one anonymous object of all three values, so
 * the count is part of an instance's identity.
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
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemBaselineStatistics", Origin = "uem.baseline_statistics.proto")]
	[Alias("uem.baseline_statistics", SchemaUri = "avro://uem/baseline_statistics")]
	public sealed class BaselineStatistics
		: global::System.IEquatable<BaselineStatistics>, IBaselineEvent, IEvent, IValidatable, IValidatableInternal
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
				this._TenantUuidField = Validator.ValidateAndReturn<BaselineStatistics, global::System.Guid>(this, "tenant_uuid", value, false);
			}
		}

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
				// A null result from FromSerializedUuid falls back to DefaultValue.For<Guid>()
				// because TenantUuid cannot hold null.
				this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
			}
		}

		private global::System.Guid _CustomerUuidField;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid CustomerUuid
		{
			get
			{
				return this._CustomerUuidField;
			}
			set
			{
				// Unlike in BaselineDelete, customer_uuid is required here, and the false flag
				// agrees with IsNullable = false on its serialized form.
				this._CustomerUuidField = Validator.ValidateAndReturn<BaselineStatistics, global::System.Guid>(this, "customer_uuid", value, false);
			}
		}

		[Alias("customer_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "customer_uuid")]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
			}
		}

		private int _CountField;
		/// <summary>
		/// Count has no string form. The int itself is written as field 3 under the name count in
		/// protobuf and both JSON formats.
		/// </summary>
		[Alias("count", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name = "count")]
		[global::Newtonsoft.Json.JsonProperty("count")]
		[global::System.Text.Json.Serialization.JsonPropertyName("count")]
		public int Count
		{
			get
			{
				return this._CountField;
			}
			set
			{
				this._CountField = Validator.ValidateAndReturn<BaselineStatistics, int>(this, "count", value, false);
			}
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

		public static bool operator ==(BaselineStatistics left, BaselineStatistics right) => Equals(left, right);

		public static bool operator !=(BaselineStatistics left, BaselineStatistics right) => !Equals(left, right);

		/// <summary>
		/// Two statistics with the same tenant and customer but counts of 4 and 5 are unequal,
		/// because Count is part of the key object.
		/// </summary>
		public bool Equals(BaselineStatistics? other) => other is not null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

		public override bool Equals(object? obj) => this.Equals(obj as BaselineStatistics);

		/// <summary>
		/// The hash uses the same anonymous object as Equals, which keeps the two consistent.
		/// Changing any of the three values changes the hash, so an instance must not change while
		/// it is a key in a set or dictionary.
		/// </summary>
		public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

		IImmutableDictionary<string, object> IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap(this, null, groupName);

		private object GetUniqueKeys() =>
			new { this.TenantUuid, this.CustomerUuid, this.Count };

		/// <summary>
		/// Sets the tenant, then the customer, then the count through the validating setters.
		/// Members of the dynamic value are resolved at run time.
		/// </summary>
		private void SetUniqueKeys(dynamic value)
		{
			this.TenantUuid = value.TenantUuid;
			this.CustomerUuid = value.CustomerUuid;
			this.Count = value.Count;
		}
	}
}
