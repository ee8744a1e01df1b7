/*
 * Holds a console API base address as a schema entity that maps to Avro, protobuf and both JSON
 * libraries under console_api_base_url. The static constructor registers a string rule with
 * Validator before any instance exists, and every write to the property then passes through
 * ValidateAndReturn. Validate passes the instance to Validator.ConvertErrorMap under a group name.
 * Equality and hashing compare only the address string, by ordinal comparison.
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
  [Alias("configuration_ns.service_urls", SchemaUri = "avro://configuration_ns/service_urls")]
  [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"ConfigurationServiceUrls", Origin = @"configuration_ns.service_urls.proto")]
  public sealed class ServiceUrls : IEquatable<ServiceUrls>, IConfigurationEntity, IValidatable, IValidatableInternal
  {
    /// <summary>
    /// A static constructor runs once per type, before the first instance is created. The rule is
    /// therefore registered before any setter on this class can run.
    /// </summary>
    static ServiceUrls()
    {
      global::LanvaRen.UEM.SchemaRegistry.Validator.RuleFor<ServiceUrls, string>((_, val) =>
      {
        return !System.Uri.IsWellFormedUriString(val, System.UriKind.Absolute) ? "Should be a valid absolute URI." : null;
      });
    }
    private string _ConsoleApiBaseUrlField;
    [Alias("console_api_base_url", IsNullable = true)]
    [global::ProtoBuf.ProtoMember(1, Name = "console_api_base_url")]
    [global::ProtoBuf.NullWrappedValue]
    [Newtonsoft.Json.JsonProperty("console_api_base_url")]
    [global::System.Text.Json.Serialization.JsonPropertyName("console_api_base_url")]
    public string ConsoleApiBaseUrl
    {
      get => _ConsoleApiBaseUrlField;

      set
      {
        // true matches IsNullable = true on the alias. The stored value is whatever
        // ValidateAndReturn hands back.
        _ConsoleApiBaseUrlField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "console_api_base_url", value, true);
      }
    }
    System.Collections.Generic.IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } =
        new System.Collections.Concurrent.ConcurrentDictionary<string, object>();
    public static bool operator ==(ServiceUrls left, ServiceUrls right) => Equals(left, right);
    public static bool operator !=(ServiceUrls left, ServiceUrls right) => !Equals(left, right);
    public bool Equals(ServiceUrls other)
    {
      return !ReferenceEquals(other, null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
    }
    public override bool Equals(object obj)
    {
      return Equals(obj as ServiceUrls);
    }
    public override int GetHashCode()
    {
      // The hash tracks the current address, so it changes whenever ConsoleApiBaseUrl is
      // reassigned.
      return this.GetUniqueKeys().GetHashCode();
    }
    System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName)
    {
      return global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap<ServiceUrls>(this, groupName: groupName);
    }
    private object GetUniqueKeys()
    {
      return new
      {
        ConsoleApiBaseUrl = this.ConsoleApiBaseUrl
      };
    }
    private void SetUniqueKeys(dynamic value)
    {
      // value must expose a ConsoleApiBaseUrl member at run time. The assignment re-runs
      // validation through the setter.
      this.ConsoleApiBaseUrl = value.ConsoleApiBaseUrl;
    }
  }
}
