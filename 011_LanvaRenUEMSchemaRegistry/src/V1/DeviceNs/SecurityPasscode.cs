#pragma warning disable

using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Serialization;
using LanvaRen.UEM;
using Avro;
using Avro.Specific;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceSecurityPasscode", Origin = "device_ns.security.proto")]
    public sealed class SecurityPasscode : IEquatable<SecurityPasscode>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
    {
        private bool? _IsPasscodeCompliantField;

        private bool? _IsPasscodeCompliantWithProfilesField;

        private bool? _IsPasscodePresentField;

        /// <remarks>
        /// This Prop represents is_passcode_compliant field of type bool?.
        /// <br/>
        /// Fullname of the field device_ns.security.passcode.is_passcode_compliant
        /// </remarks>
        [Alias("is_passcode_compliant", IsNullable = true)]
        [ProtoMemberAttribute(1, Name = "is_passcode_compliant")]
        [NullWrappedValueAttribute]
        [JsonProperty("is_passcode_compliant")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_passcode_compliant")]
        public bool? IsPasscodeCompliant
        {
            get
            {
                return _IsPasscodeCompliantField;
            }

            set
            {
                this._IsPasscodeCompliantField = Validator.ValidateAndReturn<SecurityPasscode, bool?>(this, "is_passcode_compliant", value, true);
            }
        }

        /// <remarks>
        /// This Prop represents is_passcode_compliant_with_profiles field of type bool?.
        /// <br/>
        /// Fullname of the field device_ns.security.passcode.is_passcode_compliant_with_profiles
        /// </remarks>
        [Alias("is_passcode_compliant_with_profiles", IsNullable = true)]
        [ProtoMemberAttribute(2, Name = "is_passcode_compliant_with_profiles")]
        [NullWrappedValueAttribute]
        [JsonProperty("is_passcode_compliant_with_profiles")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_passcode_compliant_with_profiles")]
        public bool? IsPasscodeCompliantWithProfiles
        {
            get
            {
                return _IsPasscodeCompliantWithProfilesField;
            }

            set
            {
                this._IsPasscodeCompliantWithProfilesField = Validator.ValidateAndReturn<SecurityPasscode, bool?>(this, "is_passcode_compliant_with_profiles", value, true);
            }
        }

        /// <remarks>
        /// This Prop represents is_passcode_present field of type bool?.
        /// <br/>
        /// Fullname of the field device_ns.security.passcode.is_passcode_present
        /// </remarks>
        [Alias("is_passcode_present", IsNullable = true)]
        [ProtoMemberAttribute(3, Name = "is_passcode_present")]
        [NullWrappedValueAttribute]
        [JsonProperty("is_passcode_present")]
        [global::System.Text.Json.Serialization.JsonPropertyName("is_passcode_present")]
        public bool? IsPasscodePresent
        {
            get
            {
                return _IsPasscodePresentField;
            }

            set
            {
                this._IsPasscodePresentField = Validator.ValidateAndReturn<SecurityPasscode, bool?>(this, "is_passcode_present", value, true);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(SecurityPasscode left, SecurityPasscode right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(SecurityPasscode left, SecurityPasscode right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(SecurityPasscode other)
        {
            return other != (SecurityPasscode)null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SecurityPasscode);
        }

        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<SecurityPasscode>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                IsPasscodeCompliant,
                IsPasscodeCompliantWithProfiles,
                IsPasscodePresent
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            IsPasscodeCompliant = value.IsPasscodeCompliant;
            IsPasscodeCompliantWithProfiles = value.IsPasscodeCompliantWithProfiles;
            IsPasscodePresent = value.IsPasscodePresent;
        }
    }
}
