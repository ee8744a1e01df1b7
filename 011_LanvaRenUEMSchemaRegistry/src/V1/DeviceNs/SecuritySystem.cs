#pragma warning disable CA1050 // Declare types in namespaces.

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name=@"DeviceSecuritySystem", Origin=@"device_ns.security.proto")]
    public sealed class SecuritySystem : global::System.IEquatable<SecuritySystem>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
    {
        private global::System.Nullable<SupportedSecuritySystemAntivirusStatus> _AntivirusStatusField;
        [Alias(@"antivirus_status", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(1, Name=@"antivirus_status")]
        [Newtonsoft.Json.JsonPropertyAttribute(@"antivirus_status")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"antivirus_status")]
        public global::System.Nullable<SupportedSecuritySystemAntivirusStatus> AntivirusStatus
        {
            get
            {
                return this._AntivirusStatusField;
            }

            set
            {
                this._AntivirusStatusField = Validator.ValidateAndReturn<SecuritySystem, global::System.Nullable<SupportedSecuritySystemAntivirusStatus>>(this, "antivirus_status", value, true);
            }
        }

        private global::System.Nullable<SupportedSecuritySystemAutoUpdateStatus> _AutoUpdateStatusField;
        [Alias(@"auto_update_status", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(2, Name=@"auto_update_status")]
        [Newtonsoft.Json.JsonPropertyAttribute(@"auto_update_status")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"auto_update_status")]
        public global::System.Nullable<SupportedSecuritySystemAutoUpdateStatus> AutoUpdateStatus
        {
            get
            {
                return this._AutoUpdateStatusField;
            }

            set
            {
                this._AutoUpdateStatusField = Validator.ValidateAndReturn<SecuritySystem, global::System.Nullable<SupportedSecuritySystemAutoUpdateStatus>>(this, "auto_update_status", value, true);
            }
        }

        private global::System.Nullable<SupportedSecuritySystemFirewallStatus> _FirewallStatusField;
        [Alias(@"firewall_status", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(3, Name=@"firewall_status")]
        [Newtonsoft.Json.JsonPropertyAttribute(@"firewall_status")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"firewall_status")]
        public global::System.Nullable<SupportedSecuritySystemFirewallStatus> FirewallStatus
        {
            get
            {
                return this._FirewallStatusField;
            }

            set
            {
                this._FirewallStatusField = Validator.ValidateAndReturn<SecuritySystem, global::System.Nullable<SupportedSecuritySystemFirewallStatus>>(this, "firewall_status", value, true);
            }
        }

        private global::System.Nullable<global::System.DateTimeOffset> _TimeMachineBackupAtField;
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.DateTimeOffset> TimeMachineBackupAt
        {
            get
            {
                return this._TimeMachineBackupAtField;
            }

            set
            {
                this._TimeMachineBackupAtField = Validator.ValidateAndReturn<SecuritySystem, global::System.Nullable<global::System.DateTimeOffset>>(this, "time_machine_backup_at", value, true);
            }
        }

        [Alias(@"time_machine_backup_at", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(4, Name=@"time_machine_backup_at")]
        [Newtonsoft.Json.JsonPropertyAttribute(@"time_machine_backup_at")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"time_machine_backup_at")]
        [ProtoBuf.NullWrappedValueAttribute]
        public string SerializedTimeMachineBackupAt
        {
            get
            {
                return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(this.TimeMachineBackupAt);
            }

            set
            {
                this.TimeMachineBackupAt = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }

        private global::System.Nullable<bool> _IsTimeMachineBackupEnabledField;
        [Alias(@"is_time_machine_backup_enabled", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(5, Name=@"is_time_machine_backup_enabled")]
        [Newtonsoft.Json.JsonPropertyAttribute(@"is_time_machine_backup_enabled")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"is_time_machine_backup_enabled")]
        [ProtoBuf.NullWrappedValueAttribute]
        public global::System.Nullable<bool> IsTimeMachineBackupEnabled
        {
            get
            {
                return this._IsTimeMachineBackupEnabledField;
            }

            set
            {
                this._IsTimeMachineBackupEnabledField = Validator.ValidateAndReturn<SecuritySystem, global::System.Nullable<bool>>(this, "is_time_machine_backup_enabled", value, true);
            }
        }

        private global::System.Nullable<global::System.DateTimeOffset> _RecoveryKeyCreatedAtField;
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.DateTimeOffset> RecoveryKeyCreatedAt
        {
            get
            {
                return this._RecoveryKeyCreatedAtField;
            }

            set
            {
                this._RecoveryKeyCreatedAtField = Validator.ValidateAndReturn<SecuritySystem, global::System.Nullable<global::System.DateTimeOffset>>(this, "recovery_key_created_at", value, true);
            }
        }

        [Alias(@"recovery_key_created_at", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(6, Name=@"recovery_key_created_at")]
        [Newtonsoft.Json.JsonPropertyAttribute(@"recovery_key_created_at")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"recovery_key_created_at")]
        [ProtoBuf.NullWrappedValueAttribute]
        public string SerializedRecoveryKeyCreatedAt
        {
            get
            {
                return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(this.RecoveryKeyCreatedAt);
            }

            set
            {
                this.RecoveryKeyCreatedAt = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }

        private global::System.Nullable<global::System.DateTimeOffset> _RecoveryKeyLastValidAtField;
        [Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute]
        public global::System.Nullable<global::System.DateTimeOffset> RecoveryKeyLastValidAt
        {
            get
            {
                return this._RecoveryKeyLastValidAtField;
            }

            set
            {
                this._RecoveryKeyLastValidAtField = Validator.ValidateAndReturn<SecuritySystem, global::System.Nullable<global::System.DateTimeOffset>>(this, "recovery_key_last_valid_at", value, true);
            }
        }

        [Alias(@"recovery_key_last_valid_at", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(7, Name=@"recovery_key_last_valid_at")]
        [Newtonsoft.Json.JsonPropertyAttribute(@"recovery_key_last_valid_at")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"recovery_key_last_valid_at")]
        [ProtoBuf.NullWrappedValueAttribute]
        public string SerializedRecoveryKeyLastValidAt
        {
            get
            {
                return LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.ToSerializedIso8601Utc(this.RecoveryKeyLastValidAt);
            }

            set
            {
                this.RecoveryKeyLastValidAt = LanvaRen.UEM.SchemaRegistry.ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }

        private global::System.Nullable<bool> _IsFirewallEnabledField;
        [Alias(@"is_firewall_enabled", IsNullable=true)]
        [ProtoBuf.ProtoMemberAttribute(8, Name=@"is_firewall_enabled")]
        [Newtonsoft.Json.JsonPropertyAttribute(@"is_firewall_enabled")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute(@"is_firewall_enabled")]
        [ProtoBuf.NullWrappedValueAttribute]
        public global::System.Nullable<bool> IsFirewallEnabled
        {
            get
            {
                return this._IsFirewallEnabledField;
            }

            set
            {
                this._IsFirewallEnabledField = Validator.ValidateAndReturn<SecuritySystem, global::System.Nullable<bool>>(this, "is_firewall_enabled", value, true);
            }
        }

        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap
        {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(SecuritySystem left, SecuritySystem right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(SecuritySystem left, SecuritySystem right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(SecuritySystem other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as SecuritySystem);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, groupName: groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                this.AntivirusStatus, 
                this.AutoUpdateStatus, 
                this.FirewallStatus, 
                this.TimeMachineBackupAt, 
                this.IsTimeMachineBackupEnabled, 
                this.RecoveryKeyCreatedAt, 
                this.RecoveryKeyLastValidAt, 
                this.IsFirewallEnabled
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.AntivirusStatus = (dynamic)value.AntivirusStatus;
            this.AutoUpdateStatus = (dynamic)value.AutoUpdateStatus;
            this.FirewallStatus = (dynamic)value.FirewallStatus;
            this.TimeMachineBackupAt = (dynamic)value.TimeMachineBackupAt;
            this.IsTimeMachineBackupEnabled = (dynamic)value.IsTimeMachineBackupEnabled;
            this.RecoveryKeyCreatedAt = (dynamic)value.RecoveryKeyCreatedAt;
            this.RecoveryKeyLastValidAt = (dynamic)value.RecoveryKeyLastValidAt;
            this.IsFirewallEnabled = (dynamic)value.IsFirewallEnabled;
        }
    }
}
