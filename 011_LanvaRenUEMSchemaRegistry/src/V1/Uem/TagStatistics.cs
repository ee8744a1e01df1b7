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
	/// Statistics of a tag.
	/// </summary>
	[Alias("uem.tag_statistics", SchemaUri="avro://uem/tag_statistics")]
	[ProtoContract(Name="UemTagStatistics", Origin="uem.tag_statistics.proto", UseProtoMembersOnly=true)]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class TagStatistics : IEquatable<TagStatistics>, IEvent, ITagEvent, IValidatable, IValidatableInternal {
		/// <summary>
		/// The tenant in which to apply the statistics.
		/// </summary>
		private System.Guid _TenantUuidField;
		
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid {
			get {
				return _TenantUuidField;
			}
			set {
				_TenantUuidField = Validator.ValidateAndReturn<TagStatistics, System.Guid>(this, "tenant_uuid", value, false);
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
		/// The customer the tag is assigned to.
		/// </summary>
		private System.Guid _CustomerUuidField;
		
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid CustomerUuid {
			get {
				return _CustomerUuidField;
			}
			set {
				_CustomerUuidField = Validator.ValidateAndReturn<TagStatistics, System.Guid>(this, "customer_uuid", value, false);
			}
		}
		
		[Alias("customer_uuid", IsNullable=false)]
		[ProtoMember(2, Name="customer_uuid")]
		[JsonProperty("customer_uuid")]
		[JsonPropertyName("customer_uuid")]
		public string? SerializedCustomerUuid {
			get {
				return ConvertLogicalType.ToSerializedUuid((Guid?)CustomerUuid) ?? DefaultValue.For<string>();
			}
			set {
				CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
			}
		}
		
		/// <summary>
		/// The count of the tag.
		/// </summary>
		private System.Int32 _CountField;
		
		[Alias("count", IsNullable=false)]
		[ProtoMember(3, Name="count")]
		[JsonProperty("count")]
		[JsonPropertyName("count")]
		public int Count {
			get {
				return _CountField;
			}
			set {
				_CountField = Validator.ValidateAndReturn<TagStatistics, System.Int32>(this, "count", value, false);
			}
		}
		
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		public static bool operator==(TagStatistics left, TagStatistics right) {
			return Equals(left, right);
		}
		
		public static bool operator!=(TagStatistics left, TagStatistics right) {
			return !Equals(left, right);
		}
		
		public bool Equals(TagStatistics? other) {
				return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object? obj) {
			return Equals(obj as TagStatistics);
		}

		public override int GetHashCode() {
			return this.GetUniqueKeys().GetHashCode();
		}
		
		IImmutableDictionary<string, object> IValidatable.Validate(string? groupName) {
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		
		private object GetUniqueKeys() {
			return new { TenantUuid, CustomerUuid, Count };
		}
		
		private void SetUniqueKeys(dynamic value) {
			TenantUuid = value.TenantUuid;
			CustomerUuid = value.CustomerUuid;
			Count = value.Count;
		}
	}
}
