using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using Avro;
using Avro.Specific;
using ProtoBuf;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Dynamic;
using System;
using System.Buffers;
using System.Text.Json;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Messaging;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json;
using JsonWriter=Newtonsoft.Json.JsonWriter;
using JsonNumberHandling=System.Text.Json.Serialization.JsonNumberHandling;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {


	/// <summary>
	/// Full state event for an enrollment user.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199"), 
	Alias("uem.enrollment_user_full_state", SchemaUri = "avro://uem/enrollment_user_full_state"), 
	ProtoContract(Name = "UemEnrollmentUserFullState", Origin = "uem.enrollment_user_full_state.proto", UseProtoMembersOnly = true)]
	public sealed class EnrollmentUserFullState : IFullStateEvent, global::System.IEquatable<EnrollmentUserFullState>, IEvent, IUserEvent, IValidatable, IValidatableInternal
	{
		private global::System.Nullable<global::System.Guid> _CustomerUuidField;
				
		private global::System.Guid _TenantUuidField;
				
		private global::System.Guid _EnrollmentUserUuidField;
				
		private global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _AttributesField;
				
		private long _SequenceNumberField;
				

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid TenantUuid
		{
			get
			{
				return this._TenantUuidField;
			}
			set
			{
				_TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
			}
		}
		
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = "tenant_uuid")]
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
				var temp = ConvertLogicalType.FromSerializedUuid(value);
				TenantUuid = temp != null ? temp.GetValueOrDefault() : DefaultValue.For<global::System.Guid>();
			}
		}
				

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid EnrollmentUserUuid
		{
			get
			{
				return this._EnrollmentUserUuidField;
			}
			set
			{
				_EnrollmentUserUuidField = Validator.ValidateAndReturn(this, "enrollment_user_uuid", value, false);
			}
		}
		
		[Alias("enrollment_user_uuid", IsNullable = false)]
		[ProtoMember(2, Name = "enrollment_user_uuid")]
		[JsonProperty("enrollment_user_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("enrollment_user_uuid")]
		public string SerializedEnrollmentUserUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(EnrollmentUserUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				var temp = ConvertLogicalType.FromSerializedUuid(value);
				EnrollmentUserUuid = temp != null ? temp.GetValueOrDefault() : DefaultValue.For<global::System.Guid>();
			}
		}
				

		[Alias("attributes", IsNullable = false)]
		[ProtoMember(3, Name = "attributes")]
		[JsonProperty("attributes")]
		[System.Text.Json.Serialization.JsonPropertyName("attributes")]
		public global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes
		{
			get
			{
				return this._AttributesField;
			}
			set
			{
				_AttributesField = Validator.ValidateAndReturn(this, "attributes", value, false);
			}
		}
						

		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(4, Name = "sequence_number")]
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
				_SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
			}
		}
				

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Nullable<global::System.Guid> CustomerUuid
		{
			get
			{
				return this._CustomerUuidField;
			}
			set
			{
				_CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
			}
		}
		
		[Alias("customer_uuid", IsNullable = true)]
		[ProtoMember(5, Name = "customer_uuid")]
		[JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		[NullWrappedValue]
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

		public static bool operator ==(EnrollmentUserFullState left, EnrollmentUserFullState right)
		{
			return object.Equals(left, right);
		}

		public static bool operator !=(EnrollmentUserFullState left, EnrollmentUserFullState right)
		{
			return !object.Equals(left, right);
		}

		public bool Equals(EnrollmentUserFullState other)
		{
            if (other == (object)null)
                return false;
            return this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as EnrollmentUserFullState);
		}

		public override int GetHashCode()
		{
			return this.GetUniqueKeys().GetHashCode();
		}

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this, null, groupName);
		}

		private object GetUniqueKeys() =>
			new { TenantUuid, EnrollmentUserUuid, Attributes = CollectionKey.Of(Attributes), SequenceNumber, CustomerUuid };

		private void SetUniqueKeys(dynamic value)
		{
			this.TenantUuid = value.TenantUuid;
			this.EnrollmentUserUuid = value.EnrollmentUserUuid;
			this.Attributes = value.Attributes;
			this.SequenceNumber = value.SequenceNumber;
			this.CustomerUuid = value.CustomerUuid;
		}
	}
}
