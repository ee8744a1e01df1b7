#pragma warning disable CS0105
using ProtoBuf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Microsoft.Extensions.ObjectPool;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Collections.Immutable;
using Avro;
using Avro.Generic;
using Avro.Reflect;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using LanvaRen.UEM.Messaging;
using Avro;
using Avro.Generic;
using System.Runtime.CompilerServices;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Additional context about the target Smart Group, if available.
	/// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.smart_group_context", SchemaUri="avro://uem/smart_group_context")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemSmartGroupContext", Origin="uem.smart_group_context.proto")]
	public sealed class SmartGroupContext : IEquatable<SmartGroupContext>, IComposite, IValidatable, IValidatableInternal
	{
		private global::LanvaRen.UEM.SchemaRegistry.V1.Uem.Device _DeviceField;
		private global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EnrollmentUser _UserField;
		
		[Alias("device", IsNullable=false)]
		[ProtoMember(1, Name = "device", IsRequired = false)]
		[JsonProperty("device")]
		[System.Text.Json.Serialization.JsonPropertyName("device")]
		public global::LanvaRen.UEM.SchemaRegistry.V1.Uem.Device Device
		{
			get => _DeviceField;
			set => _DeviceField = Validator.ValidateAndReturn(this, "device", value, false);
		}
		
		[Alias("user", IsNullable=false)]
		[ProtoMember(2, Name = "user", IsRequired = false)]
		[JsonProperty("user")]
		[System.Text.Json.Serialization.JsonPropertyName("user")]
		public global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EnrollmentUser User
		{
			get => _UserField;
			set => _UserField = Validator.ValidateAndReturn(this, "user", value, false);
		}
		
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		
		public static bool operator ==(SmartGroupContext left, SmartGroupContext right) => object.Equals(left, right);
		public static bool operator !=(SmartGroupContext left, SmartGroupContext right) => !object.Equals(left, right);
		public bool Equals(SmartGroupContext other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as SmartGroupContext);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
		
		private object GetUniqueKeys() => (Device, User);
		private void SetUniqueKeys(dynamic value)
		{
			Device = value.Device;
			User = value.User;
		}
	}
	/// <summary>
	/// Composite values associated with cost for the application.
	/// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemApplicationCost", Origin="uem.application.proto")]
	public sealed class ApplicationCost : IEquatable<ApplicationCost>, IApplicationEntity, IEntity, IValidatable, IValidatableInternal
	{
		private string _CurrencyField;
		private double _ValueField;
		private string _ChargeCenterField;
		
		[Alias("currency", IsNullable=false)]
		[ProtoMember(1, Name = "currency", IsRequired = false)]
		[JsonProperty("currency")]
		[System.Text.Json.Serialization.JsonPropertyName("currency")]
		public string Currency
		{
			get => _CurrencyField;
			set => _CurrencyField = Validator.ValidateAndReturn(this, "currency", value, false);
		}
		
		[Alias("value", IsNullable=false)]
		[ProtoMember(2, Name = "value", IsRequired = false)]
		[JsonProperty("value")]
		[System.Text.Json.Serialization.JsonPropertyName("value")]
		public double Value
		{
			get => _ValueField;
			set => _ValueField = Validator.ValidateAndReturn(this, "value", value, false);
		}
		
		[Alias("charge_center", IsNullable=true)]
		[ProtoMember(3, Name = "charge_center", IsRequired = false)]
		[global::ProtoBuf.NullWrappedValue]
		[JsonProperty("charge_center")]
		[System.Text.Json.Serialization.JsonPropertyName("charge_center")]
		public string ChargeCenter
		{
			get => _ChargeCenterField;
			set => _ChargeCenterField = Validator.ValidateAndReturn(this, "charge_center", value, true);
		}
		
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		
		public static bool operator ==(ApplicationCost left, ApplicationCost right) => object.Equals(left, right);
		public static bool operator !=(ApplicationCost left, ApplicationCost right) => !object.Equals(left, right);
		public bool Equals(ApplicationCost other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as ApplicationCost);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
		
		private object GetUniqueKeys() => (Currency, Value, ChargeCenter);
		private void SetUniqueKeys(dynamic value)
		{
			Currency = value.Currency;
			Value = value.Value;
			ChargeCenter = value.ChargeCenter;
		}
	}
	/// <summary>
	/// Composite values associated with the developer of the application.
	/// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(UseProtoMembersOnly = true, Name = "UemApplicationDeveloper", Origin="uem.application.proto")]
	public sealed class ApplicationDeveloper : IEquatable<ApplicationDeveloper>, IApplicationEntity, IEntity, IValidatable, IValidatableInternal
	{
		private string _NameField;
		private string _EmailAddressField;
		private string _PhoneNumberField;
		
		[Alias("name", IsNullable=true)]
		[ProtoMember(1, Name = "name", IsRequired = false)]
		[global::ProtoBuf.NullWrappedValue]
		[JsonProperty("name")]
		[System.Text.Json.Serialization.JsonPropertyName("name")]
		public string Name
		{
			get => _NameField;
			set => _NameField = Validator.ValidateAndReturn(this, "name", value, true);
		}
		
		[Alias("email_address", IsNullable=true)]
		[ProtoMember(2, Name = "email_address", IsRequired = false)]
		[global::ProtoBuf.NullWrappedValue]
		[JsonProperty("email_address")]
		[System.Text.Json.Serialization.JsonPropertyName("email_address")]
		public string EmailAddress
		{
			get => _EmailAddressField;
			set => _EmailAddressField = Validator.ValidateAndReturn(this, "email_address", value, true);
		}
		
		[Alias("phone_number", IsNullable=true)]
		[ProtoMember(3, Name = "phone_number", IsRequired = false)]
		[global::ProtoBuf.NullWrappedValue]
		[JsonProperty("phone_number")]
		[System.Text.Json.Serialization.JsonPropertyName("phone_number")]
		public string PhoneNumber
		{
			get => _PhoneNumberField;
			set => _PhoneNumberField = Validator.ValidateAndReturn(this, "phone_number", value, true);
		}
		
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		
		public static bool operator ==(ApplicationDeveloper left, ApplicationDeveloper right) => object.Equals(left, right);
		public static bool operator !=(ApplicationDeveloper left, ApplicationDeveloper right) => !object.Equals(left, right);
		public bool Equals(ApplicationDeveloper other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as ApplicationDeveloper);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();
		
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
		
		private object GetUniqueKeys() => (Name, EmailAddress, PhoneNumber);
		private void SetUniqueKeys(dynamic value)
		{
			Name = value.Name;
			EmailAddress = value.EmailAddress;
			PhoneNumber = value.PhoneNumber;
		}
	}
}
