/*
 * Defines the WorkflowStatus audit record as a protobuf message, plus the holder that registers
 * its schema. WorkflowAuditReflection's static constructor builds a file descriptor from embedded
 * bytes and binds WorkflowStatus, its parser and its property names to it, so every Descriptor
 * lookup depends on that one-time setup. A record has twelve strings and one int32 count. Strings
 * are never null and start empty, and empty or zero counts as unset: such values are skipped when
 * writing, sizing, hashing and merging. Unrecognised wire fields are kept and written back out.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace EvviNo.Hub.Audits.Workflows {

  /// <summary>Holder for reflection information generated from Audit/Workflows/WorkflowAudit.proto</summary>
  public static class WorkflowAuditReflection {

    #region Descriptor
    /// <summary>File descriptor for Audit/Workflows/WorkflowAudit.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the value set by the static constructor; any access to this static member first
      // runs that constructor, so callers never see it unset.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static WorkflowAuditReflection() {
      // The schema bytes are stored as Base64 text split across several literals and joined before
      // decoding; the tags and field numbers used by WorkflowStatus below must agree with them.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CjFzaGFyZWQvcHJvdG9zL0F1ZGl0L1dvcmtmbG93cy9Xb3JrZmxvd0F1ZGl0",
            "LnByb3RvItkCCg5Xb3JrZmxvd1N0YXR1cxIVCg13b3JrZmxvd191dWlkGAEg",
            "ASgJEhUKDXdvcmtmbG93X25hbWUYAiABKAkSFQoNd29ya2Zsb3dfdHlwZRgD",
            "IAEoCRIYChB3b3JrZmxvd192ZXJzaW9uGAQgASgJEhwKFHdvcmtmbG93X3N0",
            "ZXBzX2NvdW50GAUgASgFEhoKEndvcmtmbG93X29wZXJhdGlvbhgGIAEoCRIX",
            "Cg93b3JrZmxvd19zdGF0dXMYByABKAkSEgoKZXJyb3JfY29kZRgIIAEoCRIV",
            "Cg1lcnJvcl9tZXNzYWdlGAkgASgJEhwKFHNhbXBsZV9yZXBvcnRlZF90aW1l",
            "GAogASgJEhUKDW1vZGlmaWVkX3RpbWUYCyABKAkSHAoUdG90YWxfZXhlY3V0",
            "aW9uX3RpbWUYDCABKAkSFwoPZGVwbG95bWVudF9tb2RlGA0gASgJQiSqAiFX",
            "b3Jrc3BhY2VPbmUuSHViLkF1ZGl0cy5Xb3JrZmxvd3NiBnByb3RvMw=="));
      // The empty array supplies no dependency descriptors. The property name array lists the C#
      // properties in the same order as field numbers 1 to 13, so WorkflowStatus_ sits seventh to
      // match field 7.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.Audits.Workflows.WorkflowStatus), global::EvviNo.Hub.Audits.Workflows.WorkflowStatus.Parser, new[]{ "WorkflowUuid", "WorkflowName", "WorkflowType", "WorkflowVersion", "WorkflowStepsCount", "WorkflowOperation", "WorkflowStatus_", "ErrorCode", "ErrorMessage", "SampleReportedTime", "ModifiedTime", "TotalExecutionTime", "DeploymentMode" }, null, null, null, null)
          }));
    }
    #endregion
  }
  #region Messages
  /// <summary>
  /// The debugger shows each instance through ToString, which is the JSON diagnostic form.
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class WorkflowStatus : pb::IMessage<WorkflowStatus>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One parser is shared by all callers; its factory makes a fresh empty WorkflowStatus for
    /// every parse, so parsed records never share state.
    /// </summary>
    private static readonly pb::MessageParser<WorkflowStatus> _parser = new pb::MessageParser<WorkflowStatus>(() => new WorkflowStatus());
    /// <summary>
    /// Keeps fields whose tags InternalMergeFrom does not handle; it stays null until such a field
    /// is read or merged, which is why every use checks for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<WorkflowStatus> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the first message type of the file descriptor, so WorkflowStatus must stay the first
      // message declared in that schema.
      get { return global::EvviNo.Hub.Audits.Workflows.WorkflowAuditReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public WorkflowStatus() {
    }

    /// <summary>
    /// Strings are immutable, so copying the references is enough; the unknown field set goes
    /// through UnknownFieldSet.Clone so the copy does not share it with the source.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public WorkflowStatus(WorkflowStatus other) : this() {
      workflowUuid_ = other.workflowUuid_;
      workflowName_ = other.workflowName_;
      workflowType_ = other.workflowType_;
      workflowVersion_ = other.workflowVersion_;
      workflowStepsCount_ = other.workflowStepsCount_;
      workflowOperation_ = other.workflowOperation_;
      workflowStatus_ = other.workflowStatus_;
      errorCode_ = other.errorCode_;
      errorMessage_ = other.errorMessage_;
      sampleReportedTime_ = other.sampleReportedTime_;
      modifiedTime_ = other.modifiedTime_;
      totalExecutionTime_ = other.totalExecutionTime_;
      deploymentMode_ = other.deploymentMode_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public WorkflowStatus Clone() {
      // Built by the copy constructor, so later changes to either record leave the other
      // unchanged.
      return new WorkflowStatus(this);
    }

    /// <summary>Field number for the "workflow_uuid" field.</summary>
    public const int WorkflowUuidFieldNumber = 1;
    /// <summary>
    /// All string fields start empty rather than null, so the other methods can read Length without
    /// a null check; an empty value is what marks the field as unset.
    /// </summary>
    private string workflowUuid_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string WorkflowUuid {
      get { return workflowUuid_; }
      set {
        // CheckNotNull throws on null, which keeps the non-null rule that the other methods rely
        // on; assign an empty string to clear the field instead.
        workflowUuid_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "workflow_name" field.</summary>
    public const int WorkflowNameFieldNumber = 2;
    private string workflowName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string WorkflowName {
      get { return workflowName_; }
      set {
        workflowName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "workflow_type" field.</summary>
    public const int WorkflowTypeFieldNumber = 3;
    private string workflowType_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string WorkflowType {
      get { return workflowType_; }
      set {
        workflowType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "workflow_version" field.</summary>
    public const int WorkflowVersionFieldNumber = 4;
    private string workflowVersion_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string WorkflowVersion {
      get { return workflowVersion_; }
      set {
        workflowVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "workflow_steps_count" field.</summary>
    public const int WorkflowStepsCountFieldNumber = 5;
    /// <summary>
    /// Defaults to zero, and zero is treated as unset, so a count of 0 is never written to the
    /// wire.
    /// </summary>
    private int workflowStepsCount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int WorkflowStepsCount {
      get { return workflowStepsCount_; }
      set {
        workflowStepsCount_ = value;
      }
    }

    /// <summary>Field number for the "workflow_operation" field.</summary>
    public const int WorkflowOperationFieldNumber = 6;
    private string workflowOperation_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string WorkflowOperation {
      get { return workflowOperation_; }
      set {
        workflowOperation_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "workflow_status" field.</summary>
    public const int WorkflowStatus_FieldNumber = 7;
    private string workflowStatus_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string WorkflowStatus_ {
      get { return workflowStatus_; }
      set {
        workflowStatus_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "error_code" field.</summary>
    public const int ErrorCodeFieldNumber = 8;
    private string errorCode_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ErrorCode {
      get { return errorCode_; }
      set {
        errorCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "error_message" field.</summary>
    public const int ErrorMessageFieldNumber = 9;
    private string errorMessage_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ErrorMessage {
      get { return errorMessage_; }
      set {
        errorMessage_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "sample_reported_time" field.</summary>
    public const int SampleReportedTimeFieldNumber = 10;
    private string sampleReportedTime_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SampleReportedTime {
      get { return sampleReportedTime_; }
      set {
        sampleReportedTime_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "modified_time" field.</summary>
    public const int ModifiedTimeFieldNumber = 11;
    private string modifiedTime_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ModifiedTime {
      get { return modifiedTime_; }
      set {
        modifiedTime_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "total_execution_time" field.</summary>
    public const int TotalExecutionTimeFieldNumber = 12;
    private string totalExecutionTime_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string TotalExecutionTime {
      get { return totalExecutionTime_; }
      set {
        totalExecutionTime_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "deployment_mode" field.</summary>
    public const int DeploymentModeFieldNumber = 13;
    private string deploymentMode_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DeploymentMode {
      get { return deploymentMode_; }
      set {
        deploymentMode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as cast turns any object that is not a WorkflowStatus, including null, into null, so
      // the typed overload returns false for it.
      return Equals(other as WorkflowStatus);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(WorkflowStatus other) {
      // Null is never equal, and the same reference is equal without comparing fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared by string value in field-number order, and the first difference
      // returns false.
      if (WorkflowUuid != other.WorkflowUuid) return false;
      if (WorkflowName != other.WorkflowName) return false;
      if (WorkflowType != other.WorkflowType) return false;
      if (WorkflowVersion != other.WorkflowVersion) return false;
      if (WorkflowStepsCount != other.WorkflowStepsCount) return false;
      if (WorkflowOperation != other.WorkflowOperation) return false;
      if (WorkflowStatus_ != other.WorkflowStatus_) return false;
      if (ErrorCode != other.ErrorCode) return false;
      if (ErrorMessage != other.ErrorMessage) return false;
      if (SampleReportedTime != other.SampleReportedTime) return false;
      if (ModifiedTime != other.ModifiedTime) return false;
      if (TotalExecutionTime != other.TotalExecutionTime) return false;
      if (DeploymentMode != other.DeploymentMode) return false;
      // Unknown fields count too, so two records with identical known fields but different
      // unrecognised data are not equal; the static Equals also handles both sets being null.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field, so unset fields add nothing.
      // For example, a record with only WorkflowStepsCount = 5 hashes to 1 ^ 5 = 4, because an int
      // hashes to its own value.
      int hash = 1;
      if (WorkflowUuid.Length != 0) hash ^= WorkflowUuid.GetHashCode();
      if (WorkflowName.Length != 0) hash ^= WorkflowName.GetHashCode();
      if (WorkflowType.Length != 0) hash ^= WorkflowType.GetHashCode();
      if (WorkflowVersion.Length != 0) hash ^= WorkflowVersion.GetHashCode();
      if (WorkflowStepsCount != 0) hash ^= WorkflowStepsCount.GetHashCode();
      if (WorkflowOperation.Length != 0) hash ^= WorkflowOperation.GetHashCode();
      if (WorkflowStatus_.Length != 0) hash ^= WorkflowStatus_.GetHashCode();
      if (ErrorCode.Length != 0) hash ^= ErrorCode.GetHashCode();
      if (ErrorMessage.Length != 0) hash ^= ErrorMessage.GetHashCode();
      if (SampleReportedTime.Length != 0) hash ^= SampleReportedTime.GetHashCode();
      if (ModifiedTime.Length != 0) hash ^= ModifiedTime.GetHashCode();
      if (TotalExecutionTime.Length != 0) hash ^= TotalExecutionTime.GetHashCode();
      if (DeploymentMode.Length != 0) hash ^= DeploymentMode.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Uses JsonFormatter.ToDiagnosticString, so the text is meant for logs and debugging, not as
      // a stable exchange format.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage routes the record to InternalWriteTo, which does the field-by-field
      // encoding.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in ascending field-number order and only when non-default. Each raw tag
      // is (field number << 3) | wire type, so field 1, which is length-delimited (type 2), gets 8
      // + 2 = 10.
      if (WorkflowUuid.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(WorkflowUuid);
      }
      if (WorkflowName.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(WorkflowName);
      }
      if (WorkflowType.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(WorkflowType);
      }
      if (WorkflowVersion.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(WorkflowVersion);
      }
      if (WorkflowStepsCount != 0) {
        // Field 5 is a varint (wire type 0), so its tag is 5 << 3 = 40.
        output.WriteRawTag(40);
        output.WriteInt32(WorkflowStepsCount);
      }
      if (WorkflowOperation.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(WorkflowOperation);
      }
      if (WorkflowStatus_.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(WorkflowStatus_);
      }
      if (ErrorCode.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(ErrorCode);
      }
      if (ErrorMessage.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(ErrorMessage);
      }
      if (SampleReportedTime.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(SampleReportedTime);
      }
      if (ModifiedTime.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(ModifiedTime);
      }
      if (TotalExecutionTime.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(TotalExecutionTime);
      }
      if (DeploymentMode.Length != 0) {
        // Field 13, length-delimited: 13 << 3 = 104, plus 2 gives 106.
        output.WriteRawTag(106);
        output.WriteString(DeploymentMode);
      }
      // Unknown fields are appended after the known ones, so data this type does not recognise
      // survives a read followed by a write.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must match InternalWriteTo field for field. Each set field costs one tag byte, since field
      // numbers up to 15 fit in a one-byte tag, plus its encoded value. For example, a
      // WorkflowUuid of "abc" adds 1 + (1 length byte + 3) = 5.
      int size = 0;
      if (WorkflowUuid.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(WorkflowUuid);
      }
      if (WorkflowName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(WorkflowName);
      }
      if (WorkflowType.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(WorkflowType);
      }
      if (WorkflowVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(WorkflowVersion);
      }
      if (WorkflowStepsCount != 0) {
        // A negative count is sign-extended as a varint and takes ten bytes, while small positive
        // counts take one.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(WorkflowStepsCount);
      }
      if (WorkflowOperation.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(WorkflowOperation);
      }
      if (WorkflowStatus_.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(WorkflowStatus_);
      }
      if (ErrorCode.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ErrorCode);
      }
      if (ErrorMessage.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ErrorMessage);
      }
      if (SampleReportedTime.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SampleReportedTime);
      }
      if (ModifiedTime.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ModifiedTime);
      }
      if (TotalExecutionTime.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(TotalExecutionTime);
      }
      if (DeploymentMode.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DeploymentMode);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(WorkflowStatus other) {
      // A null source is ignored and leaves this record unchanged.
      if (other == null) {
        return;
      }
      // Only non-empty or non-zero source values overwrite this record, so a merge can never clear
      // a field; for example, merging a source whose ErrorCode is empty keeps this record's
      // ErrorCode.
      if (other.WorkflowUuid.Length != 0) {
        WorkflowUuid = other.WorkflowUuid;
      }
      if (other.WorkflowName.Length != 0) {
        WorkflowName = other.WorkflowName;
      }
      if (other.WorkflowType.Length != 0) {
        WorkflowType = other.WorkflowType;
      }
      if (other.WorkflowVersion.Length != 0) {
        WorkflowVersion = other.WorkflowVersion;
      }
      if (other.WorkflowStepsCount != 0) {
        WorkflowStepsCount = other.WorkflowStepsCount;
      }
      if (other.WorkflowOperation.Length != 0) {
        WorkflowOperation = other.WorkflowOperation;
      }
      if (other.WorkflowStatus_.Length != 0) {
        WorkflowStatus_ = other.WorkflowStatus_;
      }
      if (other.ErrorCode.Length != 0) {
        ErrorCode = other.ErrorCode;
      }
      if (other.ErrorMessage.Length != 0) {
        ErrorMessage = other.ErrorMessage;
      }
      if (other.SampleReportedTime.Length != 0) {
        SampleReportedTime = other.SampleReportedTime;
      }
      if (other.ModifiedTime.Length != 0) {
        ModifiedTime = other.ModifiedTime;
      }
      if (other.TotalExecutionTime.Length != 0) {
        TotalExecutionTime = other.TotalExecutionTime;
      }
      if (other.DeploymentMode.Length != 0) {
        DeploymentMode = other.DeploymentMode;
      }
      // Unknown fields from both records are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage drives InternalMergeFrom, which merges into the current values rather than
      // resetting the record, so parse into a new instance to get only the stream's contents.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 marks the end of a group; returning here gives control back to the reader that
      // opened the group.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Any tag with no case below goes to the unknown field set rather than being dropped;
            // this includes a known field number that arrives with an unexpected wire type, such
            // as field 1 encoded as a varint.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If a field appears more than once in the stream, each read overwrites the last, so
            // the final value wins.
            WorkflowUuid = input.ReadString();
            break;
          }
          case 18: {
            WorkflowName = input.ReadString();
            break;
          }
          case 26: {
            WorkflowType = input.ReadString();
            break;
          }
          case 34: {
            WorkflowVersion = input.ReadString();
            break;
          }
          case 40: {
            // Read as a varint int32, matching tag 40 on the write side.
            WorkflowStepsCount = input.ReadInt32();
            break;
          }
          case 50: {
            WorkflowOperation = input.ReadString();
            break;
          }
          case 58: {
            WorkflowStatus_ = input.ReadString();
            break;
          }
          case 66: {
            ErrorCode = input.ReadString();
            break;
          }
          case 74: {
            ErrorMessage = input.ReadString();
            break;
          }
          case 82: {
            SampleReportedTime = input.ReadString();
            break;
          }
          case 90: {
            ModifiedTime = input.ReadString();
            break;
          }
          case 98: {
            TotalExecutionTime = input.ReadString();
            break;
          }
          case 106: {
            // Field 13 is the last known field; anything after it is handled by the default case.
            DeploymentMode = input.ReadString();
            break;
          }
        }
      }
    }
  }
  #endregion
}
#endregion Designer generated code
