/*
 * Holds one full-state record for an admin user: tenant and admin ids, a list of attribute
 * changes, a sequence number and an optional customer id, mapped to JSON and protobuf. Each id is
 * kept in a private Guid field and exposed twice. A typed property is hidden from JSON, and a
 * string property carries the wire name and converts to and from the Guid. Every setter passes its
 * value to Validator.ValidateAndReturn with the wire name and nullability, and the string setters
 * assign through the typed properties, so deserialized ids take the same path. Equality and
 * hashing share one anonymous key built from all five values.
 */
using Microsoft.Extensions.ObjectPool;
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using ProtoBuf;
using Microsoft.CSharp;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using Avro.Specific;
using Avro;
using Avro.IO;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
#pragma warning disable CS0169, CS0612, CS0618, CS1591, CA1033, IDE1006, IDE0004, IDE0008, IDE0017, IDE0021, IDE0029, IDE0030, IDE0031, IDE0034, IDE0051, IDE0090, IDE0270, IDE1006
#nullable enable annotations
#nullable disable warnings

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContractAttribute(Name = "UemAdminUserFullState", UseProtoMembersOnly = true, Origin = "uem.admin_user_full_state.proto")]
	[Alias("uem.admin_user_full_state", SchemaUri = "avro://uem/admin_user_full_state")]
	public sealed partial class AdminUserFullState: global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.IFullStateEvent, global::System.IEquatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.AdminUserFullState>, IValidatable, IValidatableInternal
	{
		/// <summary>
		/// object.Equals returns true for two nulls and false when only one side is null; otherwise
		/// it calls the overridden Equals(object).
		/// </summary>
		public static bool operator ==(global::LanvaRen.UEM.SchemaRegistry.V1.Uem.AdminUserFullState? left, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.AdminUserFullState? right) => object.Equals(left, right);
		public static bool operator !=(global::LanvaRen.UEM.SchemaRegistry.V1.Uem.AdminUserFullState? left, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.AdminUserFullState? right) => !object.Equals(left, right);
		
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid TenantUuid
		{
			get => _TenantUuidField;
			// The field stores whatever ValidateAndReturn returns for the value, under the wire
			// name tenant_uuid, marked non-nullable.
			set => _TenantUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
		}
		
		[Alias("tenant_uuid", IsNullable = false)]
		[global::Newtonsoft.Json.JsonPropertyAttribute("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("tenant_uuid")]
		[global::ProtoBuf.ProtoMemberAttribute(1, Name = "tenant_uuid")]
		public string? SerializedTenantUuid
		{
			// When the Guid-to-string conversion gives null, the getter falls back to
			// DefaultValue.For<string>() rather than returning that null.
			get => global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
			// A null conversion result becomes DefaultValue.For<Guid>(), and the assignment goes
			// through TenantUuid, so its validating setter runs for serialized input too.
			set => TenantUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
		}
		private global::System.Guid _TenantUuidField;
		
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid AdminUuid
		{
			get => _AdminUuidField;
			set => _AdminUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "admin_uuid", value, isNullable: false);
		}
		
		[Alias("admin_uuid", IsNullable = false)]
		[global::Newtonsoft.Json.JsonPropertyAttribute("admin_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("admin_uuid")]
		[global::ProtoBuf.ProtoMemberAttribute(2, Name = "admin_uuid")]
		public string? SerializedAdminUuid
		{
			// Same conversion and fallback as SerializedTenantUuid, applied to AdminUuid.
			get => global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(AdminUuid) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>();
			set => AdminUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value) ?? global::LanvaRen.UEM.SchemaRegistry.DefaultValue.For<global::System.Guid>();
		}
		private global::System.Guid _AdminUuidField;
		
		[Alias("attributes", IsNullable = false)]
		[global::Newtonsoft.Json.JsonPropertyAttribute("attributes")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("attributes")]
		[global::ProtoBuf.ProtoMemberAttribute(3, Name = "attributes")]
		public global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes
		{
			get => _AttributesField;
			// The list has no string counterpart and is mapped directly as protobuf field 3 and
			// JSON attributes.
			set => _AttributesField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "attributes", value, isNullable: false);
		}
		private global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _AttributesField;
		
		[Alias("sequence_number", IsNullable = false)]
		[global::Newtonsoft.Json.JsonPropertyAttribute("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("sequence_number")]
		[global::ProtoBuf.ProtoMemberAttribute(4, Name = "sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			// A plain long with no conversion step, validated under sequence_number as
			// non-nullable.
			set => _SequenceNumberField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false);
		}
		private long _SequenceNumberField;
		
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public global::System.Guid? CustomerUuid
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
		}
		
		[Alias("customer_uuid", IsNullable = true)]
		[global::Newtonsoft.Json.JsonPropertyAttribute("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("customer_uuid")]
		[global::ProtoBuf.ProtoMemberAttribute(5, Name = "customer_uuid")]
		[global::ProtoBuf.NullWrappedValueAttribute()]
		public string? SerializedCustomerUuid
		{
			// Unlike the required ids, there is no default fallback here, so a null CustomerUuid
			// serializes as null and a null string sets CustomerUuid back to null.
			get => global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedUuid(value);
		}
		private global::System.Guid? _CustomerUuidField;
		/// <summary>
		/// Each instance gets its own empty dictionary, exposed only through the
		/// IValidatableInternal interface.
		/// </summary>
		global::System.Collections.Generic.IDictionary<string, object?> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		/// <summary>
		/// Equality compares the five fields through an anonymous object, and each member uses its
		/// type's default equality. Attributes is wrapped so that two instances match when their
		/// lists hold equal contents.
		/// </summary>
		public bool Equals(global::LanvaRen.UEM.SchemaRegistry.V1.Uem.AdminUserFullState? other) => (other is not null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		/// <summary>
		/// The as cast yields null for any other type, so Equals returns false in that case.
		/// </summary>
		public override bool Equals(object? obj) => Equals(obj as global::LanvaRen.UEM.SchemaRegistry.V1.Uem.AdminUserFullState);
		/// <summary>
		/// The hash comes from the same key as Equals, so equal instances hash alike. Because every
		/// property is settable, changing one after the instance is stored in a hash-based
		/// collection changes its hash.
		/// </summary>
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		
		/// <summary>
		/// Delegates to Validator.ConvertErrorMap with this instance, a default second argument and
		/// the given group name.
		/// </summary>
		global::System.Collections.Immutable.IImmutableDictionary<string, object?> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string? groupName) => global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, default, groupName);
		
		/// <summary>
		/// Anonymous types compare their members in declaration order with default equality. For
		/// example, two instances with the same ids, equal attribute lists, sequence 5 and null
		/// customer ids are equal, but setting a customer id on only one makes them unequal.
		/// </summary>
		private object GetUniqueKeys() => new { TenantUuid, AdminUuid, Attributes = CollectionKey.Of(Attributes), SequenceNumber, CustomerUuid };
		/// <summary>
		/// The dynamic argument is bound at runtime. It must expose all five member names, or the
		/// runtime binder throws. Values are assigned through the public setters, in the order
		/// tenant, admin, attributes, sequence and customer, so each one is validated as it is set.
		/// </summary>
		private void SetUniqueKeys(dynamic value)
		{
			TenantUuid = value.TenantUuid;
			AdminUuid = value.AdminUuid;
			Attributes = value.Attributes;
			SequenceNumber = value.SequenceNumber;
			CustomerUuid = value.CustomerUuid;
		}
	}
}
