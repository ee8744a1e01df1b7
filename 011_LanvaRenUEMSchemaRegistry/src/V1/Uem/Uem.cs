namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;
	using global::Avro;
	using global::Avro.IO;
	using global::Avro.Specific;
	using Microsoft.Extensions.ObjectPool;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using ProtoBuf;
	using System.Text.Json;
	using LanvaRen.UEM.Messaging;
	using Microsoft.Extensions.DependencyInjection;
#pragma warning disable 1591 // Disable warnings regarding missing public documentation

	[ProtoContract(Name = "UemUserCustomAttribute", Origin = "uem.enrollment_user.proto", UseProtoMembersOnly = true)]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class UserCustomAttribute: IEquatable<UserCustomAttribute>, LanvaRen.UEM.SchemaRegistry.IEntity, IUserEntity, IValidatable, IValidatableInternal
	{

		[Newtonsoft.Json.JsonProperty("key")]
		[System.Text.Json.Serialization.JsonPropertyName("key")]
		[Alias("key", IsNullable = false)]
		[ProtoMember(1, Name = "key")]
		public string Key
		{
			get { return _KeyField; }
			set { _KeyField = Validator.ValidateAndReturn(this, "key", value, false); }
		}
		private string _KeyField;

		[Newtonsoft.Json.JsonProperty("value")]
		[System.Text.Json.Serialization.JsonPropertyName("value")]
		[Alias("value", IsNullable = false)]
		[ProtoMember(2, Name = "value")]
		public string Value
		{
			get { return _ValueField; }
			set { _ValueField = Validator.ValidateAndReturn(this, "value", value, false); }
		}
		private string _ValueField;
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		public static bool operator ==(UserCustomAttribute left, UserCustomAttribute right) => object.Equals(left, right);			
		public static bool operator !=(UserCustomAttribute left, UserCustomAttribute right) => !object.Equals(left, right);			
		public bool Equals(UserCustomAttribute other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		
		public override bool Equals(object obj) => this.Equals(obj as UserCustomAttribute);
			
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<UserCustomAttribute>(this, null, groupName);

		private object GetUniqueKeys() => new { Key, Value }; 

		private void SetUniqueKeys(object value)
		{
			Key = ((dynamic)value).Key;
			Value = ((dynamic)value).Value;
		}
	}

	/// <summary>
	/// "Request by an MDM Partner (e.g. Device Configuration Service) to Create an Application on a Device"
	/// </summary>
	[Alias("uem.application_create", SchemaUri = "avro://uem/application_create")]
	[ProtoContract(Name = "UemApplicationCreate", Origin = "uem.application_create.proto", UseProtoMembersOnly = true)]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class ApplicationCreate: IEquatable<ApplicationCreate>, IApplicationEvent, IEvent, IValidatable, IValidatableInternal
	{

		[Newtonsoft.Json.JsonProperty("application")]
		[System.Text.Json.Serialization.JsonPropertyName("application")]
		[Alias("application", IsNullable = false)]
		[ProtoMember(1, Name = "application")]
		public Application Application
		{
			get { return _ApplicationField; }
			set { _ApplicationField = Validator.ValidateAndReturn(this, "application", value, false); }
		}
		private Application _ApplicationField;

		[Newtonsoft.Json.JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(2, Name = "sequence_number")]
		public long SequenceNumber
		{
			get { return _SequenceNumberField; }
			set { _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false); }
		}
		private long _SequenceNumberField;
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		public static bool operator ==(ApplicationCreate left, ApplicationCreate right) => object.Equals(left, right);			
		public static bool operator !=(ApplicationCreate left, ApplicationCreate right) => !object.Equals(left, right);			
		public bool Equals(ApplicationCreate other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		
		public override bool Equals(object obj) => this.Equals(obj as ApplicationCreate);
			
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<ApplicationCreate>(this, null, groupName);

		private object GetUniqueKeys() => new { Application, SequenceNumber }; 

		private void SetUniqueKeys(object value)
		{
			Application = ((dynamic)value).Application;
			SequenceNumber = ((dynamic)value).SequenceNumber;
		}
	}

	/// <summary>
	/// "Request by an MDM Partner (e.g. Device Configuration Service) to Delete an Application on a Device"
	/// </summary>
	[Alias("uem.application_delete", SchemaUri = "avro://uem/application_delete")]
	[ProtoContract(Name = "UemApplicationDelete", Origin = "uem.application_delete.proto", UseProtoMembersOnly = true)]
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class ApplicationDelete: IEquatable<ApplicationDelete>, IApplicationEvent, IEvent, IValidatable, IValidatableInternal
	{

		[JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid
		{
			get { return _TenantUuidField; }
			set { _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false); }
		}

		[Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = "tenant_uuid")]
		public string SerializedTenantUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid((Guid?)TenantUuid) ?? DefaultValue.For<string>(); }
			set
			{
				var v = ConvertLogicalType.FromSerializedUuid(value);
				TenantUuid = v == null ? DefaultValue.For<Guid>() : v.GetValueOrDefault();
			}
		}
		private Guid _TenantUuidField;

		[JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid ApplicationUuid
		{
			get { return _ApplicationUuidField; }
			set { _ApplicationUuidField = Validator.ValidateAndReturn(this, "application_uuid", value, false); }
		}

		[Newtonsoft.Json.JsonProperty("application_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("application_uuid")]
		[Alias("application_uuid", IsNullable = false)]
		[ProtoMember(2, Name = "application_uuid")]
		public string SerializedApplicationUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid((Guid?)ApplicationUuid) ?? DefaultValue.For<string>(); }
			set
			{
				var v = ConvertLogicalType.FromSerializedUuid(value);
				ApplicationUuid = v == null ? DefaultValue.For<Guid>() : v.GetValueOrDefault();
			}
		}
		private Guid _ApplicationUuidField;

		[Newtonsoft.Json.JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		[Alias("sequence_number", IsNullable = false)]
		[ProtoMember(3, Name = "sequence_number")]
		public long SequenceNumber
		{
			get { return _SequenceNumberField; }
			set { _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false); }
		}
		private long _SequenceNumberField;

		[JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid? CustomerUuid
		{
			get { return _CustomerUuidField; }
			set { _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true); }
		}

		[Newtonsoft.Json.JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		[Alias("customer_uuid", IsNullable = true)]
		[NullWrappedValue]
		[ProtoMember(4, Name = "customer_uuid")]
		public string SerializedCustomerUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid); }
			set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
		}
		private Guid? _CustomerUuidField;
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		public static bool operator ==(ApplicationDelete left, ApplicationDelete right) => object.Equals(left, right);			
		public static bool operator !=(ApplicationDelete left, ApplicationDelete right) => !object.Equals(left, right);			
		public bool Equals(ApplicationDelete other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		
		public override bool Equals(object obj) => this.Equals(obj as ApplicationDelete);
			
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<ApplicationDelete>(this, null, groupName);

		private object GetUniqueKeys() => new { TenantUuid, ApplicationUuid, SequenceNumber, CustomerUuid }; 

		private void SetUniqueKeys(object value)
		{
			TenantUuid = ((dynamic)value).TenantUuid;
			ApplicationUuid = ((dynamic)value).ApplicationUuid;
			SequenceNumber = ((dynamic)value).SequenceNumber;
			CustomerUuid = ((dynamic)value).CustomerUuid;
		}
	}
#pragma warning restore 1591
}
