/*
 * Holds one update-agent record, made up of a device Guid, a name and a System.Version, for
 * protobuf-net and both JSON libraries. The Guid and the Version are each kept in typed form and
 * carried on the wire as strings through their Serialized properties. Every assignment passes
 * through Validator.ValidateAndReturn with its field name. IValidatable.Validate reports the
 * per-instance ErrorMap through ConvertErrorMap. Two records are equal when all three fields
 * match.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs
{
    using global::System;
    using global::System.Linq;
    using global::System.Threading;
    using global::System.Threading.Tasks;
    using global::System.Collections.Generic;
    using global::System.Collections.Immutable;
    using global::System.Text.RegularExpressions;
    using global::System.Runtime.CompilerServices;
    using global::System.Reflection;

    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(Name = "EdiUpdateAgent", Origin = "edi_ns.update_agent.proto", UseProtoMembersOnly = true)]
    [Alias("edi_ns.update_agent", SchemaUri="avro://edi_ns/update_agent")]
    public sealed class UpdateAgent :
         global::System.IEquatable<UpdateAgent>, global::LanvaRen.UEM.SchemaRegistry.V1.EdiNs.IEDIEntity, global::LanvaRen.UEM.SchemaRegistry.IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
        /// <summary>
        /// Serializers skip this typed member, and SerializedDeviceUuid (proto tag 1) carries it
        /// instead.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Guid DeviceUuid {
            get => this._DeviceUuidField;
            set => this._DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value);
        }
        private global::System.Guid _DeviceUuidField;


        [Alias("device_uuid", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = "device_uuid")]
        [global::Newtonsoft.Json.JsonProperty("device_uuid")]
        [global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
        public string SerializedDeviceUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(this.DeviceUuid) ?? DefaultValue.For<string>();
            // A null parse falls back to DefaultValue.For<Guid>(), and the value is then checked
            // under device_uuid.
            set => this.DeviceUuid = value.FromSerializedUuid() ?? DefaultValue.For<global::System.Guid>();
        }

        [Alias("name", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = "name")]
        [global::Newtonsoft.Json.JsonProperty("name")]
        [global::System.Text.Json.Serialization.JsonPropertyName("name")]
        public string Name {
            get => this._NameField;
            set => this._NameField = Validator.ValidateAndReturn(this, "name", value);
        }
        private string _NameField;


        /// <summary>
        /// Serializers skip this member, and SerializedVersion (proto tag 3) carries it as text.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        [global::System.Text.Json.Serialization.JsonIgnore]
        public global::System.Version Version {
            get => this._VersionField;
            set => this._VersionField = Validator.ValidateAndReturn(this, "version", value);
        }
        private global::System.Version _VersionField;


        [Alias("version", IsNullable=false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = "version")]
        [global::Newtonsoft.Json.JsonProperty("version")]
        [global::System.Text.Json.Serialization.JsonPropertyName("version")]
        public string SerializedVersion
        {
            // When the conversion returns null, DefaultValue.For<string>() takes its place.
            get => this.Version.ToSerializedVersion() ?? DefaultValue.For<string>();
            // Parsing goes back through the Version setter, so the result, or its DefaultValue
            // fallback, is checked under version.
            set => this.Version = value.FromSerializedVersion() ?? DefaultValue.For<global::System.Version>();
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();


	    public static bool operator ==(UpdateAgent left, UpdateAgent right) => object.Equals(left, right);

	    public static bool operator !=(UpdateAgent left, UpdateAgent right) => !object.Equals(left, right);

	    /// <summary>
	    /// Non-null instances are equal when DeviceUuid, Name and Version all match. Version
	    /// compares by component, so 1.2 and 1.2.0 differ, because Build is -1 in one and 0 in the
	    /// other.
	    /// </summary>
	    public bool Equals(UpdateAgent other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

	    public override bool Equals(object obj) => this.Equals(obj as UpdateAgent);

	    /// <summary>
	    /// Changing any of the three properties changes this hash.
	    /// </summary>
	    public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

	    IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => this.ConvertErrorMap(groupName: groupName);

	    object GetUniqueKeys() { 
	        return new { this.DeviceUuid, this.Name, this.Version } ;
	    }
	    /// <summary>
	    /// The argument's members are read by name at runtime, and a missing one throws. The fields
	    /// are assigned in order, so earlier assignments stay in place if a later one fails.
	    /// </summary>
	    void SetUniqueKeys(dynamic value) { 
	        this.DeviceUuid = value.DeviceUuid;
	        this.Name = value.Name;
	        this.Version = value.Version;
	    }

    }
}
