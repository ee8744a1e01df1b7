/*
 * Holds one logical-drive record for a device as eight fields, exposed to protobuf and to both
 * JSON libraries under snake_case names. Every public setter passes the incoming value through
 * Validator.ValidateAndReturn with its schema field name. The instance's ErrorMap is what Validate
 * converts into an immutable dictionary through ConvertErrorMap. DeviceUuid and IsBootable are
 * stored as Guid and int, but serializers see them only through Serialized companion properties
 * that convert in both directions. Equality and hashing are built from an anonymous object holding
 * all eight fields, so two instances are equal exactly when every field matches.
 */
#nullable enable
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Avro;
using Avro.Specific;
namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs {
    using global::System.Collections.Immutable;
#nullable enable
    [global::System.CodeDom.Compiler.GeneratedCode ("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator","8.2.9692.199")]
    [Alias("edi_ns.logical_drives", SchemaUri="avro://edi_ns/logical_drives")]
    [global::ProtoBuf.ProtoContract(Name = "EdiLogicalDrives", Origin = "edi_ns.logical_drives.proto", UseProtoMembersOnly=true)]
    public sealed class LogicalDrives
        :  global::System.IEquatable<LogicalDrives>
        , IEDIEntity
        , IEntity
        , IValidatable
        , IValidatableInternal
    {
        private global::System.Guid _DeviceUuidField;
        /// <summary>
        /// Hidden from both JSON serializers so that "device_uuid" is written once, as the string
        /// form produced by SerializedDeviceUuid.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore][global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid DeviceUuid {
            get {
                return _DeviceUuidField;
            }
            set {
                _DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false);
            }
        }
        /// <summary>
        /// Protobuf member numbers 1 to 8 follow the field order, and the Alias names match the
        /// JSON names.
        /// </summary>
        [Alias("device_uuid", IsNullable=false)]
        [ProtoBuf.ProtoMember (1, Name = "device_uuid")]
        [global::Newtonsoft.Json.JsonProperty ("device_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("device_uuid")]
        // uuid gets serialized and deserialized as a string in avro and must be given a default value when null
        public string SerializedDeviceUuid {
            get { 
                return 
                ConvertLogicalType.ToSerializedUuid(DeviceUuid) 
                ?? DefaultValue.For<string>() 
                ;
            }
            // Assigning through DeviceUuid rather than the backing field means the value still
            // goes through validation. If the conversion yields null, the Guid default is stored
            // instead.
            set { @DeviceUuid = 
                ConvertLogicalType.FromSerializedUuid(value) 
                ?? DefaultValue.For<global::System.Guid>()
                ;
            }
        }

        private string _NameField;
        [Alias("name", IsNullable=false)]
        [ProtoBuf.ProtoMember (2, Name = "name")]
        [global::Newtonsoft.Json.JsonProperty ("name")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("name")]
        public string Name {
            get {
                return _NameField;
            }
            set {
                // The field name passed here must match the Alias name so that validation results
                // are keyed the same way the serialized field is named.
                _NameField = Validator.ValidateAndReturn(this, "name", value, false);
            }
        }

        private string _TypeField;
        [Alias("type", IsNullable=false)]
        [ProtoBuf.ProtoMember (3, Name = "type")]
        [global::Newtonsoft.Json.JsonProperty ("type")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("type")]
        public string Type {
            get {
                return _TypeField;
            }
            set {
                _TypeField = Validator.ValidateAndReturn(this, "type", value, false);
            }
        }

        private string _FileSystemField;
        [Alias("file_system", IsNullable=false)]
        [ProtoBuf.ProtoMember (4, Name = "file_system")]
        [global::Newtonsoft.Json.JsonProperty ("file_system")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("file_system")]
        public string FileSystem {
            get {
                return _FileSystemField;
            }
            set {
                _FileSystemField = Validator.ValidateAndReturn(this, "file_system", value, false);
            }
        }

        private string _FreeSpaceField;
        [Alias("free_space", IsNullable=false)]
        [ProtoBuf.ProtoMember (5, Name = "free_space")]
        [global::Newtonsoft.Json.JsonProperty ("free_space")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("free_space")]
        public string FreeSpace {
            get {
                return _FreeSpaceField;
            }
            set {
                _FreeSpaceField = Validator.ValidateAndReturn(this, "free_space", value, false);
            }
        }

        /// <summary>
        /// Size is a long, while FreeSpace above is kept as a string, so the two are not directly
        /// comparable without parsing.
        /// </summary>
        private long _SizeField;
        [Alias("size", IsNullable=false)]
        [ProtoBuf.ProtoMember (6, Name = "size")]
        [global::Newtonsoft.Json.JsonProperty ("size")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("size")]
        public long Size {
            get {
                return _SizeField;
            }
            set {
                _SizeField = Validator.ValidateAndReturn(this, "size", value, false);
            }
        }

        private int _IsBootableField;
        /// <summary>
        /// Like DeviceUuid, the raw int is hidden from JSON, and only the bool form from
        /// SerializedIsBootable is serialized under "is_bootable".
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore][global::System.Text.Json.Serialization.JsonIgnore]
        public int IsBootable {
            get {
                return _IsBootableField;
            }
            set {
                _IsBootableField = Validator.ValidateAndReturn(this, "is_bootable", value, false);
            }
        }
        [Alias("is_bootable", IsNullable=false)]
        [ProtoBuf.ProtoMember (7, Name = "is_bootable")]
        [global::Newtonsoft.Json.JsonProperty ("is_bootable")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("is_bootable")]
        // int_boolean gets serialized and deserialized as a bool in avro and must be given a default value when null
        public bool SerializedIsBootable {
            get { 
                return 
                ConvertLogicalType.ToSerializedIntBoolean(IsBootable) 
                ?? DefaultValue.For<bool>() 
                ;
            }
            // A null result from the int-boolean conversion falls back to the int default, and the
            // result is then validated by the IsBootable setter.
            set { @IsBootable = 
                ConvertLogicalType.FromSerializedIntBoolean(value) 
                ?? DefaultValue.For<int>()
                ;
            }
        }

        private string _DescriptionField;
        [Alias("description", IsNullable=false)]
        [ProtoBuf.ProtoMember (8, Name = "description")]
        [global::Newtonsoft.Json.JsonProperty ("description")]
        [global::System.Text.Json.Serialization.JsonPropertyName ("description")]
        public string Description {
            get {
                return _DescriptionField;
            }
            set {
                _DescriptionField = Validator.ValidateAndReturn(this, "description", value, false);
            }
        }
        
        /// <summary>
        /// Each instance gets its own map. Validate reads it, so entries collected by the setters
        /// are reported per object.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// object.Equals returns true when both operands are null and false when only one is;
        /// otherwise it calls the virtual Equals(object).
        /// </summary>
        public static bool operator == (LogicalDrives left, LogicalDrives right) 
            => object.Equals(left, right);
        public static bool operator != (LogicalDrives left, LogicalDrives right) 
            => !object.Equals(left, right);
        /// <summary>
        /// The null check calls the overloaded !=, which resolves to object.Equals(other, null).
        /// That returns false for a non-null other without reaching this method again, so there is
        /// no recursion.
        /// </summary>
        public bool Equals(LogicalDrives other) =>
            other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        public override bool Equals(object obj) => 
            Equals(obj as LogicalDrives);
        /// <summary>
        /// The hash comes from the anonymous key, so it changes whenever any field changes. An
        /// instance should not be mutated while it is held in a hash-based collection.
        /// </summary>
        public override int GetHashCode() => 
            this.GetUniqueKeys().GetHashCode();

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName) =>
            this.ConvertErrorMap<LogicalDrives>(groupName: groupName);

        /// <summary>
        /// Anonymous types compare and hash every property by value, so this object serves as a
        /// composite key over all eight fields. For example, two drives that differ only in
        /// Description are unequal.
        /// </summary>
        private object GetUniqueKeys() => new
        {
            @DeviceUuid = this.DeviceUuid
            ,@Name = this.Name
            ,@Type = this.Type
            ,@FileSystem = this.FileSystem
            ,@FreeSpace = this.FreeSpace
            ,@Size = this.Size
            ,@IsBootable = this.IsBootable
            ,@Description = this.Description
        };
        /// <summary>
        /// Because dynamic binding is used, a value missing any of these members fails at runtime
        /// rather than at compile time. Each assignment goes through the public setters, so
        /// validation runs for every field.
        /// </summary>
        private void SetUniqueKeys(dynamic value) {
            DeviceUuid = value.DeviceUuid;
            Name = value.Name;
            Type = value.Type;
            FileSystem = value.FileSystem;
            FreeSpace = value.FreeSpace;
            Size = value.Size;
            IsBootable = value.IsBootable;
            Description = value.Description;
        }
    }
}
