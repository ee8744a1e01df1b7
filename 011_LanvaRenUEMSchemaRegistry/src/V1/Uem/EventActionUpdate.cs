#pragma warning disable CS0660
#pragma warning disable CS0661
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Text.Json.Serialization;
    using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
    using Newtonsoft.Json;
    using ProtoBuf;
    
    /// <summary>
    /// This is the update event sent by UEM when attributes of an event action have been modified.
    /// </summary>
    [Alias("uem.event_action_update", SchemaUri="avro://uem/event_action_update"), GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name = "UemEventActionUpdate", UseProtoMembersOnly = true, Origin = "uem.event_action_update.proto")]
    public sealed class EventActionUpdate : IUpdateEvent, IEquatable<EventActionUpdate>, IEvent, IEventActionEvent, IValidatable, IValidatableInternal
    {
        private System.Guid _TenantUuidField;
        private System.Guid _EventActionUuidField;
        private IList<AttributeChange> _ChangesField;
        private long _SequenceNumberField;
        private System.Nullable<System.Guid> _CustomerUuidField;
        ///<summary>
        /// UEM tenant id (this is the organization group Uuid)
        ///</summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid
        {
            get => _TenantUuidField;
            // The last argument marks the field as not nullable for the validator. Guid properties
            // are hidden from JSON, and their string forms are what both serialisers use.
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }
        
        /// <summary>
        /// UEM tenant id (this is the organization group Uuid)
        /// </summary>
        [ProtoMember(1, Name = "tenant_uuid")]
        [Alias("tenant_uuid", IsNullable = false)]
        [JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get
            {
                // If the Guid cannot be turned into a string, the default string is written, so
                // this member is never left null on serialisation.
                return (ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<System.String>());
            }
            set
            {
                // A null or unreadable string becomes the default Guid instead of null, because
                // TenantUuid cannot hold null. The value still passes through the validating
                // setter.
                TenantUuid = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>());
            }
        }
        ///<summary>
        /// UEM event action Uuid
        ///</summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid EventActionUuid
        {
            get => _EventActionUuidField;
            set => _EventActionUuidField = Validator.ValidateAndReturn(this, "event_action_uuid", value, false);
        }
        
        /// <summary>
        /// UEM event action Uuid
        /// </summary>
        [ProtoMember(2, Name = "event_action_uuid")]
        [Alias("event_action_uuid", IsNullable = false)]
        [JsonProperty("event_action_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("event_action_uuid")]
        public string SerializedEventActionUuid
        {
            get
            {
                return (ConvertLogicalType.ToSerializedUuid(this.EventActionUuid) ?? DefaultValue.For<System.String>());
            }
            set
            {
                EventActionUuid = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>());
            }
        }
        
        /// <summary>
        /// A list of changed attributes of the event action
        /// </summary>
        [ProtoMember(3, Name = "changes")]
        [Alias("changes", IsNullable = false)]
        [JsonProperty("changes")]
        [System.Text.Json.Serialization.JsonPropertyName("changes")]
        public IList<AttributeChange> Changes
        {
            get => _ChangesField;
            // Changes is validated as non-nullable, but the assigned list is stored as given.
            set => _ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
        }
        
        /// <summary>
        /// An ever-increasing number for ordering events from the same event action
        /// </summary>
        [ProtoMember(4, Name = "sequence_number")]
        [Alias("sequence_number", IsNullable = false)]
        [JsonProperty("sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
        public long SequenceNumber
        {
            get => _SequenceNumberField;
            // The value orders events from one event action, so a later event is expected to carry
            // a higher number.
            set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
        }
        ///<summary>
        /// UEM customer id (this is the top level organization group Uuid)
        ///</summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Nullable<System.Guid> CustomerUuid
        {
            get => _CustomerUuidField;
            // The field is nullable, unlike the other identifiers.
            set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
        }
        
        /// <summary>
        /// UEM customer id (this is the top level organization group Uuid)
        /// </summary>
        [ProtoMember(5, Name = "customer_uuid", IsRequired = false)]
        [Alias("customer_uuid", IsNullable = true), NullWrappedValue]
        [JsonProperty("customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
        public string SerializedCustomerUuid
        {
            get
            {
                // No fallback is applied here, so a null CustomerUuid serialises as null and the
                // optional field is left out.
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set
            {
                // A null string round-trips to a null CustomerUuid. This matches the nullable flag
                // passed to the validator.
                CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="left">The <see cref="object" /> to compare with this instance.</param>
        /// <param name="right"></param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator ==(EventActionUpdate left, EventActionUpdate right)
        {
            // object.Equals returns true when both sides are null, false when only one is, and
            // otherwise calls the virtual Equals.
            return object.Equals(left, right);
        }
        
        /// <summary>
        /// Determines whether the specified <see cref="object" />, is not equal to this instance.
        /// </summary>
        /// <param name="left">left</param>
        /// <param name="right">right</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object" /> is not equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator !=(EventActionUpdate left, EventActionUpdate right)
        {
            return !object.Equals(left, right);
        }
        
        /// <summary>
        /// Returns true if instances are equal
        /// </summary>
        /// <param name="other">Instance of EventActionUpdate to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(EventActionUpdate other)
        {
            // The null test goes through the overloaded operator and then object.Equals. Against
            // null that returns false before calling back into this method, so there is no
            // recursion.
            return other != null && object.Equals(this.GetUniqueKeys(), other.GetUniqueKeys());
        }
        
        /// <summary>
        /// Returns true if instances are equal
        /// </summary>
        /// <param name="obj">Other instance of EventActionUpdate to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as EventActionUpdate);
        }
        
        /// <summary>
        /// Gets hash code which is based on identifiable properties
        /// </summary>
        /// <returns>hash code of identifiable properties</returns>
        public override int GetHashCode()
        {
            // The hash comes from the same anonymous key as Equals, so equal instances always hash
            // alike. Mutating any key property changes the hash, so an instance must not be
            // changed while it sits in a hash set or dictionary.
            return this.GetUniqueKeys().GetHashCode();
        }
        
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            // Passes default as the second argument, so validation runs over this instance's own
            // error map for the named group.
            return Validator.ConvertErrorMap(this, default, groupName);
        }
        private object GetUniqueKeys()
        {
            // Anonymous-type equality compares each member in turn with its default comparer.
            // Changes is wrapped so that it is matched by content. Two updates holding equal but
            // separate lists therefore compare equal.
            return new {TenantUuid, EventActionUuid, Changes = CollectionKey.Of(Changes), SequenceNumber, CustomerUuid};
        }
        private void SetUniqueKeys(dynamic value)
        {
            // Every assignment goes through the validating setters. Binding is dynamic, so a value
            // lacking one of these members fails at run time, not at compile time.
            this.TenantUuid = value.TenantUuid;
            this.EventActionUuid = value.EventActionUuid;
            this.Changes = value.Changes;
            this.SequenceNumber = value.SequenceNumber;
            this.CustomerUuid = value.CustomerUuid;
        }
    }
}
#pragma warning restore CS0660
#pragma warning restore CS0661
