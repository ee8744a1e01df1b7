namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
  using System;
  using System.Collections.Generic;
  using System.Collections.Immutable;
  using ProtoBuf;

  /// <summary>
  /// An update to Baseline
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
  [Alias("uem.baseline_update", SchemaUri="avro://uem/baseline_update")]
  [ProtoContract(Name="UemBaselineUpdate", UseProtoMembersOnly=true, Origin="uem.baseline_update.proto")]
  public sealed class BaselineUpdate : LanvaRen.UEM.SchemaRegistry.V1.EventNs.IUpdateEvent, System.IEquatable<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate>, LanvaRen.UEM.SchemaRegistry.V1.Uem.IBaselineEvent, IEvent, IValidatable, IValidatableInternal {
    
    private System.Guid _TenantUuidField;
    private System.Guid _UuidField;
    private System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _ChangesField;
    private long _SequenceNumberField;
    private System.Nullable<System.Guid> _CustomerUuidField;
    
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public System.Guid TenantUuid {
      get {
        return _TenantUuidField;
      } set {
        _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
      }
    }
    
    [Alias("tenant_uuid", IsNullable=false)]
    [ProtoMember(1, Name="tenant_uuid")]
    [Newtonsoft.Json.JsonProperty("tenant_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
    public string SerializedTenantUuid {
      get {
        return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
      } set {
        TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
      }
    }
    
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public System.Guid Uuid {
      get {
        return _UuidField;
      } set {
        _UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
      }
    }
    
    [Alias("uuid", IsNullable=false)]
    [ProtoMember(2, Name="uuid")]
    [Newtonsoft.Json.JsonProperty("uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("uuid")]
    public string SerializedUuid {
      get {
        return ConvertLogicalType.ToSerializedUuid(Uuid) ?? DefaultValue.For<string>();
      } set {
        Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>();
      }
    }
    
    [Alias("changes", IsNullable=false)]
    [ProtoMember(3, Name="changes")]
    [Newtonsoft.Json.JsonProperty("changes")]
    [System.Text.Json.Serialization.JsonPropertyName("changes")]
    public System.Collections.Generic.IList<LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Changes {
      get {
        return _ChangesField;
      } set {
        _ChangesField = Validator.ValidateAndReturn(this, "changes", value, false);
      }
    }
    
    [Alias("sequence_number", IsNullable=false)]
    [ProtoMember(4, Name="sequence_number")]
    [Newtonsoft.Json.JsonProperty("sequence_number")]
    [System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
    public long SequenceNumber {
      get {
        return _SequenceNumberField;
      } set {
        _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
      }
    }
    
    [Newtonsoft.Json.JsonIgnore]
    [System.Text.Json.Serialization.JsonIgnore]
    public System.Nullable<System.Guid> CustomerUuid {
      get {
        return _CustomerUuidField;
      } set {
        _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
      }
    }
    
    [Alias("customer_uuid", IsNullable=true)]
    [ProtoMember(5, Name="customer_uuid")]
    [NullWrappedValue]
    [Newtonsoft.Json.JsonProperty("customer_uuid")]
    [System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
    public string SerializedCustomerUuid {
      get {
        return ConvertLogicalType.ToSerializedUuid(CustomerUuid);
      } set {
        CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
      }
    }
    
    IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
    
    /// <summary>
    /// <para>Determines whether the specified <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate"/> values are same.</para>
    /// </summary>
    /// <returns>
    /// <c>true</c> if two <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate"/> values are the same.
    /// </returns>
    /// <param name='left'>The first instance to test.</param>
    /// <param name='right'>The second instance to test.</param>
    public static bool operator ==(BaselineUpdate left, BaselineUpdate right) {
      return object.Equals(left, right);
    }
    
    /// <summary>
    /// <para>Determines whether the specified <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate"/> values are not the same.</para>
    /// </summary>
    /// <returns>
    /// <c>true</c> if the two <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate"/> are different.
    /// </returns>
    /// <param name='left'>The first instance to test.</param>
    /// <param name='right'>The second instance to test.</param>
    public static bool operator !=(BaselineUpdate left, BaselineUpdate right) {
      return !object.Equals(left, right);
    }
    
    /// <summary>
    /// <para>Determines whether the specified object is equal to the current <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate"/> object.</para>
    /// </summary>
    /// <returns>
    /// <c>true</c> if the specified object is equal to the current  <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate"/> object; otherwise, <c>false</c>.
    /// </returns>
    /// <param name='other'>
    /// The object to compare with the current <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate"/> object.
    /// </param>
    public bool Equals(BaselineUpdate other) {
      return (other != null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
    }
    
    /// <summary>
    /// <para>Determines whether the specified object is equal to the current <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate"/> object.</para>
    /// </summary>
    /// <returns>
    /// <c>true</c> if the specified object is equal to the current  <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate"/> object; otherwise, <c>false</c>.
    /// </returns>
    /// <param name='obj'>
    /// The object to compare with the current <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate"/> object.
    /// </param>
    public override bool Equals(object obj) {
      return Equals(obj as global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate);
    }
    
    /// <summary>
    /// <para>Serves as a hash function for a <see cref="global::LanvaRen.UEM.SchemaRegistry.V1.Uem.BaselineUpdate"/> object.</para>
    /// </summary>
    /// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
    public override int GetHashCode() {
      return GetUniqueKeys().GetHashCode();
    }
    
    IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
      return Validator.ConvertErrorMap(this, null, groupName);
    }
    
    private object GetUniqueKeys() {
      return new { TenantUuid, Uuid, Changes = CollectionKey.Of(Changes), SequenceNumber, CustomerUuid };
    }
    
    private void SetUniqueKeys(dynamic value) {
      TenantUuid = value.TenantUuid;
      Uuid = value.Uuid;
      Changes = value.Changes;
      SequenceNumber = value.SequenceNumber;
      CustomerUuid = value.CustomerUuid;
    }
  }
}
