namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
    using System;
    using System.CodeDom.Compiler;
    using Newtonsoft.Json;
    using ProtoBuf;

    [ProtoContract(UseProtoMembersOnly = true, Name = "UemApplicationSupport", Origin = "uem.application.proto")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class ApplicationSupport: 
            IEntity,
            IApplicationEntity,
            IValidatable,
            IValidatableInternal,
            IEquatable<ApplicationSupport> {
        private string _EmailAddressField;
        private string _PhoneNumberField;
        private string _UrlField;

        [Alias("email_address", IsNullable = true)]
        [ProtoMember(1, Name = "email_address")]
        [NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("email_address")]
        [JsonProperty("email_address")]
        public string EmailAddress {  
            get {
                return this._EmailAddressField;
            }
            set {
                this._EmailAddressField = Validator.ValidateAndReturn(this, "email_address", value, isNullable: true);
            }
        }

        [Alias("phone_number", IsNullable = true)]
        [ProtoMember(2, Name = "phone_number")]
        [NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("phone_number")]
        [JsonProperty("phone_number")]
        public string PhoneNumber {  
            get {
                return this._PhoneNumberField;
            }
            set {
                this._PhoneNumberField = Validator.ValidateAndReturn(this, "phone_number", value, isNullable: true);
            }
        }

        [Alias("url", IsNullable = true)]
        [ProtoMember(3, Name = "url")]
        [NullWrappedValue]
        [System.Text.Json.Serialization.JsonPropertyName("url")]
        [JsonProperty("url")]
        public string Url {  
            get {
                return this._UrlField;
            }
            set {
                this._UrlField = Validator.ValidateAndReturn(this, "url", value, isNullable: true);
            }
        }

        System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(ApplicationSupport left, ApplicationSupport right) => object.Equals(left, right);

        public static bool operator !=(ApplicationSupport left, ApplicationSupport right) => !object.Equals(left, right);

        public bool Equals(ApplicationSupport other) {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj) {
            return Equals(obj as ApplicationSupport);
        }

        public override int GetHashCode() {
            return GetUniqueKeys().GetHashCode();
        }

        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys() {
            return (EmailAddress, PhoneNumber, Url);
        }

        private void SetUniqueKeys(dynamic value) {
            EmailAddress = value.EmailAddress;
            PhoneNumber = value.PhoneNumber;
            Url = value.Url;
        }
    }
}
