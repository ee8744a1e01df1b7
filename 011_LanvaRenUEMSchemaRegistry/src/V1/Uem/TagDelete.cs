using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.CodeDom.Compiler;
using System.Collections.Immutable;
using Avro;
using LanvaRen.UEM.Messaging;
using Newtonsoft.Json;
using ProtoBuf;
using Avro.Generic;

#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
	/// <summary>
	/// A deletion of a tag.
	/// </summary>
	[Alias("uem.tag_delete", SchemaUri="avro://uem/tag_delete")]
	[ProtoContract(Name="UemTagDelete", Origin="uem.tag_delete.proto", UseProtoMembersOnly=true)]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class TagDelete : IEquatable<TagDelete>, IEvent, ITagEvent, IValidatable, IValidatableInternal {
		/// <summary>
		/// The tenant in which to apply the deletion.
		/// </summary>
		private System.Guid _TenantUuidField;
		
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid {
			get {
				return _TenantUuidField;
			}
			set {
				_TenantUuidField = Validator.ValidateAndReturn<TagDelete, System.Guid>(this, "tenant_uuid", value, false);
			}
		}
		
		[Alias("tenant_uuid", IsNullable=false)]
		[ProtoMember(1, Name="tenant_uuid")]
		[JsonProperty("tenant_uuid")]
		[JsonPropertyName("tenant_uuid")]
		public string? SerializedTenantUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid((Guid?)TenantUuid) ?? DefaultValue.For<string>();
			}
			set {
				TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
			}
		}
		
		/// <summary>
		/// The UUID of the tag being deleted.
		/// </summary>
		private System.Guid _TagUuidField;
		
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TagUuid {
			get {
				return _TagUuidField;
			}
			set {
				_TagUuidField = Validator.ValidateAndReturn<TagDelete, System.Guid>(this, "tag_uuid", value, false);
			}
		}
		
		[Alias("tag_uuid", IsNullable=false)]
		[ProtoMember(2, Name="tag_uuid")]
		[JsonProperty("tag_uuid")]
		[JsonPropertyName("tag_uuid")]
		public string? SerializedTagUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid((Guid?)TagUuid) ?? DefaultValue.For<string>();
			}
			set {
				TagUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
			}
		}
		
		/// <summary>
		/// The sequence number representing the ordering of the event for a given tag UUID.
		/// </summary>
		private System.Int64 _SequenceNumberField;
		
		[Alias("sequence_number", IsNullable=false)]
		[ProtoMember(3, Name="sequence_number")]
		[JsonProperty("sequence_number")]
		[JsonPropertyName("sequence_number")]
		public long SequenceNumber {
			get {
				return _SequenceNumberField;
			}
			set {
				_SequenceNumberField = Validator.ValidateAndReturn<TagDelete, System.Int64>(this, "sequence_number", value, false);
			}
		}
		
		/// <summary>
		/// The customer the tag being deleted is assigned to.
		/// </summary>
		private System.Guid? _CustomerUuidField;
		
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid? CustomerUuid {
			get {
				return _CustomerUuidField;
			}
			set {
				_CustomerUuidField = Validator.ValidateAndReturn<TagDelete, System.Guid?>(this, "customer_uuid", value, true);
			}
		}
		
		[NullWrappedValue]
		[Alias("customer_uuid", IsNullable=true)]
		[ProtoMember(4, Name="customer_uuid")]
		[JsonProperty("customer_uuid")]
		[JsonPropertyName("customer_uuid")]
		public string? SerializedCustomerUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			}
			set {
				CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
			}
		}
		
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		public static bool operator==(TagDelete left, TagDelete right) {
			return Equals(left, right);
		}
		
		public static bool operator!=(TagDelete left, TagDelete right) {
			return !Equals(left, right);
		}
		
		public bool Equals(TagDelete? other) {
				return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object? obj) {
			return Equals(obj as TagDelete);
		}

		public override int GetHashCode() {
			return this.GetUniqueKeys().GetHashCode();
		}
		
		IImmutableDictionary<string, object> IValidatable.Validate(string? groupName) {
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		
		private object GetUniqueKeys() {
			return new { TenantUuid, TagUuid, SequenceNumber, CustomerUuid };
		}
		
		private void SetUniqueKeys(dynamic value) {
			TenantUuid = value.TenantUuid;
			TagUuid = value.TagUuid;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
	}
}
