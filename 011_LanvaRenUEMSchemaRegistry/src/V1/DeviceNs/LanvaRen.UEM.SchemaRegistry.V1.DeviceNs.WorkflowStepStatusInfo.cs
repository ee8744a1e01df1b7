/*
 * Holds the status of one workflow step as a schema entity serialized by protobuf and both JSON
 * libraries. The status is a numeric code, a message, an optional execution id and an optional
 * string map. Every property write passes through Validator.ValidateAndReturn with its wire name
 * and nullability flag. Validate passes the instance to Validator.ConvertErrorMap. Equality and
 * hashing use all four values together, with Data compared by contents through CollectionKey.
 */
using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
  [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
  [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = @"DeviceWorkflowStepStatusInfo", Origin = @"device_ns.workflow_step.proto")]
  public sealed class WorkflowStepStatusInfo : IEquatable<WorkflowStepStatusInfo>, IDeviceEntity, IValidatable, IValidatableInternal
  {
    /// <summary>
    /// The backing fields are set only through the validating setters. Each field holds the value
    /// ValidateAndReturn returned for its property.
    /// </summary>
    private int _CodeField;
    private string _MessageField;
    private string _ExecutionIdField;
    private IDictionary<string, string> _DataField;
    [Alias("code", IsNullable = false)]
    [global::ProtoBuf.ProtoMember(1, Name = "code")]
    [global::Newtonsoft.Json.JsonProperty("code")]
    [global::System.Text.Json.Serialization.JsonPropertyName("code")]
    public int Code
    {
      get => _CodeField;

      set
      {
        // false matches IsNullable = false on the alias. The default value 0 applies until Code is
        // set.
        _CodeField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "code", value, false);
      }
    }
    [Alias("message", IsNullable = false)]
    [global::ProtoBuf.ProtoMember(2, Name = "message")]
    [global::Newtonsoft.Json.JsonProperty("message")]
    [global::System.Text.Json.Serialization.JsonPropertyName("message")]
    public string Message
    {
      get => _MessageField;

      set
      {
        // Message is marked not nullable on its alias, so the setter passes false even though the
        // type is a reference type.
        _MessageField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "message", value, false);
      }
    }
    [Alias("execution_id", IsNullable = true)]
    [global::ProtoBuf.ProtoMember(3, Name = "execution_id")]
    [global::ProtoBuf.NullWrappedValue]
    [global::Newtonsoft.Json.JsonProperty("execution_id")]
    [global::System.Text.Json.Serialization.JsonPropertyName("execution_id")]
    public string ExecutionId
    {
      get => _ExecutionIdField;

      set
      {
        // ExecutionId is the only string here marked with NullWrappedValue for protobuf. Its
        // nullability flag is true.
        _ExecutionIdField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "execution_id", value, true);
      }
    }
    [Alias("data", IsNullable = true)]
    [global::ProtoBuf.ProtoMember(4, Name = "data")]
    [global::Newtonsoft.Json.JsonProperty("data")]
    [global::System.Text.Json.Serialization.JsonPropertyName("data")]
    public IDictionary<string, string> Data
    {
      get => _DataField;

      set
      {
        // A null map is accepted by the flag passed here. The reference is stored as given, so
        // later changes through the caller's reference show up in Data and in its key.
        _DataField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "data", value, true);
      }
    }
    /// <summary>
    /// This is a per-instance map, excluded from the key, so recorded errors never make two
    /// statuses unequal.
    /// </summary>
    IDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal.ErrorMap { get; } =
        new ConcurrentDictionary<string, object>();
    public static bool operator ==(WorkflowStepStatusInfo left, WorkflowStepStatusInfo right) => Equals(left, right);
    public static bool operator !=(WorkflowStepStatusInfo left, WorkflowStepStatusInfo right) => !Equals(left, right);
    public bool Equals(WorkflowStepStatusInfo other)
    {
      // Example: two statuses with Code 3, Message "done" and the same ExecutionId and Data pairs
      // are equal. A Code of 4 on either one makes them unequal.
      return !ReferenceEquals(other, null) && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
    }
    public override bool Equals(object obj)
    {
      return Equals(obj as WorkflowStepStatusInfo);
    }
    public override int GetHashCode()
    {
      // The hash is rebuilt from all four values on every call. Mutating any of them, including
      // entries inside Data, changes it while the instance may sit in a hashed collection.
      return this.GetUniqueKeys().GetHashCode();
    }
    global::System.Collections.Immutable.IImmutableDictionary<string, object> global::LanvaRen.UEM.SchemaRegistry.IValidatable.Validate(string groupName)
    {
      return global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap<WorkflowStepStatusInfo>(this, groupName: groupName);
    }
    /// <summary>
    /// Anonymous-type equality compares each member with its default comparer. Data is therefore
    /// wrapped so that it matches by its contents, not by the dictionary instance.
    /// </summary>
    private object GetUniqueKeys()
    {
      // Code, Message and ExecutionId are compared by their default comparers: integer value and
      // ordinal string equality.
      return new
      {
        Code = this.Code,
        Message = this.Message,
        ExecutionId = this.ExecutionId,
        Data = CollectionKey.Of(this.Data)
      };
    }
    private void SetUniqueKeys(dynamic value)
    {
      // The four assignments run in this order, each through its own validating setter. Every
      // member must exist on value at run time, or a RuntimeBinderException stops the remaining
      // assignments.
      this.Code = value.Code;
      this.Message = value.Message;
      this.ExecutionId = value.ExecutionId;
      // value.Data must convert to IDictionary<string, string> at run time, or the assignment
      // throws.
      this.Data = value.Data;
    }
  }
}
