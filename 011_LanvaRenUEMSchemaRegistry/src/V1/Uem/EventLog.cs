using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Avro;
using Avro.Specific;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.SchemaRegistry;
using LanvaRen.UEM.SchemaRegistry.V1;
using LanvaRen.UEM.SchemaRegistry.V1.EventLogNs;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using ProtoBuf;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
	[ProtoContract(Name = "UemEventLog", UseProtoMembersOnly = true, Origin = "uem.event_log.proto")]
	[Alias("uem.event_log", SchemaUri = "avro://uem/event_log")]
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public sealed class EventLog : IMessage, IMessageBase, IComparable<EventLog>, IEquatable<EventLog>, IAudit, IEventLogAudit, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
	{
		private static readonly string Identifier = "uuid";
		private static readonly string UserId = "user_id";
		private static readonly string UserName = "user_name";
		private static readonly string ImpersonatingActor = "impersonating_actor";
		private static readonly string CorrelationIdKey = "correlation_id";
		private static readonly string DeviceIdentifierKey = "device_uuid";
		private static readonly string DeviceFriendlyNameKey = "device_friendly_name";
		private static readonly string EnrollmentUserIdentifierKey = "enrollment_user_uuid";
		private static readonly string EnrollmentUserFullNameKey = "enrollment_user_full_name";
		private static readonly string EnrollmentUserIdKey = "enrollment_user_id";

		private System.Guid _UuidField;
		private System.Guid _TenantUuidField;
		private System.DateTimeOffset _CreatedAtField;
		private EventLogOrganizationGroup _OrganizationGroupField;
		private ActorTypes _ActorTypeField;
		private LanvaRen.UEM.SchemaRegistry.V1.EventLogNs.Event _EventField;
		private IDictionary<string, string> _ActorContextField;
		private IDictionary<string, string> _EventContextField;
		private IList<AttributeChanged> _AttributesChangedField;

		#region ActorType methods
		/// <summary>
		/// Sets the actor identifier into the ActorContext, initializing as necessary.
		/// </summary>
		/// <param name="actorIdentifier">Can be empty; in which case the key is removed from context.</param>
		public void SetActorIdentifier(System.Guid actorIdentifier)
		{
			if (actorIdentifier == Guid.Empty)
				SetActorContext(Identifier, string.Empty);
			else
				SetActorContext(Identifier, actorIdentifier.ToString());
		}

		public System.Guid GetActorIdentifier()
		{
			if (!Guid.TryParse(GetFromActorContext(Identifier), out Guid guid))
				return Guid.Empty;
			return guid;
		}

		/// <summary>
		/// Sets the actor name into the ActorContext, initializing as necessary.
		/// </summary>
		/// <param name="actorName">Can be null; in which case the key is removed from context.</param>
		public void SetActorUserId(string actorName)
		{
			SetActorContext(UserId, actorName);
		}

		public string GetActorUserId()
		{
			return GetFromActorContext(UserId);
		}

		/// <summary>
		/// Sets the actor name into the ActorContext, initializing as necessary.
		/// </summary>
		/// <param name="actorName">Can be null; in which case the key is removed from context.</param>
		public void SetActorUserName(string actorName)
		{
			SetActorContext(UserName, actorName);
		}

		public string GetActorUserName()
		{
			return GetFromActorContext(UserName);
		}

		/// <summary>
		/// Sets the actor name into the ActorContext, initializing as necessary.
		/// </summary>
		/// <param name="actorName">Can be null; in which case the key is removed from context.</param>
		public void SetImpersonatingActor(string actorName)
		{
			SetActorContext(ImpersonatingActor, actorName);
		}

		public string GetImpersonatingActor()
		{
			return GetFromActorContext(ImpersonatingActor);
		}
		#endregion

		#region ActorContext methods
		/// <summary>
		/// Sets a key-value pair to ActorContext, initializing as necessary.
		/// </summary>
		/// <param name="key">The identifier for the value</param>
		/// <param name="value">Any valid string</param>
		public void SetActorContext(string key, string value)
		{
			if (ActorContext == null)
				ActorContext = new Dictionary<string, string>();

			if (string.IsNullOrEmpty(value))
			{
				if (ActorContext.ContainsKey(key))
					ActorContext.Remove(key);
				return;
			}

			if (ActorContext.ContainsKey(key))
				ActorContext[key] = value;
			else
				ActorContext.Add(key, value);
		}

		public string GetFromActorContext(string key)
		{
			if (ActorContext == null)
				return string.Empty;
			if (!ActorContext.TryGetValue(key, out string value))
				return string.Empty;
			return value;
		}
		#endregion

		#region IMessageBase methods
		Guid IMessageBase.CorrelationId
		{
			get
			{
				if (!Guid.TryParse(GetFromEventContext(CorrelationIdKey), out Guid guid))
					return Guid.Empty;
				return guid;
			}
		}

		Guid IMessageBase.Id
		{
			get
			{
				if (Uuid != Guid.Empty)
					return Uuid;
				else
					return Uuid = Guid.NewGuid();
			}
		}

		DateTimeOffset IMessageBase.Timestamp
		{
			get
			{
				return CreatedAt;
			}
		}

		/// <summary>
		/// Sets the correlation id into the EventContext, initializing as necessary.
		/// </summary>
		/// <param name="correlationId">Can be empty; in which case the key is removed from context.</param>
		public void SetCorrelationId(System.Guid correlationId)
		{
			if (correlationId == Guid.Empty)
				SetEventContext(CorrelationIdKey, string.Empty);
			else
				SetEventContext(CorrelationIdKey, correlationId.ToString());
		}
		#endregion

		#region Device
		/// <summary>
		/// Sets the device uuid into the EventContext, initializing as necessary.
		/// </summary>
		/// <param name="deviceUuid">Can be empty; in which case the key is removed from context.</param>
		public void SetDeviceUuid(System.Guid deviceUuid)
		{
			if(deviceUuid == Guid.Empty)
				SetEventContext(DeviceIdentifierKey, string.Empty);
			else
				SetEventContext(DeviceIdentifierKey, deviceUuid.ToString());
		}

		public System.Guid GetDeviceUuid()
		{
			if(!Guid.TryParse(GetFromEventContext(DeviceIdentifierKey), out Guid guid))
				return Guid.Empty;
			return guid;
		}

		/// <summary>
		/// Sets the device friendly name into the EventContext, initializing as necessary.
		/// </summary>
		/// <param name="deviceFriendlyName">Can be null; in which case the key is removed from context.</param>
		public void SetDeviceFriendlyName(string deviceFriendlyName)
		{
			SetEventContext(DeviceFriendlyNameKey, deviceFriendlyName);
		}

		public string GetDeviceFriendlyName()
		{
			return GetFromEventContext(DeviceFriendlyNameKey);
		}
		#endregion

		#region EventContext methods
		/// <summary>
		/// Sets a key-value pair to EventContext, initializing as necessary.
		/// </summary>
		/// <param name="key">The identifier for the value</param>
		/// <param name="value">Any valid string</param>
		public void SetEventContext(string key, string value)
		{
			if (EventContext == null)
				EventContext = new Dictionary<string, string>();

			if (string.IsNullOrEmpty(value))
			{
				if (EventContext.ContainsKey(key))
					EventContext.Remove(key);
				return;
			}

			if (EventContext.ContainsKey(key))
				EventContext[key] = value;
			else
				EventContext.Add(key, value);
		}

		public string GetFromEventContext(string key)
		{
			if (EventContext == null)
				return string.Empty;
			if (!EventContext.TryGetValue(key, out string value))
				return string.Empty;
			return value;
		}
		#endregion

		#region EnrollmentUser
		/// <summary>
		/// Sets the enrollment user uuid into the EventContext, initializing as necessary.
		/// </summary>
		/// <param name="enrollmentUserUuid">Can be empty; in which case the key is removed from context.</param>
		public void SetEnrollmentUserUuid(System.Guid enrollmentUserUuid)
		{
			if (enrollmentUserUuid == Guid.Empty)
				SetEventContext(EnrollmentUserIdentifierKey, string.Empty);
			else
				SetEventContext(EnrollmentUserIdentifierKey, enrollmentUserUuid.ToString());
		}

		public System.Guid GetEnrollmentUserUuid()
		{
			if (!Guid.TryParse(GetFromEventContext(EnrollmentUserIdentifierKey), out Guid guid))
				return Guid.Empty;
			return guid;
		}

		/// <summary>
		/// Sets the enrollment user full name into the EventContext, initializing as necessary.
		/// </summary>
		/// <param name="enrollmentUserFullName">Can be null; in which case the key is removed from context.</param>
		public void SetEnrollmentUserFullName(string enrollmentUserFullName)
		{
			SetEventContext(EnrollmentUserFullNameKey, enrollmentUserFullName);
		}

		public string GetEnrollmentUserFullName()
		{
			return GetFromEventContext(EnrollmentUserFullNameKey);
		}

		/// <summary>
		/// Sets the enrollment user name into the EventContext, initializing as necessary.
		/// </summary>
		/// <param name="enrollmentUserName">Can be null; in which case the key is removed from context.</param>
		public void SetEnrollmentUserName(string enrollmentUserName)
		{
			SetEventContext(EnrollmentUserIdKey, enrollmentUserName);
		}

		public string GetEnrollmentUserName()
		{
			return GetFromEventContext(EnrollmentUserIdKey);
		}
		#endregion

		#region Serializable properties
		/// <summary>
		/// Property to set the proper Guid value for SerializedUuid, this value will not
		/// be serialized.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public System.Guid Uuid
		{
			get
			{
				return this._UuidField;
			}

			set
			{
				this._UuidField = Validator.ValidateAndReturn(
					this, "uuid", value, false);
			}
		}

		/// <summary>
		/// Serializes the Uuid property as string.
		/// </summary>
		[JsonProperty("uuid"), ProtoMember(1, Name = "uuid"), Alias("uuid", IsNullable = false), JsonPropertyName("uuid")]
		public string SerializedUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>(); }
			set { Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
		}

		/// <summary>
		/// Property to set the proper Guid value for SerializedTenantUuid, this value will not
		/// be serialized.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public System.Guid TenantUuid
		{
			get
			{
				return this._TenantUuidField;
			}

			set
			{
				this._TenantUuidField = Validator.ValidateAndReturn(
					this, "tenant_uuid", value, false);
			}
		}

		/// <summary>
		/// Serializes the TenantUuid property as string.
		/// </summary>
		[JsonProperty("tenant_uuid"), ProtoMember(2, Name = "tenant_uuid"), Alias("tenant_uuid", IsNullable = false), JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
			set { TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
		}

		/// <summary>
		/// Property to set the proper DateTimeOffset value for SerializedCreatedAt, this value will not
		/// be serialized.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
		public System.DateTimeOffset CreatedAt
		{
			get
			{
				return this._CreatedAtField;
			}

			set
			{
				this._CreatedAtField = Validator.ValidateAndReturn(
					this, "created_at", value, false);
			}
		}

		/// <summary>
		/// Serializes the CreatedAt property as string.
		/// </summary>
		[JsonProperty("created_at"), ProtoMember(3, Name = "created_at"), Alias("created_at", IsNullable = false), JsonPropertyName("created_at")]
		public string SerializedCreatedAt
		{
			get { return ConvertLogicalType.ToSerializedIso8601Utc(CreatedAt) ?? DefaultValue.For<string>(); }
			set { CreatedAt = ConvertLogicalType.FromSerializedIso8601Utc(value) ?? DefaultValue.For<System.DateTimeOffset>(); }
		}

		[JsonProperty("organization_group"), ProtoMember(4, Name = "organization_group"), Alias("organization_group", IsNullable = false), JsonPropertyName("organization_group")]
		public EventLogOrganizationGroup OrganizationGroup
		{
			get
			{
				return this._OrganizationGroupField;
			}

			set
			{
				this._OrganizationGroupField = Validator.ValidateAndReturn(
					this, "organization_group", value, false);
			}
		}

		[JsonProperty("actor_type"), ProtoMember(5, Name = "actor_type"), Alias("actor_type", IsNullable = false), JsonPropertyName("actor_type")]
		public ActorTypes ActorType
		{
			get
			{
				return this._ActorTypeField;
			}

			set
			{
				this._ActorTypeField = Validator.ValidateAndReturn(
					this, "actor_type", value, false);
			}
		}

		[JsonProperty("event"), ProtoMember(6, Name = "event"), Alias("event", IsNullable = false), JsonPropertyName("event")]
		public LanvaRen.UEM.SchemaRegistry.V1.EventLogNs.Event Event
		{
			get
			{
				return this._EventField;
			}

			set
			{
				this._EventField = Validator.ValidateAndReturn(
					this, "event", value, false);
			}
		}

		[JsonProperty("actor_context"), ProtoMember(7, Name = "actor_context"), Alias("actor_context", IsNullable = true), JsonPropertyName("actor_context")]
		public IDictionary<string, string> ActorContext
		{
			get
			{
				return this._ActorContextField;
			}

			set
			{
				this._ActorContextField = Validator.ValidateAndReturn(
					this, "actor_context", value, true);
			}
		}

		[JsonProperty("event_context"), ProtoMember(8, Name = "event_context"), Alias("event_context", IsNullable = true), JsonPropertyName("event_context")]
		public IDictionary<string, string> EventContext
		{
			get
			{
				return this._EventContextField;
			}

			set
			{
				this._EventContextField = Validator.ValidateAndReturn(
					this, "event_context", value, true);
			}
		}

		[JsonProperty("attributes_changed"), ProtoMember(9, Name = "attributes_changed"), Alias("attributes_changed", IsNullable = true), JsonPropertyName("attributes_changed")]
		public IList<AttributeChanged> AttributesChanged
		{
			get
			{
				return this._AttributesChangedField;
			}

			set
			{
				this._AttributesChangedField = Validator.ValidateAndReturn(
					this, "attributes_changed", value, true);
			}
		}
		#endregion
		#region IComparable/IEquatable
		public static bool operator ==(EventLog left, EventLog right)
		{
			return Object.Equals(left, right);
		}

		public static bool operator !=(EventLog left, EventLog right)
		{
			return !Object.Equals(left, right);
		}

		public int CompareTo(EventLog other)
		{
			if (other == null)
				return 1;
			var idComparison = 0;

			idComparison = this.Uuid.CompareTo(other.Uuid);
			if (idComparison != 0)
				return idComparison;

			return 0;
		}

		public bool Equals(EventLog other)
		{
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as EventLog);
		}

		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap
		{
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object>();

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		#endregion

		#region IKey

		private Object GetUniqueKeys()
		{
			return new { this.Uuid };
		}

		/// <summary>
		/// Sets the key property value from @value, which is expected to expose a Uuid member (as the result object from GetUniqueKeys() does).
		/// </summary>
		/// <param name="value"></param>		
		private void SetUniqueKeys(Object value)
		{
			dynamic uniqueKeys = value;
			Uuid = uniqueKeys.Uuid;
		}

		#endregion IKey
	}
}
