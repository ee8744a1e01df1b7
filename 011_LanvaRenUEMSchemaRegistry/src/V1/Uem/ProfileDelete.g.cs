using Avro;
using Avro.Specific;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Dynamic;
using System.Text.Json.Serialization;
using System.Runtime.CompilerServices;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// This event is to notify profile delete action
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.profile_delete", SchemaUri = "avro://uem/profile_delete")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemProfileDelete", Origin = "uem.profile_delete.proto")]
	public sealed class ProfileDelete : IEquatable<ProfileDelete>, LanvaRen.UEM.SchemaRegistry.IEvent, LanvaRen.UEM.SchemaRegistry.V1.Uem.IProfileEvent, LanvaRen.UEM.SchemaRegistry.IValidatable, LanvaRen.UEM.SchemaRegistry.IValidatableInternal

	{
		private System.Guid _TenantUuidField;
		private System.Guid _ProfileUuidField;
		private System.Int64 _SequenceNumberField;
		private System.Guid? _CustomerUuidField;

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid @TenantUuid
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

		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = "tenant_uuid")]
		[JsonProperty("tenant_uuid")]
		[JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
			}
		}

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid @ProfileUuid
		{
			get
			{
				return _ProfileUuidField;
			}
			set
			{
				_ProfileUuidField = Validator.ValidateAndReturn(this, "profile_uuid", value, false);
			}
		}

		[Alias("profile_uuid", IsNullable = false)]
		[ProtoMember(2, Name = "profile_uuid")]
		[JsonProperty("profile_uuid")]
		[JsonPropertyName("profile_uuid")]
		public string SerializedProfileUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(ProfileUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				ProfileUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
			}
		}

		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(3, Name = "sequence_number")]
		[JsonProperty("sequence_number")]
		[JsonPropertyName("sequence_number")]
		public System.Int64 @SequenceNumber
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

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid? @CustomerUuid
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

		[Alias("customer_uuid", IsNullable = true)]
		[ProtoMember(4, Name = "customer_uuid")]
		[NullWrappedValue]
		[JsonProperty("customer_uuid")]
		[JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
			}
			set
			{
				this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
			}
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();


		#region Equality

		public static bool operator ==(ProfileDelete left, ProfileDelete right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(ProfileDelete left, ProfileDelete right)
		{
			return !Equals(left, right);
		}

		public bool Equals(ProfileDelete other)
		{
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.Uem.ProfileDelete);
		}

		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}
		#endregion
		#region Validation

		IImmutableDictionary<string, object> LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName)
		{
			return global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, null, groupName);
		}

		#endregion

		private object GetUniqueKeys()
		{
			return new { TenantUuid, ProfileUuid, SequenceNumber, CustomerUuid };
		}

		private void SetUniqueKeys(object value)
		{
			dynamic t = value;
			TenantUuid = t.TenantUuid;
			ProfileUuid = t.ProfileUuid;
			SequenceNumber = t.SequenceNumber;
			CustomerUuid = t.CustomerUuid;
		}
	}
}
