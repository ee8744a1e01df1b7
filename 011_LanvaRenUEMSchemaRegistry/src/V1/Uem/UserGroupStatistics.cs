/*
 * Carries a per-tenant, per-customer user-group count as an event, with protobuf field numbers and
 * JSON names under snake_case. Both Guids are kept in typed properties whose setters pass values
 * through Validator.ValidateAndReturn. String twins convert them for serializers through
 * ConvertLogicalType, with defaults substituted when conversion yields null. Identity is the
 * anonymous tuple of tenant, customer and count, which Equals and GetHashCode share.
 */
using System;
using LanvaRen.UEM.Messaging;

#pragma warning disable 1591

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Only members marked ProtoMember are serialized, so the wire carries two strings and an int,
	/// numbered 1 to 3.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute( "LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199" )]
	[Alias( "uem.user_group_statistics", SchemaUri = "avro://uem/user_group_statistics" )]
	[global::ProtoBuf.ProtoContractAttribute( UseProtoMembersOnly = true, Name= "UemUserGroupStatistics", Origin = "uem.user_group_statistics.proto" )]
	public sealed class UserGroupStatistics :  global::System.IEquatable<UserGroupStatistics>, IEvent, IUserEvent, IValidatable
		, IValidatableInternal
	{
		private global::System.Guid _TenantUuidField;

		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn( this, "tenant_uuid", value, false );
		}
		

		[Alias( "tenant_uuid", IsNullable = false )]
		[global::ProtoBuf.ProtoMemberAttribute( 1, Name="tenant_uuid" )]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}
		
		private global::System.Guid _CustomerUuidField;

		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid CustomerUuid
		{
			get => _CustomerUuidField;
			// Here customer_uuid is mandatory, so false is passed, and null conversions fall back
			// to DefaultValue below.
			set => _CustomerUuidField = Validator.ValidateAndReturn( this, "customer_uuid", value, false );
		}
		

		[Alias( "customer_uuid", IsNullable = false )]
		[global::ProtoBuf.ProtoMemberAttribute( 2, Name="customer_uuid" )]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<string>();
			// If the string cannot be turned into a Guid and conversion gives null,
			// DefaultValue.For<Guid>() is stored in its place.
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}
		
		private int _CountField;

		[Alias( "count", IsNullable = false )]
		[global::ProtoBuf.ProtoMemberAttribute( 3, Name="count" )]
		[global::Newtonsoft.Json.JsonProperty("count")]
		[global::System.Text.Json.Serialization.JsonPropertyName("count")]
		public int Count
		{
			get => _CountField;
			// The count is passed on unchanged in type; any range rule lies in Validator, not
			// here.
			set => _CountField = Validator.ValidateAndReturn( this, "count", value, false );
		}

		/// <summary>
		/// Getter-only, initialized to an empty map.
		/// </summary>
		System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==( UserGroupStatistics left, UserGroupStatistics right )
		{
			return object.Equals( left, right );
		}

		public static bool operator !=( UserGroupStatistics left, UserGroupStatistics right )
		{
			return !object.Equals( left, right );
		}

		public bool Equals( UserGroupStatistics other )
		{
			// Because count is part of the key, two statistics for the same tenant and customer
			// with counts 3 and 4 compare unequal.
			return other != null && GetUniqueKeys().Equals( other.GetUniqueKeys() );
		}

		public override bool Equals( object obj )
		{
			return Equals( obj as UserGroupStatistics );
		}

		public override int GetHashCode()
		{
			// The hash comes from the same three-value tuple, so it changes whenever the count is
			// updated.
			return GetUniqueKeys().GetHashCode();
		}

		System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate( string groupName )
		{
			return Validator.ConvertErrorMap( this, groupName: groupName );
		}

		private object GetUniqueKeys()
		{
			return new { TenantUuid, CustomerUuid, Count };
		}

		private void SetUniqueKeys( object value )
		{
			// Late-bound reads: the source object must expose TenantUuid, CustomerUuid and Count
			// convertible to these types, or a run-time binder error is thrown.
			TenantUuid = ( ( dynamic ) value ).TenantUuid;
			CustomerUuid = ( ( dynamic ) value ).CustomerUuid;
			Count = ( ( dynamic ) value ).Count;
		}
	}
}
