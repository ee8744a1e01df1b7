using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.SchemaRegistry;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemDesiredResourceSource", Origin = "uem.device_desired_resources.proto")]
    public sealed class DesiredResourceSource : IDeviceEvent, IEvent, IValidatable, IValidatableInternal, IEquatable<DesiredResourceSource>
    {
        private string _ComponentField;
        private string _IdentifierField;
        private string _NameField;
        private string _TagField;

        [JsonPropertyName("component"), Alias("component", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("component")]
        [ProtoMember(1, Name = "component")]
        public string Component
        {
            get => _ComponentField;
            set => _ComponentField = Validator.ValidateAndReturn(this, "component", value, false);
        }

        [JsonPropertyName("identifier"), Alias("identifier", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("identifier")]
        [ProtoMember(2, Name = "identifier")]
        public string Identifier
        {
            get => _IdentifierField;
            set => _IdentifierField = Validator.ValidateAndReturn(this, "identifier", value, false);
        }

        [JsonPropertyName("name"), Alias("name", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("name")]
        [ProtoMember(3, Name = "name")]
        public string Name
        {
            get => _NameField;
            set => _NameField = Validator.ValidateAndReturn(this, "name", value, false);
        }

        [JsonPropertyName("tag"), Alias("tag", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("tag")]
        [ProtoMember(4, Name = "tag")]
        public string Tag
        {
            get => _TagField;
            set => _TagField = Validator.ValidateAndReturn(this, "tag", value, false);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(DesiredResourceSource left, DesiredResourceSource right) => Equals(left, right);
        public static bool operator !=(DesiredResourceSource left, DesiredResourceSource right) => !Equals(left, right);

        public bool Equals(DesiredResourceSource other) => !(other is null) && GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => Equals(obj as DesiredResourceSource);

        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new { this.Component, this.Identifier, this.Name, this.Tag };

        private void SetUniqueKeys(dynamic value)
        {
            Component = value.Component;
            Identifier = value.Identifier;
            Name = value.Name;
            this.Tag = value.Tag;
        }
    }
}
