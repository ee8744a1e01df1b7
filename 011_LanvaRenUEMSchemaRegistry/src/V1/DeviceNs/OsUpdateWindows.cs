/*
 * Holds one Windows OS update record for a device and exposes it under snake_case names to
 * protobuf-net, Newtonsoft.Json and System.Text.Json. Each setter passes its value through
 * Validator.ValidateAndReturn, along with the wire name and a nullability flag, and stores what
 * that call returns in a private backing field. The update identifier and the install time have
 * typed properties hidden from JSON. Their string-typed Serialized twins are what serializers read
 * and write, and they convert through ConvertLogicalType. Equality and hashing use a snapshot of
 * all sixteen typed properties, and validation results come back through
 * Validator.ConvertErrorMap.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs {
    /// <summary>
    /// UseProtoMembersOnly makes protobuf-net serialize only members carrying ProtoMember, so the
    /// typed UpdateIdentifier and InstalledAt are left out of protobuf as well as JSON and travel
    /// only through their string twins.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name="DeviceOsUpdateWindows", Origin="device_ns.os_update.proto")]
    public sealed class OsUpdateWindows : global::System.IEquatable<OsUpdateWindows>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal {
        
        /// <summary>
        /// Backing fields are read directly by getters but written only through the validating
        /// setters, or by SetUniqueKeys, which also goes through those setters.
        /// </summary>
        private global::System.Guid _UpdateIdentifierField;
        
        private SupportedOsUpdateWindowsStatus _StatusField;
        
        private SupportedOsUpdateWindowsSource _SourceField;
        
        private SupportedOsUpdateWindowsServer _UpdateServerField;
        
        private string _ArticleIdField;
        
        private string _CategoryField;
        
        private string _DescriptionField;
        
        /// <summary>
        /// Null here means no install time is recorded; the string twin then carries whatever the
        /// converter produces for null.
        /// </summary>
        private global::System.Nullable<global::System.DateTimeOffset> _InstalledAtField;
        
        private string _DisplayModelField;
        
        private string _ProcessorArchitectureField;
        
        private string _ManufacturerNameField;
        
        /// <summary>
        /// Nullable so that a missing build number stays distinct from zero.
        /// </summary>
        private global::System.Nullable<int> _OsVersionBuildField;
        
        private string _OsVersionRevisionField;
        
        private string _OsDisplayNameField;
        
        private string _OsVersionDisplayNameField;
        
        private string _DeviceFriendlyNameField;
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Guid UpdateIdentifier {
            get {
                return this._UpdateIdentifierField;
            }
            set {
                // False marks this field as non-nullable, matching IsNullable=false on the Alias
                // of SerializedUpdateIdentifier; the field receives Validator's return value, not
                // necessarily the raw input.
                this._UpdateIdentifierField = Validator.ValidateAndReturn<OsUpdateWindows, global::System.Guid>(this, "update_identifier", value, false);
            }
        }

        /// <summary>
        /// Protobuf tag 1 and both JSON libraries bind to this string form under the same name, so
        /// the wire name stays identical across formats.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(1, Name="update_identifier")]
        [Alias("update_identifier", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("update_identifier")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("update_identifier")]
        public string SerializedUpdateIdentifier {
            get {
                // Formats the Guid as a string; if the converter yields null,
                // DefaultValue.For<string>() is returned instead, so a non-nullable field is never
                // emitted as null through this path.
                return ConvertLogicalType.ToSerializedUuid(this.UpdateIdentifier) ?? DefaultValue.For<string>();
            }
            set {
                // Parses the incoming string and substitutes DefaultValue.For<Guid>() when parsing
                // yields null; assigning through UpdateIdentifier rather than the field means
                // validation runs on the parsed value.
                this.UpdateIdentifier = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>());
            }
        }

        /// <summary>
        /// Tags 2 to 4 are enums with IsNullable=false, so each setter passes false and an enum
        /// value is always present on the wire.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(2, Name="status")]
        [Alias("status", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("status")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("status")]
        public SupportedOsUpdateWindowsStatus Status {
            get {
                return this._StatusField;
            }
            set {
                this._StatusField = Validator.ValidateAndReturn<OsUpdateWindows, SupportedOsUpdateWindowsStatus>(this, "status", value, false);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(3, Name="source")]
        [Alias("source", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("source")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("source")]
        public SupportedOsUpdateWindowsSource Source {
            get {
                return this._SourceField;
            }
            set {
                this._SourceField = Validator.ValidateAndReturn<OsUpdateWindows, SupportedOsUpdateWindowsSource>(this, "source", value, false);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(4, Name="update_server")]
        [Alias("update_server", IsNullable=false)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("update_server")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("update_server")]
        public SupportedOsUpdateWindowsServer UpdateServer {
            get {
                return this._UpdateServerField;
            }
            set {
                this._UpdateServerField = Validator.ValidateAndReturn<OsUpdateWindows, SupportedOsUpdateWindowsServer>(this, "update_server", value, false);
            }
        }

        /// <summary>
        /// NullWrappedValue lets protobuf-net carry a null string for this tag; every nullable
        /// member from tag 5 on carries the same attribute.
        /// </summary>
        [ProtoBuf.ProtoMemberAttribute(5, Name="article_id")]
        [ProtoBuf.NullWrappedValueAttribute()]
        [Alias("article_id", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("article_id")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("article_id")]
        public string ArticleId {
            get {
                return this._ArticleIdField;
            }
            set {
                // True marks the field as nullable, matching IsNullable=true on its Alias; the
                // string setters from here on follow this same pattern.
                this._ArticleIdField = Validator.ValidateAndReturn<OsUpdateWindows, string>(this, "article_id", value, true);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(6, Name="category")]
        [ProtoBuf.NullWrappedValueAttribute()]
        [Alias("category", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("category")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("category")]
        public string Category {
            get {
                return this._CategoryField;
            }
            set {
                this._CategoryField = Validator.ValidateAndReturn<OsUpdateWindows, string>(this, "category", value, true);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(7, Name="description")]
        [ProtoBuf.NullWrappedValueAttribute()]
        [Alias("description", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("description")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("description")]
        public string Description {
            get {
                return this._DescriptionField;
            }
            set {
                this._DescriptionField = Validator.ValidateAndReturn<OsUpdateWindows, string>(this, "description", value, true);
            }
        }
        
        /// <summary>
        /// Hidden from both JSON libraries; it is validated under the name "installed_at", the same
        /// name its serialized twin uses on the wire.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        [global::System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Nullable<global::System.DateTimeOffset> InstalledAt {
            get {
                return this._InstalledAtField;
            }
            set {
                this._InstalledAtField = Validator.ValidateAndReturn<OsUpdateWindows, global::System.Nullable<global::System.DateTimeOffset>>(this, "installed_at", value, true);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(8, Name="installed_at")]
        [ProtoBuf.NullWrappedValueAttribute()]
        [Alias("installed_at", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("installed_at")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("installed_at")]
        public string SerializedInstalledAt {
            get {
                // Unlike the uuid getter, there is no default fallback here, so a null InstalledAt
                // passes to the converter as null and the field may serialize as null.
                return ConvertLogicalType.ToSerializedIso8601Utc(this.InstalledAt);
            }
            set {
                // Parsed text goes through the InstalledAt setter, so the "installed_at"
                // validation applies to deserialized values too.
                this.InstalledAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(9, Name="display_model")]
        [ProtoBuf.NullWrappedValueAttribute()]
        [Alias("display_model", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("display_model")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("display_model")]
        public string DisplayModel {
            get {
                return this._DisplayModelField;
            }
            set {
                this._DisplayModelField = Validator.ValidateAndReturn<OsUpdateWindows, string>(this, "display_model", value, true);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(10, Name="processor_architecture")]
        [ProtoBuf.NullWrappedValueAttribute()]
        [Alias("processor_architecture", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("processor_architecture")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("processor_architecture")]
        public string ProcessorArchitecture {
            get {
                return this._ProcessorArchitectureField;
            }
            set {
                this._ProcessorArchitectureField = Validator.ValidateAndReturn<OsUpdateWindows, string>(this, "processor_architecture", value, true);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(11, Name="manufacturer_name")]
        [ProtoBuf.NullWrappedValueAttribute()]
        [Alias("manufacturer_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("manufacturer_name")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("manufacturer_name")]
        public string ManufacturerName {
            get {
                return this._ManufacturerNameField;
            }
            set {
                this._ManufacturerNameField = Validator.ValidateAndReturn<OsUpdateWindows, string>(this, "manufacturer_name", value, true);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(12, Name="os_version_build")]
        [ProtoBuf.NullWrappedValueAttribute()]
        [Alias("os_version_build", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("os_version_build")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("os_version_build")]
        public global::System.Nullable<int> OsVersionBuild {
            get {
                return this._OsVersionBuildField;
            }
            set {
                // Nullable int validated with true; null and an explicit build number both reach
                // the backing field through the validator.
                this._OsVersionBuildField = Validator.ValidateAndReturn<OsUpdateWindows, global::System.Nullable<int>>(this, "os_version_build", value, true);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(13, Name="os_version_revision")]
        [ProtoBuf.NullWrappedValueAttribute()]
        [Alias("os_version_revision", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("os_version_revision")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("os_version_revision")]
        public string OsVersionRevision {
            get {
                return this._OsVersionRevisionField;
            }
            set {
                this._OsVersionRevisionField = Validator.ValidateAndReturn<OsUpdateWindows, string>(this, "os_version_revision", value, true);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(14, Name="os_display_name")]
        [ProtoBuf.NullWrappedValueAttribute()]
        [Alias("os_display_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("os_display_name")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("os_display_name")]
        public string OsDisplayName {
            get {
                return this._OsDisplayNameField;
            }
            set {
                this._OsDisplayNameField = Validator.ValidateAndReturn<OsUpdateWindows, string>(this, "os_display_name", value, true);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(15, Name="os_version_display_name")]
        [ProtoBuf.NullWrappedValueAttribute()]
        [Alias("os_version_display_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("os_version_display_name")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("os_version_display_name")]
        public string OsVersionDisplayName {
            get {
                return this._OsVersionDisplayNameField;
            }
            set {
                this._OsVersionDisplayNameField = Validator.ValidateAndReturn<OsUpdateWindows, string>(this, "os_version_display_name", value, true);
            }
        }

        [ProtoBuf.ProtoMemberAttribute(16, Name="device_friendly_name")]
        [ProtoBuf.NullWrappedValueAttribute()]
        [Alias("device_friendly_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("device_friendly_name")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("device_friendly_name")]
        public string DeviceFriendlyName {
            get {
                return this._DeviceFriendlyNameField;
            }
            set {
                this._DeviceFriendlyNameField = Validator.ValidateAndReturn<OsUpdateWindows, string>(this, "device_friendly_name", value, true);
            }
        }
        
        /// <summary>
        /// Per-instance, initially empty error store used by the validation machinery; it is not
        /// part of GetUniqueKeys, so errors never affect equality or hashing.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        
        /// <summary>
        /// object.Equals handles nulls first: null == null is true, and x == null is false without
        /// calling Equals; otherwise it dispatches to Equals(object).
        /// </summary>
        public static bool operator ==(OsUpdateWindows left, OsUpdateWindows right) {
            return object.Equals(left, right);
        }
        
        public static bool operator !=(OsUpdateWindows left, OsUpdateWindows right) {
            return !object.Equals(left, right);
        }
        
        /// <summary>
        /// Value equality: two separate instances with the same sixteen property values are equal,
        /// because anonymous-type Equals compares each property with the default comparer, so
        /// strings compare by content.
        /// </summary>
        public bool Equals(OsUpdateWindows other) {
            return ((null != other) 
                        && GetUniqueKeys().Equals(other.GetUniqueKeys()));
        }
        
        public override bool Equals(object obj) {
            // The as-cast turns any object of another type into null, which the typed Equals
            // rejects, so the result is false rather than an exception.
            return this.Equals((obj as OsUpdateWindows));
        }
        
        /// <summary>
        /// The hash is derived from the same snapshot, so changing any property changes the hash;
        /// an instance mutated while held as a key in a hash-based collection will no longer be
        /// found there.
        /// </summary>
        public override int GetHashCode() {
            return GetUniqueKeys().GetHashCode();
        }
        
        /// <summary>
        /// Validates against the named group.
        /// </summary>
        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            // Passes null as the second argument and forwards groupName, returning Validator's
            // result as an immutable dictionary of field names to errors.
            return Validator.ConvertErrorMap<OsUpdateWindows>(this, null, groupName);
        }
        
        /// <summary>
        /// Both instances build this anonymous type from the same expression, so they share one
        /// type and compare member by member; adding or removing a property here changes what
        /// counts as equal.
        /// </summary>
        private object GetUniqueKeys() {
            return new { this.UpdateIdentifier, this.Status, this.Source, this.UpdateServer, this.ArticleId, this.Category, this.Description, this.InstalledAt, this.DisplayModel, this.ProcessorArchitecture, this.ManufacturerName, this.OsVersionBuild, this.OsVersionRevision, this.OsDisplayName, this.OsVersionDisplayName, this.DeviceFriendlyName };
        }
        
        /// <summary>
        /// Takes any object with members named like the snapshot's and assigns each through its
        /// validating setter; members are resolved at run time, so a missing name fails only when
        /// that line executes.
        /// </summary>
        private void SetUniqueKeys(dynamic value) {
            // Assignments run in order, so if a later cast or member lookup throws, the properties
            // set before it keep their new values. Casting null to Guid or to an enum throws,
            // while the string and nullable casts accept null.
            this.UpdateIdentifier = ((global::System.Guid)(value.UpdateIdentifier));
            this.Status = ((SupportedOsUpdateWindowsStatus)(value.Status));
            this.Source = ((SupportedOsUpdateWindowsSource)(value.Source));
            this.UpdateServer = ((SupportedOsUpdateWindowsServer)(value.UpdateServer));
            this.ArticleId = ((string)(value.ArticleId));
            this.Category = ((string)(value.Category));
            this.Description = ((string)(value.Description));
            // The nullable cast accepts a null install time, which the nullable setter then
            // validates under "installed_at".
            this.InstalledAt = ((global::System.Nullable<global::System.DateTimeOffset>)(value.InstalledAt));
            this.DisplayModel = ((string)(value.DisplayModel));
            this.ProcessorArchitecture = ((string)(value.ProcessorArchitecture));
            this.ManufacturerName = ((string)(value.ManufacturerName));
            // A null build number is allowed here too, since both the cast and the setter accept
            // null.
            this.OsVersionBuild = ((global::System.Nullable<int>)(value.OsVersionBuild));
            this.OsVersionRevision = ((string)(value.OsVersionRevision));
            this.OsDisplayName = ((string)(value.OsDisplayName));
            this.OsVersionDisplayName = ((string)(value.OsVersionDisplayName));
            this.DeviceFriendlyName = ((string)(value.DeviceFriendlyName));
        }
    }
}
