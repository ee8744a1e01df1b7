using Avro;
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.Collections.Immutable;
using System.CodeDom.Compiler;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	    /// <summary>
	    /// A schema for tracking statistics of content
	    /// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.content_statistics", SchemaUri = "avro://uem/content_statistics")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemContentStatistics", Origin = "uem.content_statistics.proto")]
	public sealed class ContentStatistics : IEquatable<ContentStatistics>, IContentEvent, IEvent, IValidatable, IValidatableInternal
	{
		private System.Guid _TenantUuidField;
		[Newtonsoft.Json.JsonIgnoreAttribute]
		[System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid TenantUuid
		{
			get { return _TenantUuidField; }
			set { _TenantUuidField = Validator.ValidateAndReturn<ContentStatistics, System.Guid>(this, "tenant_uuid", value, isNullable: false); }
		}
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
		[Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid { get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>(); set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}

		private System.Guid _CustomerUuidField;
		[Newtonsoft.Json.JsonIgnoreAttribute]
		[System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid CustomerUuid
		{
			get { return _CustomerUuidField; }
			set { _CustomerUuidField = Validator.ValidateAndReturn<ContentStatistics, System.Guid>(this, "customer_uuid", value, isNullable: false); }
		}
		[Alias("customer_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "customer_uuid")]
		[Newtonsoft.Json.JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid { get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid) ?? DefaultValue.For<string>(); set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}

		private System.Int32 _CountField;
		[Alias("count", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name = "count")]
		[Newtonsoft.Json.JsonProperty("count")]
		[System.Text.Json.Serialization.JsonPropertyName("count")]
		public System.Int32 Count
		{
			get { return _CountField; }
			set { _CountField = Validator.ValidateAndReturn<ContentStatistics, System.Int32>(this, "count", value, isNullable: false); }
		}
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(ContentStatistics left, ContentStatistics right) => object.Equals(left, right);
		public static bool operator !=(ContentStatistics left, ContentStatistics right) => !object.Equals(left, right);
		public bool Equals(ContentStatistics other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as ContentStatistics);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
		private object GetUniqueKeys() => new { this.TenantUuid, this.CustomerUuid, this.Count };
		private void SetUniqueKeys(dynamic value) { this.TenantUuid = value.TenantUuid; this.CustomerUuid = value.CustomerUuid; this.Count = value.Count; }
	}
}
