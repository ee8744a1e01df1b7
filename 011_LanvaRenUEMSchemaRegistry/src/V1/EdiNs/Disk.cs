using LanvaRen.UEM.Messaging;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Collections.Immutable;

namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199"), Alias("edi_ns.disk", SchemaUri = "avro://edi_ns/disk"), ProtoContract(Origin="edi_ns.disk.proto", Name="EdiDisk", UseProtoMembersOnly=true)]
    public sealed class Disk : IEquatable<Disk>, IEDIEntity, IEntity, IValidatable, IValidatableInternal
    {
        private Guid _DeviceUuidField;
        [global::System.Text.Json.Serialization.JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public Guid DeviceUuid
        {
            get => _DeviceUuidField;
            set => _DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false);
        }

        [ProtoMember(1, Name="device_uuid"), Alias("device_uuid", IsNullable=false), JsonProperty("device_uuid"), JsonPropertyName("device_uuid")]
        public string SerializedDeviceUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<string>();
            set => DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>();
        }

        private string _IdField;
        [ProtoMember(2, Name="id"), Alias("id", IsNullable=false), JsonProperty("id"), JsonPropertyName("id")]
        public string Id
        {
            get => _IdField;
            set => _IdField = Validator.ValidateAndReturn(this, "id", value, false);
        }

        private string _DiskIndexField;
        [ProtoMember(3, Name="disk_index"), Alias("disk_index", IsNullable=false), JsonProperty("disk_index"), JsonPropertyName("disk_index")]
        public string DiskIndex
        {
            get => _DiskIndexField;
            set => _DiskIndexField = Validator.ValidateAndReturn(this, "disk_index", value, false);
        }

        private string _InterfaceTypeField;
        [ProtoMember(4, Name="interface_type"), Alias("interface_type", IsNullable=false), JsonProperty("interface_type"), JsonPropertyName("interface_type")]
        public string InterfaceType
        {
            get => _InterfaceTypeField;
            set => _InterfaceTypeField = Validator.ValidateAndReturn(this, "interface_type", value, false);
        }

        private long _SizeField;
        [ProtoMember(5, Name="size"), Alias("size", IsNullable=false), JsonProperty("size"), JsonPropertyName("size")]
        public long Size
        {
            get => _SizeField;
            set => _SizeField = Validator.ValidateAndReturn(this, "size", value, false);
        }

        private long _PartitionsField;
        [ProtoMember(6, Name="partitions"), Alias("partitions", IsNullable=false), JsonProperty("partitions"), JsonPropertyName("partitions")]
        public long Partitions
        {
            get => _PartitionsField;
            set => _PartitionsField = Validator.ValidateAndReturn(this, "partitions", value, false);
        }

        private string _ManufacturerField;
        [ProtoMember(7, Name="manufacturer"), Alias("manufacturer", IsNullable=false), JsonProperty("manufacturer"), JsonPropertyName("manufacturer")]
        public string Manufacturer
        {
            get => _ManufacturerField;
            set => _ManufacturerField = Validator.ValidateAndReturn(this, "manufacturer", value, false);
        }

        private string _ModelField;
        [ProtoMember(8, Name="model"), Alias("model", IsNullable=false), JsonProperty("model"), JsonPropertyName("model")]
        public string Model
        {
            get => _ModelField;
            set => _ModelField = Validator.ValidateAndReturn(this, "model", value, false);
        }

        private string _DescriptionField;
        [ProtoMember(9, Name="description"), Alias("description", IsNullable=false), JsonProperty("description"), JsonPropertyName("description")]
        public string Description
        {
            get => _DescriptionField;
            set => _DescriptionField = Validator.ValidateAndReturn(this, "description", value, false);
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        public static bool operator ==(Disk left, Disk right)
            => object.Equals(left, right);

        public static bool operator !=(Disk left, Disk right)
            => !object.Equals(left, right);

        public bool Equals(Disk other)
            => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj)
            => Equals(obj as Disk);

        public override int GetHashCode()
            => GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
            => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys() => new
        {
            DeviceUuid,
            Id,
            DiskIndex,
            InterfaceType,
            Size,
            Partitions,
            Manufacturer,
            Model,
            Description
        };

        private void SetUniqueKeys(dynamic value)
        {
            DeviceUuid = (Guid)value.DeviceUuid;
            Id = (string)value.Id;
            DiskIndex = (string)value.DiskIndex;
            InterfaceType = (string)value.InterfaceType;
            Size = (long)value.Size;
            Partitions = (long)value.Partitions;
            Manufacturer = (string)value.Manufacturer;
            Model = (string)value.Model;
            Description = (string)value.Description;
        }

    }

}
