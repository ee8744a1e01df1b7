/*
 * Holds one record of a device's cellular details as nullable fields that can be written as
 * Avro-registered, protobuf or JSON data. Every property setter hands the record, the field's
 * schema name and the incoming value to Validator.ValidateAndReturn, and stores what that call
 * returns, so each assignment made through a property takes the same path. Timestamps are kept as
 * DateTimeOffset? values that both JSON libraries skip, while computed string twins carry them on
 * the wire through ConvertLogicalType. The static constructor registers rules that report the two
 * obsolete flags whenever they hold a value. Equality and hashing are both derived from one key
 * object built from the fields.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
	using global::System;
	using global::System.Collections;
	using global::System.Collections.Generic;
	using global::System.Collections.Immutable;
	using global::System.Linq.Expressions;
	using global::System.Text.Json.Serialization;
	using Microsoft.Extensions.ObjectPool;
	using global::Avro;
	using global::Avro.Generic;
	using global::Avro.Specific;
	using Newtonsoft.Json;

	/// <summary>
	/// Tags the class with its schema name and URI; with UseProtoMembersOnly the protobuf contract
	/// takes only members marked ProtoMember, so a property added without that attribute is left
	/// out of the protobuf form.
	/// </summary>
	[Alias("device_ns.cell_information", SchemaUri = "avro://device_ns/cell_information")]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContractAttribute(Name=@"DeviceCellInformation", Origin="device_ns.cell_information.proto", UseProtoMembersOnly=true)]
	public sealed class CellInformation : global::System.IEquatable<CellInformation>, global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.IDeviceEntity, IEntity, IValidatable, IValidatableInternal
	{
		/// <summary>
		/// The identifier associated with the card provisioned on the device. Example - iccid on iOS.
		/// </summary>
		private string _CardIdentifierField;
		/// <summary>
		/// The Alias name, the protobuf name and both JSON names are the same snake_case key that
		/// the setter passes to the validator; the tag number 1 identifies the field in protobuf
		/// data, so renumbering it changes the wire format.
		/// </summary>
		[Alias("card_identifier", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(1,  Name=@"card_identifier")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("card_identifier")]
		[global::System.Text.Json.Serialization.JsonPropertyName("card_identifier")]
		public string CardIdentifier
		{
			get
			{
				return this._CardIdentifierField;
			}
			set
			{
				// The validator receives this record, the field name and the value, and its return
				// value rather than the raw argument is what gets stored; every other setter in
				// the class follows the same pattern.
				this._CardIdentifierField = Validator.ValidateAndReturn(this, "card_identifier", value, true);
			}
		}
		
		/// <summary>
		/// The name of the current carrier.
		/// </summary>
		private string _CurrentCarrierField;
		[Alias("current_carrier", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(2,  Name=@"current_carrier")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("current_carrier")]
		[global::System.Text.Json.Serialization.JsonPropertyName("current_carrier")]
		public string CurrentCarrier
		{
			get
			{
				return this._CurrentCarrierField;
			}
			set
			{
				this._CurrentCarrierField = Validator.ValidateAndReturn(this, "current_carrier", value, true);
			}
		}
		
		/// <summary>
		/// The name of home carrier.
		/// </summary>
		private string _HomeCarrierField;
		[Alias("home_carrier", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(3,  Name=@"home_carrier")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("home_carrier")]
		[global::System.Text.Json.Serialization.JsonPropertyName("home_carrier")]
		public string HomeCarrier
		{
			get
			{
				return this._HomeCarrierField;
			}
			set
			{
				this._HomeCarrierField = Validator.ValidateAndReturn(this, "home_carrier", value, true);
			}
		}
		
		/// <summary>
		/// Nullable flags keep null as a state separate from false, and the null-wrapped protobuf
		/// attribute lets that null be carried in the protobuf form as well.
		/// </summary>
		private bool? _IsDataRoamingEnabledField;
		[Alias("is_data_roaming_enabled", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(4,  Name=@"is_data_roaming_enabled")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("is_data_roaming_enabled")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_data_roaming_enabled")]
		public bool? IsDataRoamingEnabled
		{
			get
			{
				return this._IsDataRoamingEnabledField;
			}
			set
			{
				this._IsDataRoamingEnabledField = Validator.ValidateAndReturn(this, "is_data_roaming_enabled", value, true);
			}
		}
		
		private bool? _IsPersonalHotspotEnabledField;
		[Alias("is_personal_hotspot_enabled", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(5,  Name=@"is_personal_hotspot_enabled")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("is_personal_hotspot_enabled")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_personal_hotspot_enabled")]
		public bool? IsPersonalHotspotEnabled
		{
			get
			{
				return this._IsPersonalHotspotEnabledField;
			}
			set
			{
				this._IsPersonalHotspotEnabledField = Validator.ValidateAndReturn(this, "is_personal_hotspot_enabled", value, true);
			}
		}
		
		private bool? _IsRoamingField;
		[Alias("is_roaming", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(6,  Name=@"is_roaming")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("is_roaming")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_roaming")]
		public bool? IsRoaming
		{
			get
			{
				return this._IsRoamingField;
			}
			set
			{
				this._IsRoamingField = Validator.ValidateAndReturn(this, "is_roaming", value, true);
			}
		}
		
		private bool? _IsVoiceRoamingEnabledField;
		[Alias("is_voice_roaming_enabled", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(7,  Name=@"is_voice_roaming_enabled")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("is_voice_roaming_enabled")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_voice_roaming_enabled")]
		public bool? IsVoiceRoamingEnabled
		{
			get
			{
				return this._IsVoiceRoamingEnabledField;
			}
			set
			{
				this._IsVoiceRoamingEnabledField = Validator.ValidateAndReturn(this, "is_voice_roaming_enabled", value, true);
			}
		}
		
		private string _PhoneNumberField;
		[Alias("phone_number", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(8,  Name=@"phone_number")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("phone_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("phone_number")]
		public string PhoneNumber
		{
			get
			{
				return this._PhoneNumberField;
			}
			set
			{
				this._PhoneNumberField = Validator.ValidateAndReturn(this, "phone_number", value, true);
			}
		}
		
		private string _ImeiField;
		[Alias("imei", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(9,  Name=@"imei")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("imei")]
		[global::System.Text.Json.Serialization.JsonPropertyName("imei")]
		public string Imei
		{
			get
			{
				return this._ImeiField;
			}
			set
			{
				this._ImeiField = Validator.ValidateAndReturn(this, "imei", value, true);
			}
		}
		
		/// <summary>
		/// Will be deprecated
		/// </summary>
		private bool? _IsEsimField;
		[Obsolete]
		[Alias("is_esim", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(10,  Name=@"is_esim")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("is_esim")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_esim")]
		public bool? IsEsim
		{
			get
			{
				return this._IsEsimField;
			}
			set
			{
				this._IsEsimField = Validator.ValidateAndReturn(this, "is_esim", value, true);
			}
		}
		
		private bool? _IsEnabledField;
		[Alias("is_enabled", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(11,  Name=@"is_enabled")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("is_enabled")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_enabled")]
		public bool? IsEnabled
		{
			get
			{
				return this._IsEnabledField;
			}
			set
			{
				this._IsEnabledField = Validator.ValidateAndReturn(this, "is_enabled", value, true);
			}
		}
		
		/// <summary>
		/// Will be deprecated
		/// </summary>
		private bool? _IsManagedField;
		/// <summary>
		/// Obsolete like IsEsim, and covered by the second rule in the static constructor.
		/// </summary>
		[Obsolete]
		[Alias("is_managed", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(12,  Name=@"is_managed")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("is_managed")]
		[global::System.Text.Json.Serialization.JsonPropertyName("is_managed")]
		public bool? IsManaged
		{
			get
			{
				return this._IsManagedField;
			}
			set
			{
				this._IsManagedField = Validator.ValidateAndReturn(this, "is_managed", value, true);
			}
		}
		
		/// <summary>
		/// The date/time carrier profile cell settings were provisioned to device.
		/// </summary>
		private global::System.DateTimeOffset? _ProvisionedAtField;
		/// <summary>
		/// Typed value used by code and by the equality key; both JSON libraries skip it, and the
		/// string twin below is what gets written and read under provisioned_at.
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.DateTimeOffset? ProvisionedAt
		{
			get
			{
				return this._ProvisionedAtField;
			}
			set
			{
				// Passes the same field name as the twin's Alias, so a value set through either
				// property is validated under provisioned_at.
				this._ProvisionedAtField = Validator.ValidateAndReturn(this, "provisioned_at", value, true);
			}
		}

		/// <summary>
		/// Wire form of ProvisionedAt with no backing field of its own: reading converts the
		/// current value through ToSerializedIso8601Utc, and writing parses the string with
		/// FromSerializedIso8601Utc and assigns the result through the ProvisionedAt setter, so
		/// validation runs once per write.
		/// </summary>
		[Alias("provisioned_at", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(13,  Name=@"provisioned_at")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("provisioned_at")]
		[global::System.Text.Json.Serialization.JsonPropertyName("provisioned_at")]
		public string SerializedProvisionedAt
		{
			get { return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(this.ProvisionedAt); }
			set { this.ProvisionedAt = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value); }
		}
		
		/// <summary>
		/// The sim cards provisioned on the device and whether it is an esim or physical sim.
		/// </summary>
		private global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedCellInformationSimType? _SimTypeField;
		/// <summary>
		/// Unlike the nullable scalar properties, this enum-valued property and the service
		/// subscriptions list carry no NullWrappedValue attribute.
		/// </summary>
		[Alias("sim_type", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(14,  Name=@"sim_type")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("sim_type")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sim_type")]
		public global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedCellInformationSimType? SimType
		{
			get
			{
				return this._SimTypeField;
			}
			set
			{
				this._SimTypeField = Validator.ValidateAndReturn(this, "sim_type", value, true);
			}
		}
		
		/// <summary>
		/// The id associated with the sim data plan. The id is used to uniquely identify a cellular account.
		/// </summary>
		private int? _SubscriptionIdField;
		[Alias("subscription_id", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(15,  Name=@"subscription_id")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("subscription_id")]
		[global::System.Text.Json.Serialization.JsonPropertyName("subscription_id")]
		public int? SubscriptionId
		{
			get
			{
				return this._SubscriptionIdField;
			}
			set
			{
				this._SubscriptionIdField = Validator.ValidateAndReturn(this, "subscription_id", value, true);
			}
		}
		
		/// <summary>
		/// Starts null because no list is created here, so readers must handle a null list as well
		/// as an empty one.
		/// </summary>
		private global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.CellInformationServiceSubscription> _ServiceSubscriptionsField;
		[Alias("service_subscriptions", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(16,  Name=@"service_subscriptions")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("service_subscriptions")]
		[global::System.Text.Json.Serialization.JsonPropertyName("service_subscriptions")]
		public global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.CellInformationServiceSubscription> ServiceSubscriptions
		{
			get
			{
				return this._ServiceSubscriptionsField;
			}
			set
			{
				this._ServiceSubscriptionsField = Validator.ValidateAndReturn(this, "service_subscriptions", value, true);
			}
		}
		
		/// <summary>
		/// The timestamp of when the record was first recorded.
		/// </summary>
		private global::System.DateTimeOffset? _FirstSeenAtField;
		/// <summary>
		/// Hidden from JSON in the same way as ProvisionedAt; SerializedFirstSeenAt below carries
		/// it on the wire.
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.DateTimeOffset? FirstSeenAt
		{
			get
			{
				return this._FirstSeenAtField;
			}
			set
			{
				this._FirstSeenAtField = Validator.ValidateAndReturn(this, "first_seen_at", value, true);
			}
		}

		/// <summary>
		/// Same pattern as SerializedProvisionedAt: a computed string over FirstSeenAt holding
		/// protobuf tag 17, and a write goes through the FirstSeenAt setter and its first_seen_at
		/// validation.
		/// </summary>
		[Alias("first_seen_at", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(17,  Name=@"first_seen_at")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("first_seen_at")]
		[global::System.Text.Json.Serialization.JsonPropertyName("first_seen_at")]
		public string SerializedFirstSeenAt
		{
			get { return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(this.FirstSeenAt); }
			set { this.FirstSeenAt = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value); }
		}
		
		/// <summary>
		/// The timestamp of when the record was last recorded.
		/// </summary>
		private global::System.DateTimeOffset? _LastSeenAtField;
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.DateTimeOffset? LastSeenAt
		{
			get
			{
				return this._LastSeenAtField;
			}
			set
			{
				this._LastSeenAtField = Validator.ValidateAndReturn(this, "last_seen_at", value, true);
			}
		}

		/// <summary>
		/// Computed twin of LastSeenAt on tag 18; its getter returns whatever
		/// ToSerializedIso8601Utc produces for the current value, including when that value is
		/// null.
		/// </summary>
		[Alias("last_seen_at", IsNullable = true)]
		[global::ProtoBuf.ProtoMemberAttribute(18,  Name=@"last_seen_at")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("last_seen_at")]
		[global::System.Text.Json.Serialization.JsonPropertyName("last_seen_at")]
		public string SerializedLastSeenAt
		{
			get { return global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(this.LastSeenAt); }
			set { this.LastSeenAt = global::LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value); }
		}
		
		/// <summary>
		/// Created once per instance and never replaced; because it is implemented explicitly, it
		/// is reachable only through an IValidatableInternal reference, not through a
		/// CellInformation variable.
		/// </summary>
		global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();


		

		/// <summary>
		/// Runs once, before the first instance is built or any static member is used, so the rules
		/// apply to every record. Each rule returns a message for any non-null value and null
		/// otherwise: IsEsim = false yields "IsEsim has been deprecated.", while IsEsim = null
		/// yields no message.
		/// </summary>
		static CellInformation()
		{
			#pragma warning disable CS0612
			Validator.RuleFor(s => s.IsEsim, (CellInformation _, bool? val) => val != null ? "IsEsim has been deprecated." : null);
			#pragma warning restore CS0612
			
			#pragma warning disable CS0612
			Validator.RuleFor(s => s.IsManaged, (CellInformation _, bool? val) => val != null ? "IsManaged has been deprecated." : null);
			#pragma warning restore CS0612
			
		}
		
	
		/// <summary>
		/// object.Equals returns true when both sides are the same reference or both are null and
		/// false when only one is null; otherwise it calls the overridden Equals, so neither
		/// operator throws on null operands.
		/// </summary>
		public static bool operator==(CellInformation left, CellInformation right) => object.Equals(left, right);
		
		public static bool operator!=(CellInformation left, CellInformation right) => !object.Equals(left, right);
		
		/// <summary>
		/// The other != null test goes through the operator above, which ends in
		/// object.Equals(other, null) and returns without calling this method again. Two records
		/// are equal when their key objects match field by field, so separate instances holding
		/// identical values compare equal.
		/// </summary>
		public bool Equals(CellInformation other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
		
		public override bool Equals(object obj) => this.Equals(obj as CellInformation);
		
		/// <summary>
		/// Hashes the same key object that Equals compares, so equal records always hash alike;
		/// changing a property after the record is placed in a hash set or used as a dictionary key
		/// changes its hash.
		/// </summary>
		public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();
		
		
		/// <summary>
		/// Hands this record and the group name to Validator.ConvertErrorMap, with null as the
		/// middle argument, and returns that call's immutable result.
		/// </summary>
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);
		
		#pragma warning disable CS0612
		/// <summary>
		/// Equality and hashing are built from this anonymous object, whose Equals and GetHashCode
		/// combine every listed property in order. ServiceSubscriptions is compared item by item,
		/// so separate lists holding the same items match. A
		/// property added to the class but not listed here is ignored by ==, Equals and
		/// GetHashCode.
		/// </summary>
		private object GetUniqueKeys() => new { this.CardIdentifier, this.CurrentCarrier, this.HomeCarrier, this.IsDataRoamingEnabled, this.IsPersonalHotspotEnabled, this.IsRoaming, this.IsVoiceRoamingEnabled, this.PhoneNumber, this.Imei, this.IsEsim, this.IsEnabled, this.IsManaged, this.ProvisionedAt, this.SimType, this.SubscriptionId, ServiceSubscriptions = CollectionKey.Of(this.ServiceSubscriptions), this.FirstSeenAt, this.LastSeenAt };

		/// <summary>
		/// Reads each member by name from the given object at run time and assigns it through the
		/// public setter, so every field passes through its validator again; if a member is
		/// missing, the call fails with a runtime binder error, and each cast must fit that
		/// member's actual type.
		/// </summary>
		private void SetUniqueKeys(object value)
		{
			CardIdentifier = (string) ((dynamic) value).CardIdentifier;
			CurrentCarrier = (string) ((dynamic) value).CurrentCarrier;
			HomeCarrier = (string) ((dynamic) value).HomeCarrier;
			IsDataRoamingEnabled = (bool?) ((dynamic) value).IsDataRoamingEnabled;
			IsPersonalHotspotEnabled = (bool?) ((dynamic) value).IsPersonalHotspotEnabled;
			IsRoaming = (bool?) ((dynamic) value).IsRoaming;
			IsVoiceRoamingEnabled = (bool?) ((dynamic) value).IsVoiceRoamingEnabled;
			PhoneNumber = (string) ((dynamic) value).PhoneNumber;
			Imei = (string) ((dynamic) value).Imei;
			IsEsim = (bool?) ((dynamic) value).IsEsim;
			IsEnabled = (bool?) ((dynamic) value).IsEnabled;
			IsManaged = (bool?) ((dynamic) value).IsManaged;
			ProvisionedAt = (global::System.DateTimeOffset?) ((dynamic) value).ProvisionedAt;
			SimType = (global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedCellInformationSimType?) ((dynamic) value).SimType;
			SubscriptionId = (int?) ((dynamic) value).SubscriptionId;
			ServiceSubscriptions = (global::System.Collections.Generic.IList<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.CellInformationServiceSubscription>) ((dynamic) value).ServiceSubscriptions;
			FirstSeenAt = (global::System.DateTimeOffset?) ((dynamic) value).FirstSeenAt;
			LastSeenAt = (global::System.DateTimeOffset?) ((dynamic) value).LastSeenAt;
		}
		#pragma warning restore CS0612
	}
}
#pragma warning restore CS1591
