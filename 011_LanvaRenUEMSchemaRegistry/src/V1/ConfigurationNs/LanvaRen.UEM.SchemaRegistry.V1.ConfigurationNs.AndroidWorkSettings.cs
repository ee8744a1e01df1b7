/*
 * Holds one nullable enterprise id as a schema entity that maps to Avro, protobuf and both JSON
 * libraries under the enterprise_id name. Every write goes through the shared Validator, and
 * Validate passes the instance and the caller's group name to Validator.ConvertErrorMap. Equality
 * and hashing both come from one anonymous key object. Two instances are therefore equal exactly
 * when their EnterpriseId strings are equal by ordinal comparison.
 */
using LanvaRen.UEM.SchemaRegistry.V1.ConfigurationNs;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.V1.ConfigurationNs
{
  [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
  [Alias("configuration_ns.android_work_settings", SchemaUri = "avro://configuration_ns/android_work_settings")]
  [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"ConfigurationAndroidWorkSettings", Origin = @"configuration_ns.android_work_settings.proto")]
  public sealed class AndroidWorkSettings : IEquatable<AndroidWorkSettings>, IConfigurationEntity, IValidatable, IValidatableInternal
  {
    private string _EnterpriseIdField;
    [Alias("enterprise_id", IsNullable = true)]
    [global::ProtoBuf.ProtoMember(1, Name = "enterprise_id")]
    [global::ProtoBuf.NullWrappedValue]
    [Newtonsoft.Json.JsonProperty("enterprise_id")]
    [global::System.Text.Json.Serialization.JsonPropertyName("enterprise_id")]
    public string EnterpriseId
    {
      get => _EnterpriseIdField;

      set
      {
        // The trailing true matches IsNullable = true on the alias. The field keeps whatever
        // ValidateAndReturn returns, not the raw value.
        _EnterpriseIdField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "enterprise_id", value, true);
      }
    }
    /// <summary>
    /// The error map belongs to each instance and is left out of the unique key, so nothing stored
    /// here affects equality or hashing.
    /// </summary>
    System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } =
        new System.Collections.Concurrent.ConcurrentDictionary<string, object>();
    /// <summary>
    /// Static object.Equals handles nulls first. Two null operands are equal, one null operand is
    /// unequal, and otherwise it calls the instance Equals.
    /// </summary>
    public static bool operator ==(AndroidWorkSettings left, AndroidWorkSettings right) => Equals(left, right);
    public static bool operator !=(AndroidWorkSettings left, AndroidWorkSettings right) => !Equals(left, right);
    public bool Equals(AndroidWorkSettings other)
    {
      return !ReferenceEquals(other, null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
    }
    public override bool Equals(object obj)
    {
      return Equals(obj as AndroidWorkSettings);
    }
    public override int GetHashCode()
    {
      // The hash follows the current EnterpriseId. Changing it while the instance sits in a hashed
      // set, or serves as a dictionary key, leaves the entry under its old hash.
      return this.GetUniqueKeys().GetHashCode();
    }
    System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName)
    {
      return global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap<AndroidWorkSettings>(this, groupName: groupName);
    }
    private object GetUniqueKeys()
    {
      return new
      {
        EnterpriseId = this.EnterpriseId
      };
    }
    /// <summary>
    /// Binding happens at run time, so value needs an EnterpriseId member or a
    /// RuntimeBinderException is thrown. The assignment still goes through the validating setter.
    /// </summary>
    private void SetUniqueKeys(dynamic value)
    {
      this.EnterpriseId = value.EnterpriseId;
    }
  }
}
