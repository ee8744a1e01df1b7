/*
 * Holds one required flag as a schema entity that maps to Avro, protobuf and both JSON libraries
 * under the vidm_configuration_enabled name. Each assignment is routed through the shared
 * Validator, and Validate passes the instance to Validator.ConvertErrorMap under the given group
 * name. Equality and hashing use an anonymous object built from the flag alone. Every instance
 * therefore falls into one of only two equality groups, true or false.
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
  [Alias("configuration_ns.enrollment_authentication", SchemaUri = "avro://configuration_ns/enrollment_authentication")]
  [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"ConfigurationEnrollmentAuthentication", Origin = @"configuration_ns.enrollment_authentication.proto")]
  public sealed class EnrollmentAuthentication : IEquatable<EnrollmentAuthentication>, IConfigurationEntity, IValidatable, IValidatableInternal
  {
    private bool _VidmConfigurationEnabledField;
    [Alias("vidm_configuration_enabled", IsNullable = false)]
    [global::ProtoBuf.ProtoMember(1, Name = "vidm_configuration_enabled")]
    [Newtonsoft.Json.JsonProperty("vidm_configuration_enabled")]
    [global::System.Text.Json.Serialization.JsonPropertyName("vidm_configuration_enabled")]
    public bool VidmConfigurationEnabled
    {
      get => _VidmConfigurationEnabledField;

      set
      {
        // false matches IsNullable = false on the alias. A bool cannot be null anyway, so an unset
        // instance holds false.
        _VidmConfigurationEnabledField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "vidm_configuration_enabled", value, false);
      }
    }
    /// <summary>
    /// This map is per instance and stays outside the unique key, so it never changes equality
    /// results.
    /// </summary>
    System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } =
        new System.Collections.Concurrent.ConcurrentDictionary<string, object>();
    public static bool operator ==(EnrollmentAuthentication left, EnrollmentAuthentication right) => Equals(left, right);
    public static bool operator !=(EnrollmentAuthentication left, EnrollmentAuthentication right) => !Equals(left, right);
    public bool Equals(EnrollmentAuthentication other)
    {
      // Example: a fresh instance and another whose flag was set to false both yield a key of
      // false. They compare equal and share a hash code.
      return !ReferenceEquals(other, null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
    }
    public override bool Equals(object obj)
    {
      // A non-EnrollmentAuthentication argument becomes null through the as cast. It then fails
      // the null check and returns false.
      return Equals(obj as EnrollmentAuthentication);
    }
    public override int GetHashCode()
    {
      return this.GetUniqueKeys().GetHashCode();
    }
    System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName)
    {
      return global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap<EnrollmentAuthentication>(this, groupName: groupName);
    }
    private object GetUniqueKeys()
    {
      return new
      {
        VidmConfigurationEnabled = this.VidmConfigurationEnabled
      };
    }
    private void SetUniqueKeys(dynamic value)
    {
      // The dynamic member must convert to bool at run time. A null or missing member throws
      // instead of assigning.
      this.VidmConfigurationEnabled = value.VidmConfigurationEnabled;
    }
  }
}
