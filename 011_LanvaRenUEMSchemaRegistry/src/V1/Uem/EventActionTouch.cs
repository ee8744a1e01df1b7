namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.CodeDom.Compiler;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using global::Avro;
    using global::Avro.Specific;
    using Newtonsoft.Json;
    using ProtoBuf;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name = @"UemEventActionTouch", Origin = "uem.event_action_touch.proto", UseProtoMembersOnly = true)]
    [Alias("uem.event_action_touch", SchemaUri = "avro://uem/event_action_touch")]
    public sealed class EventActionTouch : IEquatable<EventActionTouch>, IEvent, IEventActionEvent, IValidatable, IValidatableInternal {
        private System.Guid _TenantUuidField;

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid TenantUuid {
            get { return this._TenantUuidField; }
            set {
                this._TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
            }
        }

        [ProtoMember(1, Name = @"tenant_uuid")]
        [Alias(@"tenant_uuid", IsNullable = false)]
        [JsonProperty(@"tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName(@"tenant_uuid")]
        public string SerializedTenantUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
            }
            set {
                this.TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }
        }

        private System.Guid _EventActionUuidField;

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid EventActionUuid {
            get { return this._EventActionUuidField; }
            set {
                this._EventActionUuidField = Validator.ValidateAndReturn(this, "event_action_uuid", value, false);
            }
        }

        [ProtoMember(2, Name = @"event_action_uuid")]
        [Alias(@"event_action_uuid", IsNullable = false)]
        [JsonProperty(@"event_action_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName(@"event_action_uuid")]
        public string SerializedEventActionUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.EventActionUuid) ?? DefaultValue.For<string>();
            }
            set {
                this.EventActionUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
            }
        }

        private long _SequenceNumberField;

        [ProtoMember(3, Name = @"sequence_number")]
        [Alias(@"sequence_number", IsNullable = false)]
        [JsonProperty(@"sequence_number")]
        [System.Text.Json.Serialization.JsonPropertyName(@"sequence_number")]
        public long SequenceNumber {
            get { return this._SequenceNumberField; }
            set {
                this._SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
            }
        }

        private System.Guid? _CustomerUuidField;

        [Newtonsoft.Json.JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        public System.Guid? CustomerUuid {
            get { return this._CustomerUuidField; }
            set {
                this._CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
            }
        }

        [ProtoMember(4, Name = @"customer_uuid")]
        [Alias(@"customer_uuid", IsNullable = true)]
        [NullWrappedValue]
        [JsonProperty(@"customer_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName(@"customer_uuid")]
        public string SerializedCustomerUuid {
            get {
                return ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
            }
            set {
                this.CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        #region Equality Operators

        public static bool operator ==(EventActionTouch left, EventActionTouch right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(EventActionTouch left, EventActionTouch right) {
            return !object.Equals(left, right);
        }

        #endregion

        #region IEquatable<T>
        public bool Equals(EventActionTouch other) {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        #endregion

        #region Object Overrides
        public override bool Equals(object obj) {
            return this.Equals(obj as EventActionTouch);
        }

        #endregion

        #region Object Overrides
        public override int GetHashCode() {
            return this.GetUniqueKeys().GetHashCode();
        }

        #endregion

        #region IValidatable
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        #endregion

        private object GetUniqueKeys() {
            return new { 
                TenantUuid = this.TenantUuid,
                EventActionUuid = this.EventActionUuid,
                SequenceNumber = this.SequenceNumber,
                CustomerUuid = this.CustomerUuid
            };
        }

        private void SetUniqueKeys(object value) {
            (TenantUuid, EventActionUuid, SequenceNumber, CustomerUuid) = (
                ((System.Guid)((dynamic)value).TenantUuid),
                ((System.Guid)((dynamic)value).EventActionUuid),
                ((long)((dynamic)value).SequenceNumber),
                ((System.Guid?)((dynamic)value).CustomerUuid)
            );
        }
    }
}
