/*
 * Defines a sealed record for one system enclosure, holding a device identifier and six text
 * fields, and makes it serializable through protobuf-net, Newtonsoft.Json and System.Text.Json
 * under snake_case schema names. Every property setter passes its value through
 * Validator.ValidateAndReturn with the schema field name before storing it. The identifier is held
 * as a Guid but travels on the wire as a string through a converting property. Equality and
 * hashing both rest on one anonymous object built from all seven properties, and validation
 * results come from a per-instance error map read by Validator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using ProtoBuf;
using ProtoBuf.Meta;
using ProtoBuf.Serializers;

namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs {
  /// <summary>
  /// With UseProtoMembersOnly, protobuf-net serializes only members carrying ProtoMember, so the
  /// Guid-typed DeviceUuid is never written directly; its string twin carries tag 1.
  /// </summary>
  [Alias("edi_ns.system_enclosure", SchemaUri = "avro://edi_ns/system_enclosure"), global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199"), ProtoContract(UseProtoMembersOnly = true, Name = "EdiSystemEnclosure", Origin = "edi_ns.system_enclosure.proto")]
  public sealed class SystemEnclosure : global::System.IEquatable<SystemEnclosure>, IEDIEntity, IEntity, IValidatable, IValidatableInternal {
    private global::System.Guid _DeviceUuidField;
    private string _ChassisTypesField;
    private string _ModelField;
    private string _SerialField;
    private string _DescriptionField;
    private string _ManufacturerField;
    private string _StatusField;
    [global::Newtonsoft.Json.JsonIgnore, global::System.Text.Json.Serialization.JsonIgnore]
    public global::System.Guid DeviceUuid {
      get {
        return _DeviceUuidField;
      }
      set {
        _DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false);
      }
    }
    /// <summary>
    /// Tags 1 to 7 fix each field's wire position, so renumbering them would misread data already
    /// stored under the old numbers.
    /// </summary>
    [Alias("device_uuid", IsNullable = false), ProtoMember(1, Name = "device_uuid"), global::Newtonsoft.Json.JsonProperty("device_uuid"), global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
    public string SerializedDeviceUuid {
      get {
        // A null conversion result is replaced by the default string value rather than returned as
        // null.
        return ConvertLogicalType.ToSerializedUuid(DeviceUuid) ?? DefaultValue.For<string>();
      }
      set {
        // Assigning through DeviceUuid instead of the backing field keeps validation on this path;
        // a null conversion result becomes the default Guid.
        DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
      }
    }
    [Alias("chassis_types", IsNullable = false), ProtoMember(2, Name = "chassis_types"), global::Newtonsoft.Json.JsonProperty("chassis_types"), global::System.Text.Json.Serialization.JsonPropertyName("chassis_types")]
    public string ChassisTypes {
      get {
        return _ChassisTypesField;
      }
      set {
        _ChassisTypesField = Validator.ValidateAndReturn(this, "chassis_types", value, false);
      }
    }
    [Alias("model", IsNullable = false), ProtoMember(3, Name = "model"), global::Newtonsoft.Json.JsonProperty("model"), global::System.Text.Json.Serialization.JsonPropertyName("model")]
    public string Model {
      get {
        return _ModelField;
      }
      set {
        _ModelField = Validator.ValidateAndReturn(this, "model", value, false);
      }
    }
    [Alias("serial", IsNullable = false), ProtoMember(4, Name = "serial"), global::Newtonsoft.Json.JsonProperty("serial"), global::System.Text.Json.Serialization.JsonPropertyName("serial")]
    public string Serial {
      get {
        return _SerialField;
      }
      set {
        _SerialField = Validator.ValidateAndReturn(this, "serial", value, false);
      }
    }
    [Alias("description", IsNullable = false), ProtoMember(5, Name = "description"), global::Newtonsoft.Json.JsonProperty("description"), global::System.Text.Json.Serialization.JsonPropertyName("description")]
    public string Description {
      get {
        return _DescriptionField;
      }
      set {
        _DescriptionField = Validator.ValidateAndReturn(this, "description", value, false);
      }
    }
    [Alias("manufacturer", IsNullable = false), ProtoMember(6, Name = "manufacturer"), global::Newtonsoft.Json.JsonProperty("manufacturer"), global::System.Text.Json.Serialization.JsonPropertyName("manufacturer")]
    public string Manufacturer {
      get {
        return _ManufacturerField;
      }
      set {
        _ManufacturerField = Validator.ValidateAndReturn(this, "manufacturer", value, false);
      }
    }
    [Alias("status", IsNullable = false), ProtoMember(7, Name = "status"), global::Newtonsoft.Json.JsonProperty("status"), global::System.Text.Json.Serialization.JsonPropertyName("status")]
    public string Status {
      get {
        return _StatusField;
      }
      set {
        _StatusField = Validator.ValidateAndReturn(this, "status", value, false);
      }
    }
    public static bool operator ==(SystemEnclosure left, SystemEnclosure right) {
      // Object.Equals returns true for two nulls and false when only one side is null, before it
      // reaches the virtual Equals.
      return global::System.Object.Equals(left, right);
    }
    public static bool operator !=(SystemEnclosure left, SystemEnclosure right) {
      return !global::System.Object.Equals(left, right);
    }
    public bool Equals(SystemEnclosure other) {
      // The anonymous objects compare member by member, so two enclosures that differ only in
      // Status are unequal.
      return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
    }
    public override bool Equals(object obj) {
      return Equals(obj as SystemEnclosure);
    }
    public override int GetHashCode() {
      // The hash covers every property, and the properties are mutable, so changing any field
      // after adding the instance to a hash set or dictionary key changes its hash.
      return GetUniqueKeys().GetHashCode();
    }
    IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
      return Validator.ConvertErrorMap(this, null, groupName);
    }
    /// <summary>
    /// Each instance gets its own empty map at construction, reached by Validator through the
    /// internal interface.
    /// </summary>
    IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();
    private object GetUniqueKeys() {
      return new { this.DeviceUuid, this.ChassisTypes, this.Model, this.Serial, this.Description, this.Manufacturer, this.Status };
    }
    private void SetUniqueKeys(object value) {
      // Members are bound by name at runtime, so a value lacking any of these seven properties
      // throws a runtime binder exception; each assignment also runs the validating setter.
      dynamic groups = value;
      this.DeviceUuid = groups.DeviceUuid;
      this.ChassisTypes = groups.ChassisTypes;
      this.Model = groups.Model;
      this.Serial = groups.Serial;
      this.Description = groups.Description;
      this.Manufacturer = groups.Manufacturer;
      this.Status = groups.Status;
    }
  }
}
#pragma warning restore 0612, 0618, 1591
#pragma warning restore 1573
#pragma warning restore 0101
