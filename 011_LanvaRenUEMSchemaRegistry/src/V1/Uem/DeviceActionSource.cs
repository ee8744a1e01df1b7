using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using Avro.Reflect;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(Name = @"UemDeviceActionSource", UseProtoMembersOnly = true, Origin = @"uem.device_action.proto")]
    public sealed class DeviceActionSource :
        IEquatable<DeviceActionSource>, IDeviceEvent, IEvent, IValidatable, IValidatableInternal
    {
        private string _ComponentField;
        private string _IdentifierField;
        private string _NameField;
        private string _TagField;
        [Alias(@"component", IsNullable = false)]
        [ProtoMember(1, Name = @"component")]
        [JsonProperty("component")]
        [System.Text.Json.Serialization.JsonPropertyName("component")]
        public string Component
        {
            get
            {
                return _ComponentField;
            }
            set {
                _ComponentField = Validator.ValidateAndReturn(this, "component", value, false);
            }
        }
        [Alias(@"identifier", IsNullable = false)]
        [ProtoMember(2, Name = @"identifier")]
        [JsonProperty("identifier")]
        [System.Text.Json.Serialization.JsonPropertyName("identifier")]
        public string Identifier
        {
            get
            {
                return _IdentifierField;
            }
            set {
                _IdentifierField = Validator.ValidateAndReturn(this, "identifier", value, false);
            }
        }
        [Alias(@"name", IsNullable = false)]
        [ProtoMember(3, Name = @"name")]
        [JsonProperty("name")]
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name
        {
            get
            {
                return _NameField;
            }
            set {
                _NameField = Validator.ValidateAndReturn(this, "name", value, false);
            }
        }
        [Alias(@"tag", IsNullable = false)]
        [ProtoMember(4, Name = @"tag")]
        [JsonProperty("tag")]
        [System.Text.Json.Serialization.JsonPropertyName("tag")]
        public string Tag
        {
            get
            {
                return _TagField;
            }
            set {
                _TagField = Validator.ValidateAndReturn(this, "tag", value, false);
            }
        }
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        public static bool operator ==(DeviceActionSource left, DeviceActionSource right)
        {
            return Equals(left, right);
        }
        public static bool operator !=(DeviceActionSource left, DeviceActionSource right)
        {
            return !Equals(left, right);
        }
        public bool Equals(DeviceActionSource other)
        {
            return other != null &&
                GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as DeviceActionSource);
        }
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }
        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        private object GetUniqueKeys()
        {
            return new
            {
                Component,
                Identifier,
                Name,
                Tag
            };
        }
        private void SetUniqueKeys(dynamic value)
        {
            Component = value.Component;
            Identifier = value.Identifier;
            Name = value.Name;
            Tag = value.Tag;
        }
    }
}
