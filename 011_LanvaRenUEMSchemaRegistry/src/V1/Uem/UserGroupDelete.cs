/*
 * Carries a user-group deletion event keyed by tenant, user group, sequence number and an optional
 * customer, exposed to protobuf and both JSON libraries under snake_case names. Each Guid lives in
 * a typed property whose setter passes the value through Validator.ValidateAndReturn. A string
 * twin converts it through ConvertLogicalType for the serializers, which ignore the Guid form.
 * Equals and GetHashCode both use one anonymous object built from all four values.
 */
using System;
using LanvaRen.UEM.Messaging;

#pragma warning disable 1591

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// UseProtoMembersOnly limits protobuf-net to members marked ProtoMember, so the Guid
	/// properties never reach the wire, only their string twins and the long.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute( "LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199" )]
	[Alias( "uem.user_group_delete", SchemaUri = "avro://uem/user_group_delete" )]
	[global::ProtoBuf.ProtoContractAttribute( UseProtoMembersOnly = true, Name= "UemUserGroupDelete", Origin = "uem.user_group_delete.proto" )]
	public sealed class UserGroupDelete :  global::System.IEquatable<UserGroupDelete>, IEvent, IUserEvent, IValidatable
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
			// A null conversion result is replaced by DefaultValue.For<string>() rather than
			// emitted, in line with IsNullable = false.
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			// A null conversion is replaced by DefaultValue.For<Guid>() before the validating
			// TenantUuid setter runs.
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}
		
		private global::System.Guid _UserGroupUuidField;

		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid UserGroupUuid
		{
			get => _UserGroupUuidField;
			set => _UserGroupUuidField = Validator.ValidateAndReturn( this, "user_group_uuid", value, false );
		}
		

		[Alias( "user_group_uuid", IsNullable = false )]
		[global::ProtoBuf.ProtoMemberAttribute( 2, Name="user_group_uuid" )]
		[global::Newtonsoft.Json.JsonProperty("user_group_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("user_group_uuid")]
		public string SerializedUserGroupUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(UserGroupUuid) ?? DefaultValue.For<string>();
			set => UserGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}
		
		private long _SequenceNumberField;

		[Alias( "sequence_number", IsNullable = false )]
		[global::ProtoBuf.ProtoMemberAttribute( 3, Name="sequence_number" )]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn( this, "sequence_number", value, false );
		}
		
		private global::System.Guid ? _CustomerUuidField;

		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid ? CustomerUuid
		{
			get => _CustomerUuidField;
			// Unlike the other fields, true is passed here, matching IsNullable = true on
			// customer_uuid.
			set => _CustomerUuidField = Validator.ValidateAndReturn( this, "customer_uuid", value, true );
		}
		

		[Alias( "customer_uuid", IsNullable = true )]
		[global::ProtoBuf.ProtoMemberAttribute( 4, Name="customer_uuid" )]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			// Without the ?? fallback used by the other fields, whatever ToSerializedUuid returns,
			// null included, is emitted unchanged.
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}
		
		/// <summary>
		/// Auto-property with a getter only, initialized to an empty map so it is never null.
		/// </summary>
		System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==( UserGroupDelete left, UserGroupDelete right )
		{
			// object.Equals settles nulls first: two nulls are equal, and one null gives false.
			// Otherwise it calls the Equals(object) override.
			return object.Equals( left, right );
		}

		public static bool operator !=( UserGroupDelete left, UserGroupDelete right )
		{
			return !object.Equals( left, right );
		}

		public bool Equals( UserGroupDelete other )
		{
			// The other != null check goes through operator != and object.Equals, which settles
			// nulls without calling back here. Two deletes that share tenant, group and customer
			// but have sequence numbers 5 and 6 are unequal.
			return other != null && GetUniqueKeys().Equals( other.GetUniqueKeys() );
		}

		public override bool Equals( object obj )
		{
			return Equals( obj as UserGroupDelete );
		}

		public override int GetHashCode()
		{
			// Anonymous types hash and compare by value over their properties, so equal instances
			// hash alike. Changing any of the four after the object is stored in a hash set
			// strands it in the wrong bucket.
			return GetUniqueKeys().GetHashCode();
		}

		System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate( string groupName )
		{
			return Validator.ConvertErrorMap( this, groupName: groupName );
		}

		private object GetUniqueKeys()
		{
			return new { TenantUuid, UserGroupUuid, SequenceNumber, CustomerUuid };
		}

		private void SetUniqueKeys( object value )
		{
			// Each read is late-bound, so any object with these property names works, and a
			// missing one throws at run time. Values go through the validating setters.
			TenantUuid = ( ( dynamic ) value ).TenantUuid;
			UserGroupUuid = ( ( dynamic ) value ).UserGroupUuid;
			SequenceNumber = ( ( dynamic ) value ).SequenceNumber;
			CustomerUuid = ( ( dynamic ) value ).CustomerUuid;
		}
	}
}
