using System;
using System.Collections.Generic;
using System.Collections.Immutable;

using LanvaRen.UEM.Messaging;
using Avro;
using Avro.Specific;


namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs {
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceCellInformationServiceSubscription", Origin="device_ns.cell_information.proto")]
    public sealed class CellInformationServiceSubscription : global::System.IEquatable<CellInformationServiceSubscription>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal {
        #region private backing fields
        
        private string _ImeiField;
        
        private global::System.Nullable<bool> _IsEnabledField;
        
        private global::System.Nullable<global::System.DateTimeOffset> _ProvisionedAtField;
        
        private global::System.Nullable<SupportedCellInformationSimType> _SimTypeField;
        
        private global::System.Nullable<int> _SubscriptionIdField;
        #endregion
            
        #region interfaces
        
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        #endregion
            
        #region properties
        
        [Alias("imei", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(1, Name="imei")]
        [Newtonsoft.Json.JsonPropertyAttribute("imei")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("imei")]
        [ProtoBuf.NullWrappedValueAttribute]
        public string Imei {
            get => this._ImeiField;
            set => this._ImeiField = Validator.ValidateAndReturn<CellInformationServiceSubscription, string>(this, "imei", value, true);
        }
        
        [Alias("is_enabled", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(2, Name="is_enabled")]
        [Newtonsoft.Json.JsonPropertyAttribute("is_enabled")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_enabled")]
        [ProtoBuf.NullWrappedValueAttribute]
        public global::System.Nullable<bool> IsEnabled {
            get => this._IsEnabledField;
            set => this._IsEnabledField = Validator.ValidateAndReturn<CellInformationServiceSubscription, global::System.Nullable<bool>>(this, "is_enabled", value, true);
        }
        
        [Newtonsoft.Json.JsonIgnoreAttribute]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.DateTimeOffset> ProvisionedAt {
            get => this._ProvisionedAtField;
            set => this._ProvisionedAtField = Validator.ValidateAndReturn<CellInformationServiceSubscription, global::System.Nullable<global::System.DateTimeOffset>>(this, "provisioned_at", value, true);
        }
        
        [Alias("provisioned_at", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(3, Name="provisioned_at")]
        [Newtonsoft.Json.JsonPropertyAttribute("provisioned_at")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("provisioned_at")]
        [ProtoBuf.NullWrappedValueAttribute]
        public string SerializedProvisionedAt {
            get => ConvertLogicalType.ToSerializedIso8601Utc(this.ProvisionedAt);
            set => this.ProvisionedAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
        }
        
        [Alias("sim_type", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(4, Name="sim_type")]
        [Newtonsoft.Json.JsonPropertyAttribute("sim_type")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("sim_type")]
        public global::System.Nullable<SupportedCellInformationSimType> SimType {
            get => this._SimTypeField;
            set => this._SimTypeField = Validator.ValidateAndReturn<CellInformationServiceSubscription, global::System.Nullable<SupportedCellInformationSimType>>(this, "sim_type", value, true);
        }
        
        [Alias("subscription_id", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(5, Name="subscription_id")]
        [Newtonsoft.Json.JsonPropertyAttribute("subscription_id")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("subscription_id")]
        [ProtoBuf.NullWrappedValueAttribute]
        public global::System.Nullable<int> SubscriptionId {
            get => this._SubscriptionIdField;
            set => this._SubscriptionIdField = Validator.ValidateAndReturn<CellInformationServiceSubscription, global::System.Nullable<int>>(this, "subscription_id", value, true);
        }
        #endregion
            
        #region operators
        
        public static bool operator == (CellInformationServiceSubscription left, CellInformationServiceSubscription right) => Equals(left, right);
        
        public static bool operator != (CellInformationServiceSubscription left, CellInformationServiceSubscription right) => !Equals(left, right);
        #endregion
            
        #region interface implementations
        
        /// <inheritdoc/>
        public bool Equals(CellInformationServiceSubscription other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        
        /// <inheritdoc/>
        public override bool Equals(object obj) => this.Equals(obj as CellInformationServiceSubscription);
        
        /// <inheritdoc/>
        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();
        
        /// <inheritdoc/>
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
            => Validator.ConvertErrorMap(this, groupName: groupName);
        private object GetUniqueKeys() => new { this.Imei, this.IsEnabled, this.ProvisionedAt, this.SimType, this.SubscriptionId };

        
        private void SetUniqueKeys(dynamic value) {
            Imei = value.Imei;
            IsEnabled = value.IsEnabled;
            ProvisionedAt = value.ProvisionedAt;
            SimType = value.SimType;
            SubscriptionId = value.SubscriptionId;
        }
        #endregion
    }
}
