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
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemDeviceDesiredResourceSource", Origin = "uem.device_desired_resources.proto")]
    public sealed class DeviceDesiredResourceSource : IDeviceEvent, IEvent, IValidatable, IValidatableInternal, IEquatable<DeviceDesiredResourceSource>
    {
        private string _ActionTypeField;
        private DesiredResourceSource _SourceField;

        [JsonPropertyName("action_type"), Alias("action_type", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("action_type")]
        [ProtoMember(1, Name = "action_type")]
        public string ActionType
        {
            get => _ActionTypeField;
            set => _ActionTypeField = Validator.ValidateAndReturn(this, "action_type", value, false);
        }

        [JsonPropertyName("source"), Alias("source", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("source")]
        [ProtoMember(2, Name = "source")]
        public DesiredResourceSource Source
        {
            get => _SourceField;
            set => _SourceField = Validator.ValidateAndReturn(this, "source", value, false);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(DeviceDesiredResourceSource left, DeviceDesiredResourceSource right) => Equals(left, right);
        public static bool operator !=(DeviceDesiredResourceSource left, DeviceDesiredResourceSource right) => !Equals(left, right);

        public bool Equals(DeviceDesiredResourceSource other) => !(other is null) && GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => Equals(obj as DeviceDesiredResourceSource);

        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new { this.ActionType, this.Source };

        private void SetUniqueKeys(dynamic value)
        {
            ActionType = value.ActionType;
            Source = value.Source;
        }
    }
}
