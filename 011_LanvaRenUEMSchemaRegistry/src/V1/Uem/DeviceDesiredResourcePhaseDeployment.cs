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
    [ProtoContract(UseProtoMembersOnly = true, Name = "UemDeviceDesiredResourcePhaseDeployment", Origin = "uem.device_desired_resources.proto")]
    public sealed class DeviceDesiredResourcePhaseDeployment : IDeviceEvent, IEvent, IValidatable, IValidatableInternal, IEquatable<DeviceDesiredResourcePhaseDeployment>
    {
        private Guid _PhaseUuidField;
        private string _PhaseNameField;

        private bool? _IsDeferredField;

        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public Guid PhaseUuid
        {
            get => _PhaseUuidField;
            set => _PhaseUuidField = Validator.ValidateAndReturn(this, "phase_uuid", value, false);
        }

        [JsonPropertyName("phase_uuid"), Alias("phase_uuid", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("phase_uuid")]
        [ProtoMember(1, Name = "phase_uuid")]
        public string SerializedPhaseUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(PhaseUuid) ?? DefaultValue.For<string>();
            set => PhaseUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }

        [JsonPropertyName("phase_name"), Alias("phase_name", IsNullable = false)]
        [Newtonsoft.Json.JsonProperty("phase_name")]
        [ProtoMember(2, Name = "phase_name")]
        public string PhaseName
        {
            get => _PhaseNameField;
            set => _PhaseNameField = Validator.ValidateAndReturn(this, "phase_name", value, false);
        }

        [JsonPropertyName("is_deferred"), Alias("is_deferred", IsNullable = true)]
        [Newtonsoft.Json.JsonProperty("is_deferred")]
        [ProtoMember(3, Name = "is_deferred")]
        [ProtoBuf.NullWrappedValue]
        public bool? IsDeferred
        {
            get => _IsDeferredField;
            set => _IsDeferredField = Validator.ValidateAndReturn(this, "is_deferred", value, true);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(DeviceDesiredResourcePhaseDeployment left, DeviceDesiredResourcePhaseDeployment right) => Equals(left, right);
        public static bool operator !=(DeviceDesiredResourcePhaseDeployment left, DeviceDesiredResourcePhaseDeployment right) => !Equals(left, right);

        public bool Equals(DeviceDesiredResourcePhaseDeployment other) => !(other is null) && GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => Equals(obj as DeviceDesiredResourcePhaseDeployment);

        public override int GetHashCode() => GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new { this.PhaseUuid, this.PhaseName, this.IsDeferred };

        private void SetUniqueKeys(dynamic value)
        {
            PhaseUuid = value.PhaseUuid;
            PhaseName = value.PhaseName;
            IsDeferred = value.IsDeferred;
        }
    }
}
