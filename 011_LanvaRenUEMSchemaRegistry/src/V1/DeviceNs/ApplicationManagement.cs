/*
 * Holds a device-side record of an application's management status, deployed version, branch-cache
 * entry, deployment parameters and managed flag, with mappings for protobuf and both JSON
 * libraries. Each property setter passes the incoming value through Validator.ValidateAndReturn
 * with its wire name and a nullability flag, and stores whatever that call returns. Equality and
 * hashing both use one anonymous object built from all five properties. Validate hands the
 * instance to Validator.ConvertErrorMap, alongside the per-instance ErrorMap exposed through
 * IValidatableInternal.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
  using global::System;
    using global::System.Collections.Generic;
    using ProtoBuf;
    using Newtonsoft.Json;
  using global::Avro;
  using global::Avro.Specific;
  using global::System.Collections.Immutable;
  using global::System.Xml.Serialization;

  using global::System.Text.Json.Serialization;


  ///<summary>
  ///ApplicationManagementStatus and Deployed version of Application for tracking its Health status
  ///</summary>

  [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
  [ProtoContract(UseProtoMembersOnly=true, Origin = "device_ns.application.proto", Name = @"DeviceApplicationManagement")]
  public sealed class ApplicationManagement : IDeviceEntity, IEntity, IEquatable<ApplicationManagement>, IValidatable, IValidatableInternal {

    private SupportedApplicationManagementStatus _StatusField;

    [Alias(@"status", IsNullable=false)]
    [ProtoMember(1, Name = @"status"), JsonProperty("status"), global::System.Text.Json.Serialization.JsonPropertyName("status")]
    public SupportedApplicationManagementStatus Status { 
      get {
        return _StatusField;
      } 
      set {
        // Status is the one property validated with the nullable flag set to false, matching its
        // alias IsNullable=false; every other setter passes true.
        _StatusField = Validator.ValidateAndReturn(this, "status", value, false);
      }
    }
    private global::System.Nullable<global::System.Guid> _DeploymentVersionUuidField;

    /// <summary>
    /// Both JSON serializers skip this Guid form; the value travels on the wire only through
    /// SerializedDeploymentVersionUuid below.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore, global::System.Text.Json.Serialization.JsonIgnore]
    public global::System.Nullable<global::System.Guid> DeploymentVersionUuid { 
      get {
        return _DeploymentVersionUuidField;
      } 
      set {
        _DeploymentVersionUuidField = Validator.ValidateAndReturn(this, "deployment_version_uuid", value, true);
      }
    }

    /// <summary>
    /// This string view is what protobuf and JSON read and write for deployment_version_uuid,
    /// converted by ConvertLogicalType in both directions.
    /// </summary>
    [Alias(@"deployment_version_uuid", IsNullable=true)]
    [ProtoMember(2, Name = @"deployment_version_uuid"), ProtoBuf.NullWrappedValue, JsonProperty("deployment_version_uuid"), global::System.Text.Json.Serialization.JsonPropertyName("deployment_version_uuid")]
    public string SerializedDeploymentVersionUuid { 
      get {
        return ConvertLogicalType.ToSerializedUuid(DeploymentVersionUuid);
      } 
      set {
        // The setter assigns through DeploymentVersionUuid rather than the field, so a
        // deserialized string is validated under the same name as a direct Guid assignment.
        DeploymentVersionUuid = ConvertLogicalType.FromSerializedUuid(value);
      }
    }
    private P2pBranchCache _P2pBranchCacheEntryField;

    [Alias(@"p2p_branch_cache_entry", IsNullable=true)]
    [ProtoMember(3, Name = @"p2p_branch_cache_entry"), JsonProperty("p2p_branch_cache_entry"), global::System.Text.Json.Serialization.JsonPropertyName("p2p_branch_cache_entry")]
    public P2pBranchCache P2pBranchCacheEntry { 
      get {
        return _P2pBranchCacheEntryField;
      } 
      set {
        _P2pBranchCacheEntryField = Validator.ValidateAndReturn(this, "p2p_branch_cache_entry", value, true);
      }
    }
    private global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ApplicationDeploymentParameters _ApplicationDeploymentParametersField;

    [Alias(@"application_deployment_parameters", IsNullable=true)]
    [ProtoMember(4, Name = @"application_deployment_parameters"), JsonProperty("application_deployment_parameters"), global::System.Text.Json.Serialization.JsonPropertyName("application_deployment_parameters")]
    public global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ApplicationDeploymentParameters ApplicationDeploymentParameters { 
      get {
        return _ApplicationDeploymentParametersField;
      } 
      set {
        _ApplicationDeploymentParametersField = Validator.ValidateAndReturn(this, "application_deployment_parameters", value, true);
      }
    }
    private global::System.Nullable<bool> _IsManagedField;

    [Alias(@"is_managed", IsNullable=true)]
    [ProtoMember(5, Name = @"is_managed"), ProtoBuf.NullWrappedValue, JsonProperty("is_managed"), global::System.Text.Json.Serialization.JsonPropertyName("is_managed")]
    public global::System.Nullable<bool> IsManaged { 
      get {
        return _IsManagedField;
      } 
      set {
        _IsManagedField = Validator.ValidateAndReturn(this, "is_managed", value, true);
      }
    }
    /// <summary>
    /// This member is an explicit interface implementation, so it is reachable only through an
    /// IValidatableInternal reference, and each instance starts with its own empty dictionary.
    /// </summary>
    IDictionary<string, object> IValidatableInternal.ErrorMap {
      get;
    } = new global::System.Collections.Generic.Dictionary<string, object>();

    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification="Performing validation")]
    public static bool operator==(ApplicationManagement left, ApplicationManagement right) {
      // object.Equals returns true when both sides are null and false when only one is; otherwise
      // it calls the Equals(object) override below.
      return object.Equals(left, right);
    }

    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification="Performing validation")]
    public static bool operator!=(ApplicationManagement left, ApplicationManagement right) {
      return !object.Equals(left, right); 
    }

    public bool Equals(ApplicationManagement other) {
      // Anonymous types compare member by member with each member's own Equals, so the two nested
      // objects decide their part of the result.
      return !(other is null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
    }

    public override bool Equals(object obj) {
      return Equals(obj as ApplicationManagement);
    }

    public override int GetHashCode() {
      // The hash comes from the same anonymous object as Equals, keeping the two consistent.
      // Because every property has a public setter, changing one after the instance is placed in a
      // hash-based collection changes its hash.
      return this.GetUniqueKeys().GetHashCode();
    }

    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1801:UnusedParameter", Justification="Reserved for future use")]
    IImmutableDictionary<string, object> IValidatable.Validate(string groupName) {
      // The instance is passed with null as the second argument, and groupName is forwarded
      // unchanged.
      return Validator.ConvertErrorMap(this, null, groupName);
    }

    private object GetUniqueKeys() {
      return new {
        P0 = this.Status,
        P1 = this.DeploymentVersionUuid,
        P2 = this.P2pBranchCacheEntry,
        P3 = this.ApplicationDeploymentParameters,
        P4 = this.IsManaged
      };
    }

    private void SetUniqueKeys(dynamic value) {
      // The argument is bound at run time, so it must expose members with these exact names. Each
      // assignment goes through the public setter, so validation runs again for every property.
      Status = value.Status;
      DeploymentVersionUuid = value.DeploymentVersionUuid;
      P2pBranchCacheEntry = value.P2pBranchCacheEntry;
      ApplicationDeploymentParameters = value.ApplicationDeploymentParameters;
      IsManaged = value.IsManaged;
    }
  }
}
