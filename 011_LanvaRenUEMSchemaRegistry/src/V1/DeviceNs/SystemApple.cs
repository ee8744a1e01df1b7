/*
 * Two generated data classes describe an Apple device's system record and the managed device
 * attestation nested inside it, serializable through Newtonsoft.Json, System.Text.Json and
 * protobuf-net. Every property setter passes the incoming value and its wire name to
 * Validator.ValidateAndReturn and stores what comes back, and Validate hands the instance to
 * Validator.ConvertErrorMap to build its result. Equality and hashing compare all property values
 * through an anonymous object. Timestamps are held as nullable DateTimeOffset but cross the wire
 * as ISO 8601 UTC strings through twin string properties.
 */
using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	#region SystemApple.cs

	/// <summary>
	/// Root record whose only value is the nested attestation; because its equality uses the nested
	/// object's own Equals, two records are equal when their attestations match field by field.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode( "LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199" )]
	[ProtoContractAttribute(UseProtoMembersOnly = true, Name = @"DeviceSystemApple", Origin = @"device_ns.system.proto")]
	public sealed class SystemApple : IEquatable<SystemApple>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
	{
		#region Properties
        
        private SystemAppleManagedDeviceAttestation _ManagedDeviceAttestationField;

		[ JsonProperty( "managed_device_attestation" ) ]
		[ JsonPropertyName( "managed_device_attestation" ) ]
		[ Alias( "managed_device_attestation", IsNullable = true ) ]
		[ ProtoMember( 1, Name = @"managed_device_attestation" ) ]
		public SystemAppleManagedDeviceAttestation ManagedDeviceAttestation
		{
			get => _ManagedDeviceAttestationField;
			// The setter's wire name matches the JsonProperty and Alias names, so whatever
			// Validator records can be tied to the serialized field.
			set => _ManagedDeviceAttestationField = Validator.ValidateAndReturn( this, "managed_device_attestation", value, true );
		}
		#endregion

		#region Validatable
		/// <summary>
		/// Each instance owns its own dictionary, created with the object, and exposed only through
		/// the explicit IValidatableInternal interface.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		#endregion

		#region Operators
		
		public static bool operator ==( SystemApple left, SystemApple right )
		{
			// object.Equals returns true for two nulls and false when only one side is null, so
			// this operator never calls Equals on a null reference; otherwise it defers to the
			// overridden Equals.
			return object.Equals( left, right );
		}

		public static bool operator !=( SystemApple left, SystemApple right )
		{
			return object.Equals( left, right ) == false;
		}
		#endregion

		#region Equality

		public bool Equals( SystemApple other )
		{
			// The null test uses the overloaded != operator, which returns early on null without
			// calling back into this method, so there is no recursion.
			return other != null && GetUniqueKeys().Equals( other.GetUniqueKeys() );
		}

		public override bool Equals( object obj )
		{
			// The "as" cast yields null for any other type, so comparing with a non-SystemApple
			// object returns false.
			return Equals( obj as SystemApple );
		}

		public override int GetHashCode()
		{
			// Built from the same anonymous object as Equals, so equal instances hash alike; since
			// the hash changes whenever a property changes, instances should stay unchanged while
			// used as dictionary or set keys.
			return GetUniqueKeys().GetHashCode();
		}
		#endregion

		#region Overrides

		IImmutableDictionary<string, object> IValidatable.Validate( string groupName )
		{
			return Validator.ConvertErrorMap( this, null, groupName );
		}
		#endregion

		#region Internals

		private object GetUniqueKeys()
		{
			// Anonymous types compare each member with its default equality comparer and combine
			// member hashes, giving value semantics over every listed property.
			return new  
			{
				ManagedDeviceAttestation 
			};
		}

		private void SetUniqueKeys( dynamic value )
		{
			// Reads from a dynamic object at run time, so the argument only needs a member with
			// this name; assignment goes through the setter, so validation still runs.
			ManagedDeviceAttestation = value.ManagedDeviceAttestation;
		}
		#endregion
	}
	#endregion
	#region SystemAppleManagedDeviceAttestation.cs

	/// <summary>
	/// Attestation details for a managed Apple device; with UseProtoMembersOnly, protobuf writes
	/// only the members carrying ProtoMember, which is why the DateTimeOffset properties reach the
	/// wire through their string twins.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCode( "LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199" )]
	[ProtoContractAttribute(UseProtoMembersOnly = true, Name = @"DeviceSystemAppleManagedDeviceAttestation", Origin = @"device_ns.system.proto")]
	public sealed class SystemAppleManagedDeviceAttestation : IEquatable<SystemAppleManagedDeviceAttestation>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
	{
		#region Properties
        
        private global::System.Nullable<global::System.DateTimeOffset> _CertificateValidSinceField;

		/// <summary>
		/// Ignored by both JSON libraries and carrying no ProtoMember, so this typed value is never
		/// serialized directly; SerializedCertificateValidSince carries it instead.
		/// </summary>
		[ Newtonsoft.Json.JsonIgnore ]
		[ global::System.Text.Json.Serialization.JsonIgnore ]
		public global::System.Nullable<global::System.DateTimeOffset> CertificateValidSince
		{
			get => _CertificateValidSinceField;
			set => _CertificateValidSinceField = Validator.ValidateAndReturn( this, "certificate_valid_since", value, true );
		}

		/// <summary>
		/// The string twin holds the JSON name and protobuf tag 1; NullWrappedValue marks it as a
		/// nullable wrapped value.
		/// </summary>
		[ ProtoMember( 1, Name = @"certificate_valid_since" ) ]
		[ Alias( "certificate_valid_since", IsNullable = true ) ]
		[ NullWrappedValue ]
		[JsonProperty("certificate_valid_since")]
		[JsonPropertyName("certificate_valid_since")]
		public string SerializedCertificateValidSince
		{
			// Converted on every read, so the string always reflects the current typed value
			// rather than a cached copy.
			get => ConvertLogicalType.ToSerializedIso8601Utc( CertificateValidSince );
			// Parsing assigns the typed property, so incoming strings go through the same
			// validation under "certificate_valid_since".
			set => CertificateValidSince = ConvertLogicalType.FromSerializedIso8601Utc( value );
		}
        
        private global::System.Nullable<global::System.DateTimeOffset> _CertificateValidTillField;

		[ Newtonsoft.Json.JsonIgnore ]
		[ global::System.Text.Json.Serialization.JsonIgnore ]
		public global::System.Nullable<global::System.DateTimeOffset> CertificateValidTill
		{
			get => _CertificateValidTillField;
			set => _CertificateValidTillField = Validator.ValidateAndReturn( this, "certificate_valid_till", value, true );
		}

		/// <summary>
		/// Same pattern as the earlier timestamp: tag 2 on the wire, with the typed
		/// CertificateValidTill holding the value.
		/// </summary>
		[ ProtoMember( 2, Name = @"certificate_valid_till" ) ]
		[ Alias( "certificate_valid_till", IsNullable = true ) ]
		[ NullWrappedValue ]
		[JsonProperty("certificate_valid_till")]
		[JsonPropertyName("certificate_valid_till")]
		public string SerializedCertificateValidTill
		{
			get => ConvertLogicalType.ToSerializedIso8601Utc( CertificateValidTill );
			set => CertificateValidTill = ConvertLogicalType.FromSerializedIso8601Utc( value );
		}
        
        /// <summary>
        /// Nullable enum, so a missing status stays null instead of falling back to the enum's zero
        /// member.
        /// </summary>
        private global::System.Nullable<SupportedSystemAppleManagedDeviceAttestationStatus> _StatusField;

		[ JsonProperty( "status" ) ]
		[ JsonPropertyName( "status" ) ]
		[ Alias( "status", IsNullable = true ) ]
		[ ProtoMember( 3, Name = @"status" ) ]
		public global::System.Nullable<SupportedSystemAppleManagedDeviceAttestationStatus> Status
		{
			get => _StatusField;
			set => _StatusField = Validator.ValidateAndReturn( this, "status", value, true );
		}

        private global::System.Nullable<global::System.DateTimeOffset> _LastReceivedAttestedAtField;

		[ Newtonsoft.Json.JsonIgnore ]
		[ global::System.Text.Json.Serialization.JsonIgnore ]
		public global::System.Nullable<global::System.DateTimeOffset> LastReceivedAttestedAt
		{
			get => _LastReceivedAttestedAtField;
			set => _LastReceivedAttestedAtField = Validator.ValidateAndReturn( this, "last_received_attested_at", value, true );
		}

		/// <summary>
		/// Tag 4 carries LastReceivedAttestedAt as an ISO 8601 UTC string in the same way as the
		/// certificate dates.
		/// </summary>
		[ ProtoMember( 4, Name = @"last_received_attested_at" ) ]
		[ Alias( "last_received_attested_at", IsNullable = true ) ]
		[ NullWrappedValue ]
		[JsonProperty("last_received_attested_at")]
		[JsonPropertyName("last_received_attested_at")]
		public string SerializedLastReceivedAttestedAt
		{
			get => ConvertLogicalType.ToSerializedIso8601Utc( LastReceivedAttestedAt );
			set => LastReceivedAttestedAt = ConvertLogicalType.FromSerializedIso8601Utc( value );
		}
        
        private string _CompromisedReasonField;

		[ JsonProperty( "compromised_reason" ) ]
		[ JsonPropertyName( "compromised_reason" ) ]
		[ Alias( "compromised_reason", IsNullable = true ) ]
		[ ProtoMember( 5, Name = @"compromised_reason" ) ]
		[ NullWrappedValue ]
		public string CompromisedReason
		{
			get => _CompromisedReasonField;
			set => _CompromisedReasonField = Validator.ValidateAndReturn( this, "compromised_reason", value, true );
		}
        
        private global::System.Nullable<bool> _IsAppleSiliconField;

		[ JsonProperty( "is_apple_silicon" ) ]
		[ JsonPropertyName( "is_apple_silicon" ) ]
		[ Alias( "is_apple_silicon", IsNullable = true ) ]
		[ ProtoMember( 6, Name = @"is_apple_silicon" ) ]
		[ NullWrappedValue ]
		public global::System.Nullable<bool> IsAppleSilicon
		{
			get => _IsAppleSiliconField;
			set => _IsAppleSiliconField = Validator.ValidateAndReturn( this, "is_apple_silicon", value, true );
		}
		#endregion

		#region Validatable
		/// <summary>
		/// Separate per-instance dictionary, as in SystemApple; it is not part of GetUniqueKeys and
		/// so takes no part in equality.
		/// </summary>
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		#endregion

		#region Operators
		
		public static bool operator ==( SystemAppleManagedDeviceAttestation left, SystemAppleManagedDeviceAttestation right )
		{
			return object.Equals( left, right );
		}

		public static bool operator !=( SystemAppleManagedDeviceAttestation left, SystemAppleManagedDeviceAttestation right )
		{
			return object.Equals( left, right ) == false;
		}
		#endregion

		#region Equality

		public bool Equals( SystemAppleManagedDeviceAttestation other )
		{
			// Compares all six properties, including the typed timestamps rather than their
			// strings, so two values for the same instant compare by DateTimeOffset equality.
			return other != null && GetUniqueKeys().Equals( other.GetUniqueKeys() );
		}

		public override bool Equals( object obj )
		{
			return Equals( obj as SystemAppleManagedDeviceAttestation );
		}

		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}
		#endregion

		#region Overrides

		IImmutableDictionary<string, object> IValidatable.Validate( string groupName )
		{
			return Validator.ConvertErrorMap( this, null, groupName );
		}

		#endregion

		#region Internals

		private object GetUniqueKeys()
		{
			// The order and names here must match SetUniqueKeys, which reads the same member names
			// back from a dynamic source.
			return new  
			{
				CertificateValidSince, 
				CertificateValidTill, 
				Status, 
				LastReceivedAttestedAt, 
				CompromisedReason, 
				IsAppleSilicon 
			};
		}

		/// <summary>
		/// Assigns in declaration order through each setter, so validation runs once per field; a
		/// source lacking any of these members fails at run time when that member is read.
		/// </summary>
		private void SetUniqueKeys( dynamic value )
		{
			CertificateValidSince = value.CertificateValidSince;
			CertificateValidTill = value.CertificateValidTill;
			Status = value.Status;
			LastReceivedAttestedAt = value.LastReceivedAttestedAt;
			CompromisedReason = value.CompromisedReason;
			IsAppleSilicon = value.IsAppleSilicon;
		}
		#endregion
	}
	#endregion
}
