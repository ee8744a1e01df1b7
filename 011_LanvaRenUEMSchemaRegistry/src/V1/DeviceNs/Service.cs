using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using Avro.Specific;
using Newtonsoft.Json;
using ProtoBuf;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceService", Origin = @"device_ns.service.proto")]
    [Alias("device_ns.service", SchemaUri = "avro://device_ns/service")]
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public sealed class Service : IComparable<Service>, IEquatable<Service>, IForceGenerateItemDiff, IHasDefinedUniqueKeys, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
    {
        [JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public Guid Uuid => ComputedValue.Md5Guid(Windows?.Name, Windows?.Path);
        [Alias("uuid", IsNullable = false)]
        [ProtoMember(1, Name = @"uuid")]
        [JsonProperty("uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public string SerializedUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
            }
            private set
            {
            }
        }

        ServiceWindows _WindowsField;
        [Alias("windows", IsNullable = true)]
        [ProtoMember(2, Name = @"windows")]
        [JsonProperty("windows")]
        [global::System.Text.Json.Serialization.JsonPropertyName("windows")]
        public ServiceWindows Windows
        {
            get
            {
                return this._WindowsField;
            }
            set
            {
                this._WindowsField = Validator.ValidateAndReturn<Service, ServiceWindows>(this, "windows", value, true);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(Service left, Service right)
        {
            return object.Equals(left, right);
        }
        public static bool operator !=(Service left, Service right)
        {
            return !object.Equals(left, right);
        }
        public int CompareTo(Service other)
        {
            if (other == null) { return 1; }
            int compare = 0;
            compare = this.Uuid.CompareTo(other.Uuid);
            if (compare != 0) { return compare; }
            return 0;
        }
        public bool Equals(Service other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as Service);
        }

        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<Service>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new { this.Windows?.Name, this.Windows?.Path };
        }
        private void SetUniqueKeys(dynamic value)
        {
            if (this.Windows != null) { this.Windows.Name = value.Name; }
            if (this.Windows != null) { this.Windows.Path = value.Path; }
        }
    }

}
