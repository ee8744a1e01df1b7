using Avro;
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.Collections.Immutable;
using System.CodeDom.Compiler;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	    /// <summary>
	    /// Indicates the source content repository potentially contains missing content that needs to be reloaded during next trigger.
	    /// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.content_repository_touch", SchemaUri = "avro://uem/content_repository_touch")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemContentRepositoryTouch", Origin = "uem.content_repository_touch.proto")]
	public sealed class ContentRepositoryTouch : IEquatable<ContentRepositoryTouch>, IContentEvent, IEvent, IValidatable, IValidatableInternal
	{
		private System.Guid _TenantUuidField;
		[Newtonsoft.Json.JsonIgnoreAttribute]
		[System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid TenantUuid
		{
			get { return _TenantUuidField; }
			set { _TenantUuidField = Validator.ValidateAndReturn<ContentRepositoryTouch, System.Guid>(this, "tenant_uuid", value, isNullable: false); }
		}
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
		[Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid { get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>(); set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}

		private System.Guid _ContentRepositoryUuidField;
		[Newtonsoft.Json.JsonIgnoreAttribute]
		[System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid ContentRepositoryUuid
		{
			get { return _ContentRepositoryUuidField; }
			set { _ContentRepositoryUuidField = Validator.ValidateAndReturn<ContentRepositoryTouch, System.Guid>(this, "content_repository_uuid", value, isNullable: false); }
		}
		[Alias("content_repository_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "content_repository_uuid")]
		[Newtonsoft.Json.JsonProperty("content_repository_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("content_repository_uuid")]
		public string SerializedContentRepositoryUuid { get => ConvertLogicalType.ToSerializedUuid(this.ContentRepositoryUuid) ?? DefaultValue.For<string>(); set => this.ContentRepositoryUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}

		private System.Int64 _SequenceNumberField;
		[Alias("sequence_number", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name = "sequence_number")]
		[Newtonsoft.Json.JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public System.Int64 SequenceNumber
		{
			get { return _SequenceNumberField; }
			set { _SequenceNumberField = Validator.ValidateAndReturn<ContentRepositoryTouch, System.Int64>(this, "sequence_number", value, isNullable: false); }
		}

		private System.Guid? _CustomerUuidField;
		[Newtonsoft.Json.JsonIgnoreAttribute]
		[System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid? CustomerUuid
		{
			get { return _CustomerUuidField; }
			set { _CustomerUuidField = Validator.ValidateAndReturn<ContentRepositoryTouch, System.Guid?>(this, "customer_uuid", value, isNullable: true); }
		}
		[Alias("customer_uuid", IsNullable = true)]
		[ProtoBuf.ProtoMember(4, Name = "customer_uuid")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid { get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid); set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(ContentRepositoryTouch left, ContentRepositoryTouch right) => object.Equals(left, right);
		public static bool operator !=(ContentRepositoryTouch left, ContentRepositoryTouch right) => !object.Equals(left, right);
		public bool Equals(ContentRepositoryTouch other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as ContentRepositoryTouch);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
		private object GetUniqueKeys() => new { this.TenantUuid, this.ContentRepositoryUuid, this.SequenceNumber, this.CustomerUuid };
		private void SetUniqueKeys(dynamic value) { this.TenantUuid = value.TenantUuid; this.ContentRepositoryUuid = value.ContentRepositoryUuid; this.SequenceNumber = value.SequenceNumber; this.CustomerUuid = value.CustomerUuid; }
	}
}
