using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using Avro;
using Avro.Specific;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using LanvaRen;
using LanvaRen.UEM.SchemaRegistry;
using System.CodeDom.Compiler;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(Name = "UemApplicationFullState", Origin = "uem.application_full_state.proto", UseProtoMembersOnly = true)]
	[Alias("uem.application_full_state", SchemaUri = "avro://uem/application_full_state")]
	public sealed class ApplicationFullState : IFullStateEvent, IEquatable<ApplicationFullState>, IApplicationEvent, IValidatable, IValidatableInternal
	{
		private Guid _TenantUuidField;

		private Guid _ApplicationUuidField;

		private IList<AttributeChange> _AttributesField;

		private long _SequenceNumberField;

		private Guid? _CustomerUuidField;

		[JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid
		{
			get
			{
				return this._TenantUuidField;
			}
			set
			{
				this._TenantUuidField = Validator.ValidateAndReturn<ApplicationFullState, Guid>(this, "tenant_uuid", value, false);
			}
		}

		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
		[JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
			}
		}

		[JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid ApplicationUuid
		{
			get
			{
				return this._ApplicationUuidField;
			}
			set
			{
				this._ApplicationUuidField = Validator.ValidateAndReturn<ApplicationFullState, Guid>(this, "application_uuid", value, false);
			}
		}

		[Alias("application_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "application_uuid")]
		[JsonProperty("application_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("application_uuid")]
		public string SerializedApplicationUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(ApplicationUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				ApplicationUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
			}
		}

		[Alias("attributes", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name = "attributes")]
		[JsonProperty("attributes")]
		[System.Text.Json.Serialization.JsonPropertyName("attributes")]
		public IList<AttributeChange> Attributes
		{
			get
			{
				return this._AttributesField;
			}
			set
			{
				this._AttributesField = Validator.ValidateAndReturn<ApplicationFullState, IList<AttributeChange>>(this, "attributes", value, false);
			}
		}

		[Alias("sequence_number", IsNullable = false)]
		[ProtoBuf.ProtoMember(4, Name = "sequence_number")]
		[JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get
			{
				return this._SequenceNumberField;
			}
			set
			{
				this._SequenceNumberField = Validator.ValidateAndReturn<ApplicationFullState, long>(this, "sequence_number", value, false);
			}
		}

		[JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid? CustomerUuid
		{
			get
			{
				return this._CustomerUuidField;
			}
			set
			{
				this._CustomerUuidField = Validator.ValidateAndReturn<ApplicationFullState, Guid?>(this, "customer_uuid", value, true);
			}
		}

		[Alias("customer_uuid", IsNullable = true)]
		[ProtoBuf.ProtoMember(5, Name = "customer_uuid")]
		[ProtoBuf.NullWrappedValue]
		[JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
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

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(ApplicationFullState left, ApplicationFullState right)
		{
			return object.Equals(left, right);
		}

		public static bool operator !=(ApplicationFullState left, ApplicationFullState right)
		{
			return !object.Equals(left, right);
		}

		public bool Equals(ApplicationFullState other)
		{
			if ((object)other != null)
			{
				return GetUniqueKeys().Equals(other.GetUniqueKeys());
			}
			return false;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ApplicationFullState);
		}

		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap<ApplicationFullState>(this, null, groupName);
		}

		private object GetUniqueKeys()
		{
			return new
			{
				TenantUuid = TenantUuid,
				ApplicationUuid = ApplicationUuid,
				Attributes = CollectionKey.Of(Attributes),
				SequenceNumber = SequenceNumber,
				CustomerUuid = CustomerUuid
			};
		}

		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = value.TenantUuid;
			ApplicationUuid = value.ApplicationUuid;
			Attributes = value.Attributes;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
	}
}
