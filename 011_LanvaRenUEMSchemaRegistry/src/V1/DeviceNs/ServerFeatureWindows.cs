using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceServerFeatureWindows", Origin = @"device_ns.server_feature.proto")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class ServerFeatureWindows : IEquatable<ServerFeatureWindows>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
    {
        string _NameField;
        string _DisplayNameField;
        string _PathField;
        SupportedFeatureInstallState _InstallStateField;
        SupportedFeatureType _FeatureTypeField;
        [Alias("name", IsNullable = false)]
        [ProtoMember(1, Name = @"name")]
        [JsonProperty("name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name
        {
            get
            {
                return this._NameField;
            }
            set
            {
                this._NameField = Validator.ValidateAndReturn<ServerFeatureWindows, string>(this, "name", value, false);
            }
        }

        [Alias("display_name", IsNullable = false)]
        [ProtoMember(2, Name = @"display_name")]
        [JsonProperty("display_name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("display_name")]
        public string DisplayName
        {
            get
            {
                return this._DisplayNameField;
            }
            set
            {
                this._DisplayNameField = Validator.ValidateAndReturn<ServerFeatureWindows, string>(this, "display_name", value, false);
            }
        }

        [Alias("path", IsNullable = false)]
        [ProtoMember(3, Name = @"path")]
        [JsonProperty("path")]
        [global::System.Text.Json.Serialization.JsonPropertyName("path")]
        public string Path
        {
            get
            {
                return this._PathField;
            }
            set
            {
                this._PathField = Validator.ValidateAndReturn<ServerFeatureWindows, string>(this, "path", value, false);
            }
        }

        [Alias("install_state", IsNullable = false)]
        [ProtoMember(4, Name = @"install_state")]
        [JsonProperty("install_state")]
        [global::System.Text.Json.Serialization.JsonPropertyName("install_state")]
        public SupportedFeatureInstallState InstallState
        {
            get
            {
                return this._InstallStateField;
            }
            set
            {
                this._InstallStateField = Validator.ValidateAndReturn<ServerFeatureWindows, SupportedFeatureInstallState>(this, "install_state", value, false);
            }
        }

        [Alias("feature_type", IsNullable = false)]
        [ProtoMember(5, Name = @"feature_type")]
        [JsonProperty("feature_type")]
        [global::System.Text.Json.Serialization.JsonPropertyName("feature_type")]
        public SupportedFeatureType FeatureType
        {
            get
            {
                return this._FeatureTypeField;
            }
            set
            {
                this._FeatureTypeField = Validator.ValidateAndReturn<ServerFeatureWindows, SupportedFeatureType>(this, "feature_type", value, false);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(ServerFeatureWindows left, ServerFeatureWindows right)
        {
            return object.Equals(left, right);
        }
        public static bool operator !=(ServerFeatureWindows left, ServerFeatureWindows right)
        {
            return !object.Equals(left, right);
        }
        public bool Equals(ServerFeatureWindows other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ServerFeatureWindows);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<ServerFeatureWindows>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new { this.Name, this.DisplayName, this.Path, this.InstallState, this.FeatureType };
        }
        private void SetUniqueKeys(dynamic value)
        {
            Name = value.Name;
            DisplayName = value.DisplayName;
            Path = value.Path;
            InstallState = value.InstallState;
            FeatureType = value.FeatureType;
        }
    }
}
