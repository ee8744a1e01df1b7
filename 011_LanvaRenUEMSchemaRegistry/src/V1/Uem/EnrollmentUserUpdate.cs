#pragma warning disable
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Newtonsoft.Json.Linq;
using System.CodeDom.Compiler;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(Name = @"UemEnrollmentUserUpdate", UseProtoMembersOnly = true, Origin = @"uem.enrollment_user_update.proto")]
	[Alias("uem.enrollment_user_update", SchemaUri = "avro://uem/enrollment_user_update")]
	public sealed partial class EnrollmentUserUpdate : V1.EventNs.IUpdateEvent, IEquatable<EnrollmentUserUpdate>, IEvent, IUserEvent, IValidatable, IValidatableInternal
	{
	
		private Guid _TenantUuidField;
		[Newtonsoft.Json.JsonIgnore]

		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid
		{
			get
			{
				return _TenantUuidField;
			}
			set
			{
				_TenantUuidField = Validator.ValidateAndReturn<V1.Uem.EnrollmentUserUpdate, Guid>(this, "tenant_uuid", value, false);
			}
		}
		
		[ProtoBuf.ProtoMember(1, Name = @"tenant_uuid")]
		[Alias("tenant_uuid", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("tenant_uuid")]

		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get
			{
				return (ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<String>());
			}
			set
			{
				TenantUuid = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>());
			}
		}
	
		private Guid _EnrollmentUserUuidField;
		[Newtonsoft.Json.JsonIgnore]

		[System.Text.Json.Serialization.JsonIgnore]
		public Guid EnrollmentUserUuid
		{
			get
			{
				return _EnrollmentUserUuidField;
			}
			set
			{
				_EnrollmentUserUuidField = Validator.ValidateAndReturn<V1.Uem.EnrollmentUserUpdate, Guid>(this, "enrollment_user_uuid", value, false);
			}
		}
		
		[ProtoBuf.ProtoMember(2, Name = @"enrollment_user_uuid")]
		[Alias("enrollment_user_uuid", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("enrollment_user_uuid")]

		[System.Text.Json.Serialization.JsonPropertyName("enrollment_user_uuid")]
		public string SerializedEnrollmentUserUuid
		{
			get
			{
				return (ConvertLogicalType.ToSerializedUuid(EnrollmentUserUuid) ?? DefaultValue.For<String>());
			}
			set
			{
				EnrollmentUserUuid = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>());
			}
		}
	
		private IList<V1.EventNs.AttributeChange> _ChangesField;
		[ProtoBuf.ProtoMember(3, Name = @"changes")]
		[Alias("changes", IsNullable = false)]
		[Newtonsoft.Json.JsonProperty("changes")]

		[System.Text.Json.Serialization.JsonPropertyName("changes")]
		public IList<V1.EventNs.AttributeChange> Changes
		{
			get
			{
				return _ChangesField;
			}
			set
			{
				_ChangesField = Validator.ValidateAndReturn<V1.Uem.EnrollmentUserUpdate, IList<V1.EventNs.AttributeChange>>(this, "changes", value, false);
			}
		}
	
		private long _SequenceNumberField;
		[ProtoBuf.ProtoMember(4, Name = @"sequence_number")]
		[Alias("sequence_number", IsNullable = false)]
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
				_SequenceNumberField = Validator.ValidateAndReturn<V1.Uem.EnrollmentUserUpdate, Int64>(this, "sequence_number", value, false);
			}
		}
	
		private Nullable<Guid> _CustomerUuidField;
		[Newtonsoft.Json.JsonIgnore]

		[System.Text.Json.Serialization.JsonIgnore]
		public Nullable<Guid> CustomerUuid
		{
			get
			{
				return _CustomerUuidField;
			}
			set
			{
				_CustomerUuidField = Validator.ValidateAndReturn<V1.Uem.EnrollmentUserUpdate, Nullable<Guid>>(this, "customer_uuid", value, true);
			}
		}
		
		[ProtoBuf.ProtoMember(5, Name = @"customer_uuid")]
		[ProtoBuf.NullWrappedValue]
		[Alias("customer_uuid", IsNullable = true)]
		[Newtonsoft.Json.JsonProperty("customer_uuid")]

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
	
	
		IDictionary<String, Object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		public static bool operator== (EnrollmentUserUpdate left, EnrollmentUserUpdate right)
		{
			return Object.Equals(left, right);
		}
		
		public static bool operator!= (EnrollmentUserUpdate left, EnrollmentUserUpdate right)
		{
			return !Object.Equals(left, right);
		}
		
		public bool Equals(EnrollmentUserUpdate other)
		{
			return (other != null) && (GetUniqueKeys().Equals(other.GetUniqueKeys()));
		}
		
		public override bool Equals(object obj)
		{
			return this.Equals(obj as EnrollmentUserUpdate);
		}
		
		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}
		
		IImmutableDictionary<String, Object> IValidatable.Validate(String groupName)
		{
			return Validator.ConvertErrorMap<V1.Uem.EnrollmentUserUpdate>(this, null, groupName);
		}

		private Object GetUniqueKeys()
		{
			return new { TenantUuid, EnrollmentUserUuid, Changes, SequenceNumber, CustomerUuid };
		}
		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = value.TenantUuid; EnrollmentUserUuid = value.EnrollmentUserUuid; Changes = value.Changes; SequenceNumber = value.SequenceNumber; CustomerUuid = value.CustomerUuid;
		}
	}
}
