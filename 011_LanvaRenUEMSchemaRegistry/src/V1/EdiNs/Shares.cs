/*
 * Holds one share entry for a device as five values: device UUID, name, description, path and
 * status, each mapped to the same field number and name for protobuf, Newtonsoft.Json and
 * System.Text.Json. Every setter stores the result of Validator.ValidateAndReturn under the
 * field's schema name rather than the raw value. Equality, the == and != operators and hashing all
 * compare the five values together through one anonymous object built by GetUniqueKeys.
 */
using ProtoBuf;
using System;
using Microsoft.Extensions.ObjectPool;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Collections.Generic;
#pragma warning disable CS8019, CS8669, CS8618
namespace LanvaRen.UEM.SchemaRegistry.V1.EdiNs;
[global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
[ProtoBuf.ProtoContract(UseProtoMembersOnly=true, Name=@"EdiShares", Origin=@"edi_ns.shares.proto")]
[Alias(@"edi_ns.shares", SchemaUri=@"avro://edi_ns/shares")]
public sealed class Shares: global::System.IEquatable<
#nullable disable
Shares>, IEDIEntity, IEntity, IValidatable, IValidatableInternal
{
    private global::System.Guid _DeviceUuidField;
    
    private string _NameField;
    
    private string _DescriptionField;
    
    private string _PathField;
    
    private string _StatusField;
    
    /// <summary>
    /// The Guid itself is kept out of JSON, and JSON and protobuf carry it only as the string in
    /// SerializedDeviceUuid.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore()]
    [global::System.Text.Json.Serialization.JsonIgnore()]
    public global::System.Guid DeviceUuid
    {
        get
        {
            return this._DeviceUuidField;
        }
        set
        {
            this._DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false);
        }
    }
    
    [Alias(@"device_uuid", IsNullable=false)]
    [ProtoBuf.ProtoMember(1, Name=@"device_uuid")]
    [Newtonsoft.Json.JsonProperty("device_uuid")]
    [global::System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
    public string SerializedDeviceUuid
    {
        get
        {
            // If the conversion returns null, the string default from DefaultValue.For is emitted
            // instead.
            return ConvertLogicalType.ToSerializedUuid(this.DeviceUuid as global::System.Guid?) ?? DefaultValue.For<string>();
        }
        set
        {
            // Assigning through DeviceUuid, not the field, makes parsed values pass the same
            // validation as direct sets, and an unparsable or null string that converts to null
            // becomes the default Guid.
            this.DeviceUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }
    }
    
    [Alias(@"name", IsNullable=false)]
    [ProtoBuf.ProtoMember(2, Name=@"name")]
    [Newtonsoft.Json.JsonProperty("name")]
    [global::System.Text.Json.Serialization.JsonPropertyName("name")]
    public string Name
    {
        get
        {
            return this._NameField;
        }
        set
        {
            this._NameField = Validator.ValidateAndReturn(this, "name", value, false);
        }
    }
    
    [Alias(@"description", IsNullable=false)]
    [ProtoBuf.ProtoMember(3, Name=@"description")]
    [Newtonsoft.Json.JsonProperty("description")]
    [global::System.Text.Json.Serialization.JsonPropertyName("description")]
    public string Description
    {
        get
        {
            return this._DescriptionField;
        }
        set
        {
            this._DescriptionField = Validator.ValidateAndReturn(this, "description", value, false);
        }
    }
    
    [Alias(@"path", IsNullable=false)]
    [ProtoBuf.ProtoMember(4, Name=@"path")]
    [Newtonsoft.Json.JsonProperty("path")]
    [global::System.Text.Json.Serialization.JsonPropertyName("path")]
    public string Path
    {
        get
        {
            return this._PathField;
        }
        set
        {
            this._PathField = Validator.ValidateAndReturn(this, "path", value, false);
        }
    }
    
    [Alias(@"status", IsNullable=false)]
    [ProtoBuf.ProtoMember(5, Name=@"status")]
    [Newtonsoft.Json.JsonProperty("status")]
    [global::System.Text.Json.Serialization.JsonPropertyName("status")]
    public string Status
    {
        get
        {
            return this._StatusField;
        }
        set
        {
            this._StatusField = Validator.ValidateAndReturn(this, "status", value, false);
        }
    }
    
    /// <summary>
    /// Each instance gets its own dictionary when it is constructed.
    /// </summary>
    global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap
    {
        get;
    } = new global::System.Collections.Generic.Dictionary<string, object>();
    
    /// <summary>
    /// object.Equals handles null on either side before it reaches the Equals override, so two
    /// nulls compare equal and a single null compares unequal.
    /// </summary>
    public static bool operator==(Shares left, Shares right)
    {
        return object.Equals(left, right);
    }
    
    public static bool operator!=(Shares left, Shares right)
    {
        return !object.Equals(left, right);
    }
    
    public bool Equals(Shares other)
    {
        // Anonymous objects compare member by member with default equality, so strings match only
        // when they are ordinally identical; two shares that differ only in Status "on" versus
        // "On" are unequal.
        return (other != null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
    }
    
    public override bool Equals(object obj)
    {
        return this.Equals((obj as Shares));
    }
    
    public override int GetHashCode()
    {
        // The hash comes from the same five values as Equals, so any property change also changes
        // the hash.
        return this.GetUniqueKeys().GetHashCode();
    }
    
    global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
    {
        // Error conversion is delegated to Validator, passing null as the second argument along
        // with the requested group.
        return Validator.ConvertErrorMap(this, null, groupName);
    }
    
    private object GetUniqueKeys()
    {
        return new {    this.DeviceUuid, 
            this.Name, 
            this.Description, 
            this.Path, 
            this.Status };
    }
    
    /// <summary>
    /// Members are looked up by name at runtime through dynamic binding, so a value lacking any of
    /// the five properties throws when that line runs, after earlier properties are already set;
    /// each assignment goes through a validating setter.
    /// </summary>
    private void SetUniqueKeys(dynamic value)
    {
        this.DeviceUuid = value.DeviceUuid;
        this.Name = value.Name;
        this.Description = value.Description;
        this.Path = value.Path;
        this.Status = value.Status;
    }
}
