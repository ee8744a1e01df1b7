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
	/// This event provides the count of all profile records for a given customer and tenant.
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.profile_statistics", SchemaUri = "avro://uem/profile_statistics")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemProfileStatistics", Origin = "uem.profile_statistics.proto")]
	public sealed class ProfileStatistics : IEquatable<ProfileStatistics>, LanvaRen.UEM.SchemaRegistry.IEvent, LanvaRen.UEM.SchemaRegistry.V1.Uem.IProfileEvent, LanvaRen.UEM.SchemaRegistry.IValidatable, LanvaRen.UEM.SchemaRegistry.IValidatableInternal

	{
		private System.Guid _TenantUuidField;
		private System.Guid _CustomerUuidField;
		private int _CountField;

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
		public System.Guid @CustomerUuid
		{
			get
			{
				return _CustomerUuidField;
			}
			set
			{
				_CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, false);
			}
		}

		[Alias("customer_uuid", IsNullable = false)]
		[ProtoMember(2, Name = "customer_uuid")]
		[JsonProperty("customer_uuid")]
		[JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
			}
		}

		[Alias("count", IsNullable = false)]
		[ProtoMember(3, Name = "count")]
		[JsonProperty("count")]
		[JsonPropertyName("count")]
		public int @Count
		{
			get
			{
				return _CountField;
			}
			set
			{
				_CountField = Validator.ValidateAndReturn(this, "count", value, false);
			}
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();


		#region Equality

		public static bool operator ==(ProfileStatistics left, ProfileStatistics right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(ProfileStatistics left, ProfileStatistics right)
		{
			return !Equals(left, right);
		}

		public bool Equals(ProfileStatistics other)
		{
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.Uem.ProfileStatistics);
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
			return new { TenantUuid, CustomerUuid, Count };
		}

		private void SetUniqueKeys(object value)
		{
			dynamic t = value;
			TenantUuid = t.TenantUuid;
			CustomerUuid = t.CustomerUuid;
			Count = t.Count;
		}
	}
}
