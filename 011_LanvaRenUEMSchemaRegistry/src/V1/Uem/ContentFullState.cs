using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using Avro;
using Avro.Specific;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.content_full_state", SchemaUri="avro://uem/content_full_state")]
	[ProtoBuf.ProtoContract(Name="UemContentFullState", Origin="uem.content_full_state.proto", UseProtoMembersOnly=true)]
	public sealed class ContentFullState : IFullStateEvent, IEquatable<ContentFullState>, IContentEvent, IEvent, IValidatable, IValidatableInternal
	{
		private Guid _TenantUuidField;

		private Guid _ContentUuidField;

		private IList<AttributeChange?>? _AttributesField;

		private long _SequenceNumberField;

		private Guid? _CustomerUuidField;

		[Newtonsoft.Json.JsonIgnore()]
		[System.Text.Json.Serialization.JsonIgnore()]
		public Guid TenantUuid
		{
			get
			{
				return _TenantUuidField;
			}
			set
			{
				_TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
			}
		}

		[Alias("tenant_uuid", IsNullable=false)]
		[ProtoBuf.ProtoMember(1, Name="tenant_uuid")]
		[Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string? SerializedTenantUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				var __val = ConvertLogicalType.FromSerializedUuid(value);
				TenantUuid = __val != null ? __val.GetValueOrDefault() : DefaultValue.For<Guid>();
			}
		}

		[Newtonsoft.Json.JsonIgnore()]
		[System.Text.Json.Serialization.JsonIgnore()]
		public Guid ContentUuid
		{
			get
			{
				return _ContentUuidField;
			}
			set
			{
				_ContentUuidField = Validator.ValidateAndReturn(this, "content_uuid", value, false);
			}
		}

		[Alias("content_uuid", IsNullable=false)]
		[ProtoBuf.ProtoMember(2, Name="content_uuid")]
		[Newtonsoft.Json.JsonProperty("content_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("content_uuid")]
		public string? SerializedContentUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(ContentUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				var __val = ConvertLogicalType.FromSerializedUuid(value);
				ContentUuid = __val != null ? __val.GetValueOrDefault() : DefaultValue.For<Guid>();
			}
		}

		[Alias("attributes", IsNullable=false)]
		[ProtoBuf.ProtoMember(3, Name="attributes")]
		[Newtonsoft.Json.JsonProperty("attributes")]
		[System.Text.Json.Serialization.JsonPropertyName("attributes")]
		public IList<AttributeChange?> Attributes
		{
			get
			{
				return _AttributesField;
			}
			set
			{
				_AttributesField = Validator.ValidateAndReturn(this, "attributes", value, false);
			}
		}

		[Alias("sequence_number", IsNullable=false)]
		[ProtoBuf.ProtoMember(4, Name="sequence_number")]
		[Newtonsoft.Json.JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get
			{
				return _SequenceNumberField;
			}
			set
			{
				_SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
			}
		}

		[Newtonsoft.Json.JsonIgnore()]
		[System.Text.Json.Serialization.JsonIgnore()]
		public Guid? CustomerUuid
		{
			get
			{
				return _CustomerUuidField;
			}
			set
			{
				_CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
			}
		}

		[Alias("customer_uuid", IsNullable=true)]
		[ProtoBuf.ProtoMember(5, Name="customer_uuid")]
		[ProtoBuf.NullWrappedValue()]
		[Newtonsoft.Json.JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string? SerializedCustomerUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			}
			set
			{
				CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
			}
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();

		public static bool operator == (ContentFullState left, ContentFullState right)
		{
			return object.Equals(left, right);
		}

		public static bool operator != (ContentFullState left, ContentFullState right)
		{
			return !object.Equals(left, right);
		}

		public bool Equals(ContentFullState other)
		{
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ContentFullState);
		}

		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object?> IValidatable.Validate(string? groupName = default)
		{
			return Validator.ConvertErrorMap(this, default, groupName);
		}

		private object GetUniqueKeys()
		{
			return new
			{
				TenantUuid = TenantUuid,
				ContentUuid = ContentUuid,
				Attributes = CollectionKey.Of(Attributes),
				SequenceNumber = SequenceNumber,
				CustomerUuid = CustomerUuid
			};
		}

		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = (Guid)value.TenantUuid;
			ContentUuid = (Guid)value.ContentUuid;
			Attributes = (IList<AttributeChange?>)value.Attributes;
			SequenceNumber = (long)value.SequenceNumber;
			CustomerUuid = (Guid?)value.CustomerUuid;
		}

	}
}
