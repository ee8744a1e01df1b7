/*
 * Holds one Windows local user account as a schema entity that protobuf-net, Newtonsoft.Json and
 * System.Text.Json can all serialize under the same snake_case names. Each value reaches its
 * backing field only through Validator.ValidateAndReturn, called with the instance, the schema
 * name and a nullability flag, and the getters return whatever that call handed back. The two
 * timestamps are held as nullable DateTimeOffset but cross the wire as ISO 8601 UTC strings
 * through paired string properties. Equality and hashing compare all eleven values at once as an
 * anonymous-type key, and Validate turns the collected error map into an immutable dictionary.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    /// <summary>
    /// UseProtoMembersOnly limits protobuf to members with ProtoMemberAttribute, so only the string
    /// forms of the timestamps are written and the DateTimeOffset properties are skipped.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceLocalUserWindows", Origin="device_ns.local_user.proto")]
    public sealed class LocalUserWindows : global::System.IEquatable<LocalUserWindows>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
    {
        private string _NameField;
        
        private string _AccountTypeField;
        
        private string _SidField;
        
        private bool _IsDisabledField;
        
        private bool _IsLockedOutField;
        
        private bool _PasswordRequiredField;
        
        private bool _PasswordExpiresField;
        
        private string _FullNameField;
        
        private string _DescriptionField;
        
        /// <summary>
        /// Both timestamp fields are nullable, so an account can have no last logon or no
        /// password-set time, matching IsNullable=true on their string counterparts.
        /// </summary>
        private global::System.Nullable<global::System.DateTimeOffset> _LastLogonField;
        
        private global::System.Nullable<global::System.DateTimeOffset> _PasswordLastSetField;

        /// <summary>
        /// The same name appears in the protobuf member, both JSON attributes and Alias, so
        /// renaming a schema field means changing all four together, plus the name string passed in
        /// the setter.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name="name")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("name")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("name")]
        [Alias("name", IsNullable=false)]
        public string Name
        {
            get {
                return this._NameField;
            }
            set {
                // The last argument is false to match IsNullable=false on Alias, and the setter
                // stores the return value rather than the raw input, so the field holds whatever
                // the validator returns.
                this._NameField = Validator.ValidateAndReturn(this, "name", value, false);
            }
        }

        [global::ProtoBuf.ProtoMemberAttribute(2, Name="account_type")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("account_type")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("account_type")]
        [Alias("account_type", IsNullable=false)]
        public string AccountType
        {
            get {
                return this._AccountTypeField;
            }
            set {
                this._AccountTypeField = Validator.ValidateAndReturn(this, "account_type", value, false);
            }
        }

        [global::ProtoBuf.ProtoMemberAttribute(3, Name="sid")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("sid")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("sid")]
        [Alias("sid", IsNullable=false)]
        public string Sid
        {
            get {
                return this._SidField;
            }
            set {
                this._SidField = Validator.ValidateAndReturn(this, "sid", value, false);
            }
        }

        /// <summary>
        /// The flag properties are non-nullable bool, so an unset flag reads as false and cannot be
        /// told apart from an explicit false.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(4, Name="is_disabled")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_disabled")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_disabled")]
        [Alias("is_disabled", IsNullable=false)]
        public bool IsDisabled
        {
            get {
                return this._IsDisabledField;
            }
            set {
                this._IsDisabledField = Validator.ValidateAndReturn(this, "is_disabled", value, false);
            }
        }

        [global::ProtoBuf.ProtoMemberAttribute(5, Name="is_locked_out")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_locked_out")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_locked_out")]
        [Alias("is_locked_out", IsNullable=false)]
        public bool IsLockedOut
        {
            get {
                return this._IsLockedOutField;
            }
            set {
                this._IsLockedOutField = Validator.ValidateAndReturn(this, "is_locked_out", value, false);
            }
        }

        [global::ProtoBuf.ProtoMemberAttribute(6, Name="password_required")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("password_required")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("password_required")]
        [Alias("password_required", IsNullable=false)]
        public bool PasswordRequired
        {
            get {
                return this._PasswordRequiredField;
            }
            set {
                this._PasswordRequiredField = Validator.ValidateAndReturn(this, "password_required", value, false);
            }
        }

        [global::ProtoBuf.ProtoMemberAttribute(7, Name="password_expires")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("password_expires")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("password_expires")]
        [Alias("password_expires", IsNullable=false)]
        public bool PasswordExpires
        {
            get {
                return this._PasswordExpiresField;
            }
            set {
                this._PasswordExpiresField = Validator.ValidateAndReturn(this, "password_expires", value, false);
            }
        }

        [global::ProtoBuf.ProtoMemberAttribute(8, Name="full_name"), global::ProtoBuf.NullWrappedValueAttribute()]
        [global::Newtonsoft.Json.JsonPropertyAttribute("full_name")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("full_name")]
        [Alias("full_name", IsNullable=true)]
        public string FullName
        {
            get {
                return this._FullNameField;
            }
            set {
                // Here the flag is true, matching IsNullable=true, and NullWrappedValueAttribute
                // is applied only to these nullable members, not to the required ones with field
                // numbers 1 to 7.
                this._FullNameField = Validator.ValidateAndReturn(this, "full_name", value, true);
            }
        }

        [global::ProtoBuf.ProtoMemberAttribute(9, Name="description"), global::ProtoBuf.NullWrappedValueAttribute()]
        [global::Newtonsoft.Json.JsonPropertyAttribute("description")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("description")]
        [Alias("description", IsNullable=true)]
        public string Description
        {
            get {
                return this._DescriptionField;
            }
            set {
                this._DescriptionField = Validator.ValidateAndReturn(this, "description", value, true);
            }
        }

        /// <summary>
        /// Both JSON serializers ignore this typed property, so JSON and protobuf see the timestamp
        /// only through SerializedLastLogon.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public global::System.Nullable<global::System.DateTimeOffset> LastLogon
        {
            get {
                return this._LastLogonField;
            }
            set {
                // Validation is keyed by "last_logon", the same name SerializedLastLogon uses, so
                // an error from either entry point is recorded under one schema name.
                this._LastLogonField = Validator.ValidateAndReturn(this, "last_logon", value, true);
            }
        }
        
        /// <summary>
        /// Field number 10 and the JSON name belong to this string wrapper, which stores nothing
        /// itself and reads and writes LastLogon.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(10, Name="last_logon"), global::ProtoBuf.NullWrappedValueAttribute()]
        [global::Newtonsoft.Json.JsonPropertyAttribute("last_logon")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("last_logon")]
        [Alias("last_logon", IsNullable=true)]
        public string SerializedLastLogon
        {
            get {
                // The string is rebuilt from LastLogon on every read, so the output always
                // reflects the current DateTimeOffset value.
                return ConvertLogicalType.ToSerializedIso8601Utc(this.LastLogon);
            }
            set {
                // Incoming text is parsed and then assigned through the LastLogon setter, so
                // deserialized values go through the same validation call as values set directly.
                this.LastLogon = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }

        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public global::System.Nullable<global::System.DateTimeOffset> PasswordLastSet
        {
            get {
                return this._PasswordLastSetField;
            }
            set {
                this._PasswordLastSetField = Validator.ValidateAndReturn(this, "password_last_set", value, true);
            }
        }
        
        [global::ProtoBuf.ProtoMemberAttribute(11, Name="password_last_set"), global::ProtoBuf.NullWrappedValueAttribute()]
        [global::Newtonsoft.Json.JsonPropertyAttribute("password_last_set")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("password_last_set")]
        [Alias("password_last_set", IsNullable=true)]
        public string SerializedPasswordLastSet
        {
            get {
                return ConvertLogicalType.ToSerializedIso8601Utc(this.PasswordLastSet);
            }
            set {
                // As with SerializedLastLogon, parsing feeds the typed PasswordLastSet setter, so
                // validation runs under "password_last_set".
                this.PasswordLastSet = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }

        /// <summary>
        /// This is a get-only auto-property initialized to an empty map that collects errors
        /// recorded by the setters. Any errors reach callers through Validator.ConvertErrorMap in Validate.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap
        {
            get;
        } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// object.Equals returns true when both sides are null and false when exactly one is, and
        /// otherwise calls the overridden Equals, so these operators never throw on null operands.
        /// </summary>
        public static bool operator ==(LocalUserWindows left, LocalUserWindows right) => object.Equals(left, right);
        public static bool operator !=(LocalUserWindows left, LocalUserWindows right) => !object.Equals(left, right);
        /// <summary>
        /// The other != null check goes through operator != and then object.Equals(other, null),
        /// which returns without calling back into this method, so there is no recursion. Two
        /// instances are equal when all eleven values match, because anonymous types compare each
        /// member with its default equality.
        /// </summary>
        public bool Equals(LocalUserWindows other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => Equals(obj as LocalUserWindows);
        /// <summary>
        /// The hash comes from the same anonymous key as Equals, so equal instances hash alike;
        /// changing any property changes the hash.
        /// </summary>
        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

        /// <summary>
        /// The groupName argument is passed on to Validator.ConvertErrorMap unchanged.
        /// </summary>
        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, groupName: groupName);

        /// <summary>
        /// The member order here fixes the order in which the anonymous type's Equals and
        /// GetHashCode visit the values; adding a schema field means adding it here as well, or
        /// equality will ignore it.
        /// </summary>
        private object GetUniqueKeys() => new
        {
            Name,
            AccountType,
            Sid,
            IsDisabled,
            IsLockedOut,
            PasswordRequired,
            PasswordExpires,
            FullName,
            Description,
            LastLogon,
            PasswordLastSet,
        };

        /// <summary>
        /// The argument is dynamic, so member lookup happens at run time: value must expose members
        /// with exactly these names, and a missing one throws a RuntimeBinderException when it is
        /// reached.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            // Each assignment goes through the public setter rather than the field, so every
            // copied value is validated, and the members are visited in the same order as the
            // GetUniqueKeys key.
            this.Name = value.Name;
            this.AccountType = value.AccountType;
            this.Sid = value.Sid;
            this.IsDisabled = value.IsDisabled;
            this.IsLockedOut = value.IsLockedOut;
            this.PasswordRequired = value.PasswordRequired;
            this.PasswordExpires = value.PasswordExpires;
            this.FullName = value.FullName;
            this.Description = value.Description;
            // The typed timestamp properties are assigned here, not their string forms, so no ISO
            // 8601 conversion takes place during the copy.
            this.LastLogon = value.LastLogon;
            this.PasswordLastSet = value.PasswordLastSet;
        }
    }
}
