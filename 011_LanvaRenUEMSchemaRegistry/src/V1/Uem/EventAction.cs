using LanvaRen.UEM.SchemaRegistry.Events;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using Avro;
using Avro.Generic;
using Avro.Specific;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[AliasAttribute("uem.event_action", SchemaUri="avro://uem/event_action")]
	[global::ProtoBuf.ProtoContractAttribute(Name="UemEventAction", UseProtoMembersOnly=true, Origin="uem.event_action.proto")]
	public sealed class EventAction : global::System.IComparable<EventAction>, global::System.IEquatable<EventAction>, global::LanvaRen.UEM.SchemaRegistry.Events.ICreatable<EventAction, EventActionCreate>, global::LanvaRen.UEM.SchemaRegistry.Events.IDeletable<EventAction, EventActionDelete>, global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<EventAction>, global::LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<EventAction, EventActionFullState>, global::LanvaRen.UEM.SchemaRegistry.Events.IHasOrganizationGroupUuid, global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<EventAction, EventActionUpdate>, IAuditable, IEntity, IEventActionEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal {
		global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
			return Validator.ConvertErrorMap<EventAction>(this, null, groupName);
		}

		global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		/// <summary>
		/// The deterministic unique key for a EventAction instance.
		/// </summary>
		private object GetUniqueKeys() {
			// The unique key is built from Uuid only, and Equals, GetHashCode and the entity-ref
			// UniqueKeys all read it from here.
			return new { this.Uuid };
		}

		/// <summary>
		/// Sets the deterministic unique key for a EventAction instance.
		/// If the underlying field has been changed for any reason, the value for the unique key gets set again.
		/// </summary>
		/// <param name="value">The value to assign as unique key to this instance.</param>
		private void SetUniqueKeys(object value) {
			// The value is read through dynamic binding, so it must expose a readable Uuid member
			// at runtime. Otherwise the binder throws here. The assignment goes through the Uuid
			// setter and is validated like any other write.
			Uuid = ((dynamic)value).Uuid;
		}

		object global::LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction>.UniqueKeys {
			get => GetUniqueKeys();
		}

		/// <summary>
		/// Update handling may replace the key. This writes Uuid, which also changes equality and
		/// the hash of this instance.
		/// </summary>
		object global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventActionUpdate>.UniqueKeys {
			get => GetUniqueKeys();
			set => SetUniqueKeys(value);
		}

		/// <summary>
		/// Builds the gRPC message based on the current values of this instance.
		/// </summary>
		/// <returns>Returns the corresponding gRPC wrapper instance with the internal values from this instance.</returns>
		EventActionCreate global::LanvaRen.UEM.SchemaRegistry.Events.ICreatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventActionCreate>.GetEventPayload(long sequenceNumber) => new global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventActionCreate {
			// Create is the only payload that carries the entity itself rather than just its
			// identifiers.
			EventAction = this,
			SequenceNumber = sequenceNumber
		};

		/// <summary>
		/// Builds the gRPC message based on the current values of this instance.
		/// </summary>
		/// <returns>Returns the corresponding gRPC wrapper instance with the internal values from this instance.</returns>
		EventActionDelete global::LanvaRen.UEM.SchemaRegistry.Events.IDeletable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventActionDelete>.GetEventPayload(long sequenceNumber) => new global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventActionDelete
		{
			// Delete carries only tenant, entity and customer identifiers plus the sequence
			// number. Other fields are not part of the payload.
			TenantUuid = this.TenantUuid,
			EventActionUuid = this.Uuid,
			SequenceNumber = sequenceNumber,
			CustomerUuid = this.CustomerUuid
		};

		/// <summary>
		/// Builds the gRPC message based on the current values of this instance.
		/// </summary>
		/// <returns>Returns the corresponding gRPC wrapper instance with the internal values from this instance.</returns>
		EventActionUpdate global::LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventActionUpdate>.GetEventPayload(long sequenceNumber) => new global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventActionUpdate
		{
			// Update carries the same identifier-only set as delete. The changed field values are
			// not copied into this payload.
			TenantUuid = this.TenantUuid,
			EventActionUuid = this.Uuid,
			SequenceNumber = sequenceNumber,
			CustomerUuid = this.CustomerUuid
		};

		/// <summary>
		/// Builds the gRPC message based on the current values of this instance.
		/// </summary>
		/// <returns>Returns the corresponding gRPC wrapper instance with the internal values from this instance.</returns>
		EventActionFullState global::LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventActionFullState>.GetEventPayload(long sequenceNumber) => new global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventActionFullState
		{
			// Full state builds the same identifier set as update and delete.
			TenantUuid = this.TenantUuid,
			EventActionUuid = this.Uuid,
			SequenceNumber = sequenceNumber,
			CustomerUuid = this.CustomerUuid
		};

		private global::System.Guid _TenantUuidField;
		/// <summary>
		/// Tenant in which this entity is contained.
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid TenantUuid {
			get {
				return this._TenantUuidField;
			}
			set {
				// field validation
				this._TenantUuidField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, global::System.Guid>(this, "tenant_uuid", value, false);
			}
		}

		/// <summary>
		/// Helper property for serializer.
		/// </summary>
		[AliasAttribute("tenant_uuid", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(1, Name="tenant_uuid")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("tenant_uuid")]
		public string SerializedTenantUuid {
			// A null from the converter falls back to the string default, so the serialized form
			// is produced even when conversion yields nothing.
			get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
			// Input that converts to null becomes default(Guid), not an error at this point. The
			// result then passes through the TenantUuid setter's validation.
			set => this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}

		private global::System.Guid _UuidField;
		/// <summary>
		/// Unqiue ID of the entity.
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid Uuid {
			get {
				return this._UuidField;
			}
			set {
				// field validation
				this._UuidField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, global::System.Guid>(this, "uuid", value, false);
			}
		}

		/// <summary>
		/// Helper property for serializer.
		/// </summary>
		[AliasAttribute("uuid", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(2, Name="uuid")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("uuid")]
		public string SerializedUuid {
			get => ConvertLogicalType.ToSerializedUuid(this.Uuid) ?? DefaultValue.For<string>();
			set => this.Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}

		private string _NameField;
		/// <summary>
		/// Name of a event action
		/// </summary>
		[AliasAttribute("name", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(3, Name="name")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("name")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("name")]
		public string Name {
			get {
				return this._NameField;
			}
			set {
				// field validation
				this._NameField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, string>(this, "name", value, false);
			}
		}

		private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField;
		/// <summary>
		/// Auditible event about an entity
		/// </summary>
		[AliasAttribute("audit", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(4, Name="audit")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("audit")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("audit")]
		public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit {
			get {
				return this._AuditField;
			}
			set {
				// field validation
				this._AuditField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit>(this, "audit", value, false);
			}
		}

		private global::System.Guid _OrganizationGroupUuidField;
		/// <summary>
		/// Organization group that contains the EventAction.
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Guid OrganizationGroupUuid {
			get {
				return this._OrganizationGroupUuidField;
			}
			set {
				// field validation
				this._OrganizationGroupUuidField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, global::System.Guid>(this, "organization_group_uuid", value, false);
			}
		}

		/// <summary>
		/// Helper property for serializer.
		/// </summary>
		[AliasAttribute("organization_group_uuid", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(5, Name="organization_group_uuid")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("organization_group_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("organization_group_uuid")]
		public string SerializedOrganizationGroupUuid {
			get => ConvertLogicalType.ToSerializedUuid(this.OrganizationGroupUuid) ?? DefaultValue.For<string>();
			set => this.OrganizationGroupUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
		}

		private global::System.Collections.Generic.IList<System.Guid> _ParentOrganizationGroupUuidsField;
		/// <summary>
		/// List containing UUIDs of parent organization groups of the organization group containing the EventAction.
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Collections.Generic.IList<System.Guid> ParentOrganizationGroupUuids {
			get {
				return this._ParentOrganizationGroupUuidsField;
			}
			set {
				// field validation
				this._ParentOrganizationGroupUuidsField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, global::System.Collections.Generic.IList<System.Guid>>(this, "parent_organization_group_uuids", value, false);
			}
		}

		/// <summary>
		/// Helper property for serializer.
		/// </summary>
		[AliasAttribute("parent_organization_group_uuids", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(6, Name="parent_organization_group_uuids")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("parent_organization_group_uuids")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("parent_organization_group_uuids")]
		public System.Collections.Immutable.IImmutableList<string> SerializedParentOrganizationGroupUuids {
			// The getter builds a new immutable list on every call, so editing the result never
			// changes the entity. A null ParentOrganizationGroupUuids makes Select throw here
			// rather than yielding an empty list.
			get => this.ParentOrganizationGroupUuids.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList();
			// The setter stores a fresh List copy of the converted values. A null value throws,
			// and any entry the converter returns null for becomes default(Guid) in the list
			// instead of being dropped.
			set => this.ParentOrganizationGroupUuids = value.Select<string, global::System.Guid>(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<System.Guid>()).ToList();
		}

		private SupportedEventActionStatus _StatusField;
		/// <summary>
		/// Status of a event action
		/// </summary>
		[AliasAttribute("status", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(7, Name="status")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("status")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("status")]
		public SupportedEventActionStatus Status {
			get {
				return this._StatusField;
			}
			set {
				// field validation
				this._StatusField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, SupportedEventActionStatus>(this, "status", value, false);
			}
		}

		private int _VersionField;
		/// <summary>
		/// Version of a event action
		/// </summary>
		[AliasAttribute("version", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(8, Name="version")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("version")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("version")]
		public int Version {
			get {
				return this._VersionField;
			}
			set {
				// field validation
				this._VersionField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, int>(this, "version", value, false);
			}
		}

		private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField;
		/// <summary>
		/// Type of device on which event action is executed.
		/// </summary>
		[AliasAttribute("device_type", IsNullable=false)]
		[global::ProtoBuf.ProtoMemberAttribute(9, Name="device_type")]
		[global::Newtonsoft.Json.JsonPropertyAttribute("device_type")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("device_type")]
		public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType {
			get {
				return this._DeviceTypeField;
			}
			set {
				// field validation
				this._DeviceTypeField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType>(this, "device_type", value, false);
			}
		}

		private global::System.Nullable<System.Guid> _CustomerUuidField;
		/// <summary>
		/// Unique customer identifier for a tenant
		/// </summary>
		[global::Newtonsoft.Json.JsonIgnoreAttribute]
		[global::System.Text.Json.Serialization.JsonIgnoreAttribute]
		public System.Nullable<System.Guid> CustomerUuid {
			get {
				return this._CustomerUuidField;
			}
			set {
				// field validation
				this._CustomerUuidField = Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.EventAction, global::System.Nullable<System.Guid>>(this, "customer_uuid", value, true);
			}
		}

		/// <summary>
		/// Helper property for serializer.
		/// </summary>
		[AliasAttribute("customer_uuid", IsNullable=true)]
		[global::ProtoBuf.ProtoMemberAttribute(10, Name="customer_uuid")]
		[global::ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonPropertyAttribute("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyNameAttribute("customer_uuid")]
		public string SerializedCustomerUuid {
			// Unlike the other identifiers, there is no fallback default here. A null CustomerUuid
			// stays null in serialized form, matching IsNullable=true and the wrapped proto value.
			get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
			// A null or unconvertible string leaves CustomerUuid null, which the setter accepts
			// because it passes true for nullability.
			set => this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}

		#pragma warning disable CS1591 // Missing XML comment
		/// <summary>
		/// Ordering uses Uuid only, which keeps it consistent with Equals. A null argument sorts
		/// before every instance, so this returns 1.
		/// </summary>
		public int CompareTo(EventAction other) {
			if (other == default(EventAction)) {
				return 1;
			}
			int ret = default(int);
			ret = this.Uuid.CompareTo(other.Uuid);
			if (ret != 0) {
				return ret;
			}

			return 0;
		}

		/// <summary>
		/// Identity is the unique key alone, which wraps only Uuid. Two instances that differ in
		/// Name, Status, Version or any other field still compare equal.
		/// </summary>
		public bool Equals(EventAction other) {
			// The `!=` operator routes through object.Equals, which handles null by reference
			// before calling any Equals override, so this null test cannot recurse back into this
			// method.
			return (other != default(EventAction)
				&& this.GetUniqueKeys().Equals(other.GetUniqueKeys()));
		}

		public override bool Equals(object obj) {
			// A non-EventAction argument becomes null through the `as` cast, so Equals returns
			// false for it.
			return ((this as System.IEquatable<EventAction>).Equals(obj as EventAction));
		}

		/// <summary>
		/// The hash uses the same key as Equals, so changing Uuid while an instance sits in a hash
		/// set or dictionary makes it unreachable under its old bucket.
		/// </summary>
		public override int GetHashCode() {
			return this.GetUniqueKeys().GetHashCode();
		}

		public static bool operator ==(EventAction left, EventAction right) {
			// object.Equals makes two nulls equal and null versus an instance unequal, without
			// dereferencing either side.
			return object.Equals(left, right);
		}

		public static bool operator !=(EventAction left, EventAction right) {
			return !object.Equals(left, right);
		}
		#pragma warning restore CS1591 // Missing XML comment
	} // class
} // namespace
