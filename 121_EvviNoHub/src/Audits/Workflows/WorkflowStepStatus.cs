/*
 * Defines a Protocol Buffers message that records the status of one workflow step, with fifteen
 * string fields covering workflow and step identity, status, errors, execution data and timing.
 * Each field sits in a private backing string that never holds null. Encoding, decoding and size
 * calculation all use the same rule: an empty string counts as unset, so it is never written,
 * never merged and never hashed. Bytes flow out through WriteTo into InternalWriteTo, and in
 * through Parser or MergeFrom(CodedInputStream) into InternalMergeFrom. Any tags the reader does
 * not recognise are kept in the unknown field set, so re-encoding the message keeps them.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;
using System;

namespace EvviNo.Hub.Audits.Workflows
{
    /// <summary>
    /// The debugger shows this message through ToString, which gives its JSON form rather than the
    /// type name.
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class WorkflowStepStatus : IMessage<WorkflowStepStatus>, IMessage, IEquatable<WorkflowStepStatus>, IDeepCloneable<WorkflowStepStatus>, IBufferMessage
    {
        /// <summary>
        /// One shared parser serves all callers; for each parse its factory makes an empty message,
        /// which the input bytes then fill through InternalMergeFrom.
        /// </summary>
        private static readonly MessageParser<WorkflowStepStatus> _parser = new MessageParser<WorkflowStepStatus>(() => new WorkflowStepStatus());
        /// <summary>
        /// Stays null until an unrecognised tag is read or merged in; copying, equality, hashing,
        /// sizing and writing all account for it, so unknown data survives a round trip.
        /// </summary>
        private UnknownFieldSet _unknownFields;

        /// <summary>
        /// The wire tag of each field is (number &lt;&lt; 3) | 2, where 2 is the length-delimited
        /// wire type. Field 1 gives tag 10 and field 15 gives tag 122, which are the literals used
        /// when writing and reading. Changing a number makes existing encoded data unreadable for
        /// that field.
        /// </summary>
        public const int WorkflowUuidFieldNumber = 1;
        public const int WorkflowNameFieldNumber = 2;
        public const int WorkflowVersionFieldNumber = 3;
        public const int StepUuidFieldNumber = 4;
        public const int StepNameFieldNumber = 5;
        public const int StepStatusFieldNumber = 6;
        public const int NextStepUuidFieldNumber = 7;
        public const int ErrorCodeFieldNumber = 8;
        public const int ErrorMessageFieldNumber = 9;
        public const int ExecutionIdFieldNumber = 10;
        public const int ExecutionDataFieldNumber = 11;
        public const int ExecutionErrorCodeFieldNumber = 12;
        public const int ModifiedTimeFieldNumber = 13;
        public const int SampleReportedTimeFieldNumber = 14;
        public const int TotalExecutionTimeFieldNumber = 15;

        /// <summary>
        /// Every backing field starts as an empty string, and the setters reject null, so the
        /// Length checks below never meet a null reference.
        /// </summary>
        private string workflowUuid_ = "";
        private string workflowName_ = "";
        private string workflowVersion_ = "";
        private string stepUuid_ = "";
        private string stepName_ = "";
        private string stepStatus_ = "";
        private string nextStepUuid_ = "";
        private string errorCode_ = "";
        private string errorMessage_ = "";
        private string executionId_ = "";
        private string executionData_ = "";
        private string executionErrorCode_ = "";
        private string modifiedTime_ = "";
        private string sampleReportedTime_ = "";
        private string totalExecutionTime_ = "";

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<WorkflowStepStatus> Parser
        {
            // Use Parser.ParseFrom to build a message from bytes or a stream; the parser calls the
            // same merge path as MergeFrom.
            get { return _parser; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            // Takes the first message type from the reflection descriptor, so this index must
            // match this message's position in that descriptor's message list.
            get { return WorkflowStepAuditReflection.Descriptor.MessageTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public WorkflowStepStatus()
        {
        }

        /// <summary>
        /// Strings are immutable, so sharing the references still gives a fully independent copy.
        /// The unknown field set is cloned rather than shared, so a later change to the copy's
        /// unknown fields leaves the source untouched.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public WorkflowStepStatus(WorkflowStepStatus other) : this()
        {
            workflowUuid_ = other.workflowUuid_;
            workflowName_ = other.workflowName_;
            workflowVersion_ = other.workflowVersion_;
            stepUuid_ = other.stepUuid_;
            stepName_ = other.stepName_;
            stepStatus_ = other.stepStatus_;
            nextStepUuid_ = other.nextStepUuid_;
            errorCode_ = other.errorCode_;
            errorMessage_ = other.errorMessage_;
            executionId_ = other.executionId_;
            executionData_ = other.executionData_;
            executionErrorCode_ = other.executionErrorCode_;
            modifiedTime_ = other.modifiedTime_;
            sampleReportedTime_ = other.sampleReportedTime_;
            totalExecutionTime_ = other.totalExecutionTime_;
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public WorkflowStepStatus Clone()
        {
            // Clone goes through the copy constructor, so it carries the unknown fields as well.
            return new WorkflowStepStatus(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string WorkflowUuid
        {
            get { return workflowUuid_; }
            // CheckNotNull throws ArgumentNullException on null, and that keeps the rule that an
            // unset field is the empty string and never null; every other setter below works the
            // same way.
            set { workflowUuid_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string WorkflowName
        {
            get { return workflowName_; }
            set { workflowName_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string WorkflowVersion
        {
            get { return workflowVersion_; }
            set { workflowVersion_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string StepUuid
        {
            get { return stepUuid_; }
            set { stepUuid_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string StepName
        {
            get { return stepName_; }
            set { stepName_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string StepStatus
        {
            get { return stepStatus_; }
            set { stepStatus_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string NextStepUuid
        {
            get { return nextStepUuid_; }
            set { nextStepUuid_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string ErrorCode
        {
            get { return errorCode_; }
            set { errorCode_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string ErrorMessage
        {
            get { return errorMessage_; }
            set { errorMessage_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string ExecutionId
        {
            get { return executionId_; }
            set { executionId_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string ExecutionData
        {
            get { return executionData_; }
            set { executionData_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string ExecutionErrorCode
        {
            get { return executionErrorCode_; }
            set { executionErrorCode_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string ModifiedTime
        {
            get { return modifiedTime_; }
            set { modifiedTime_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string SampleReportedTime
        {
            get { return sampleReportedTime_; }
            set { sampleReportedTime_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public string TotalExecutionTime
        {
            get { return totalExecutionTime_; }
            set { totalExecutionTime_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            // The as cast yields null for any object of another type, and the typed overload
            // returns false for null.
            return Equals(other as WorkflowStepStatus);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(WorkflowStepStatus other)
        {
            // A null argument is never equal; the check comes first so the field comparisons below
            // cannot dereference null.
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // String != compares ordinally and is case-sensitive, so "Done" and "done" make the
            // messages unequal.
            if (WorkflowUuid != other.WorkflowUuid) return false;
            if (WorkflowName != other.WorkflowName) return false;
            if (WorkflowVersion != other.WorkflowVersion) return false;
            if (StepUuid != other.StepUuid) return false;
            if (StepName != other.StepName) return false;
            if (StepStatus != other.StepStatus) return false;
            if (NextStepUuid != other.NextStepUuid) return false;
            if (ErrorCode != other.ErrorCode) return false;
            if (ErrorMessage != other.ErrorMessage) return false;
            if (ExecutionId != other.ExecutionId) return false;
            if (ExecutionData != other.ExecutionData) return false;
            if (ExecutionErrorCode != other.ExecutionErrorCode) return false;
            if (ModifiedTime != other.ModifiedTime) return false;
            if (SampleReportedTime != other.SampleReportedTime) return false;
            if (TotalExecutionTime != other.TotalExecutionTime) return false;
            // The static object.Equals treats two null unknown field sets as equal, and calls the
            // set's own Equals when both are present.
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            // Starts at 1 and XORs in the hash of each non-empty field. Messages that are equal by
            // Equals have identical strings, so they always get the same hash, which keeps
            // dictionary and set lookups consistent.
            int hash = 1;
            if (WorkflowUuid.Length != 0) hash ^= WorkflowUuid.GetHashCode();
            if (WorkflowName.Length != 0) hash ^= WorkflowName.GetHashCode();
            if (WorkflowVersion.Length != 0) hash ^= WorkflowVersion.GetHashCode();
            if (StepUuid.Length != 0) hash ^= StepUuid.GetHashCode();
            if (StepName.Length != 0) hash ^= StepName.GetHashCode();
            if (StepStatus.Length != 0) hash ^= StepStatus.GetHashCode();
            if (NextStepUuid.Length != 0) hash ^= NextStepUuid.GetHashCode();
            if (ErrorCode.Length != 0) hash ^= ErrorCode.GetHashCode();
            if (ErrorMessage.Length != 0) hash ^= ErrorMessage.GetHashCode();
            if (ExecutionId.Length != 0) hash ^= ExecutionId.GetHashCode();
            if (ExecutionData.Length != 0) hash ^= ExecutionData.GetHashCode();
            if (ExecutionErrorCode.Length != 0) hash ^= ExecutionErrorCode.GetHashCode();
            if (ModifiedTime.Length != 0) hash ^= ModifiedTime.GetHashCode();
            if (SampleReportedTime.Length != 0) hash ^= SampleReportedTime.GetHashCode();
            if (TotalExecutionTime.Length != 0) hash ^= TotalExecutionTime.GetHashCode();
            // Unknown fields count toward the hash as they do toward equality; a message with no
            // unknown data skips this step.
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            // Gives the diagnostic JSON form, which lists only the fields that are set and is
            // meant for logs and debugging, not for exchange.
            return JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output)
        {
            // WriteRawMessage sends the message into InternalWriteTo through a WriteContext; the
            // stream is not flushed here.
            output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            // Fields are written in ascending field-number order, and empty strings are skipped
            // entirely. A message with every field empty and no unknown data therefore encodes to
            // zero bytes.
            if (WorkflowUuid.Length != 0)
            {
                // Tag 10 is field 1 with wire type 2. WriteString then emits the UTF-8 byte length
                // as a varint, followed by the bytes themselves.
                output.WriteRawTag(10);
                output.WriteString(WorkflowUuid);
            }
            if (WorkflowName.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(WorkflowName);
            }
            if (WorkflowVersion.Length != 0)
            {
                output.WriteRawTag(26);
                output.WriteString(WorkflowVersion);
            }
            if (StepUuid.Length != 0)
            {
                output.WriteRawTag(34);
                output.WriteString(StepUuid);
            }
            if (StepName.Length != 0)
            {
                output.WriteRawTag(42);
                output.WriteString(StepName);
            }
            if (StepStatus.Length != 0)
            {
                output.WriteRawTag(50);
                output.WriteString(StepStatus);
            }
            if (NextStepUuid.Length != 0)
            {
                output.WriteRawTag(58);
                output.WriteString(NextStepUuid);
            }
            if (ErrorCode.Length != 0)
            {
                output.WriteRawTag(66);
                output.WriteString(ErrorCode);
            }
            if (ErrorMessage.Length != 0)
            {
                output.WriteRawTag(74);
                output.WriteString(ErrorMessage);
            }
            if (ExecutionId.Length != 0)
            {
                output.WriteRawTag(82);
                output.WriteString(ExecutionId);
            }
            if (ExecutionData.Length != 0)
            {
                output.WriteRawTag(90);
                output.WriteString(ExecutionData);
            }
            if (ExecutionErrorCode.Length != 0)
            {
                output.WriteRawTag(98);
                output.WriteString(ExecutionErrorCode);
            }
            if (ModifiedTime.Length != 0)
            {
                output.WriteRawTag(106);
                output.WriteString(ModifiedTime);
            }
            if (SampleReportedTime.Length != 0)
            {
                output.WriteRawTag(114);
                output.WriteString(SampleReportedTime);
            }
            if (TotalExecutionTime.Length != 0)
            {
                // Tag 122 is field 15 with wire type 2: (15 << 3) | 2 = 122.
                output.WriteRawTag(122);
                output.WriteString(TotalExecutionTime);
            }
            if (_unknownFields != null)
            {
                // Unknown fields are written after the known ones, so data from fields this type
                // does not declare is passed on unchanged.
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            // Must match InternalWriteTo exactly, because callers use it to size buffers and
            // length prefixes. Every tag here is below 128, so it takes one byte.
            // ComputeStringSize adds the varint length prefix and the UTF-8 byte count. For
            // example, a WorkflowUuid of "abc" adds 1 + 1 + 3 = 5.
            int size = 0;
            if (WorkflowUuid.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(WorkflowUuid);
            if (WorkflowName.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(WorkflowName);
            if (WorkflowVersion.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(WorkflowVersion);
            if (StepUuid.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(StepUuid);
            if (StepName.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(StepName);
            if (StepStatus.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(StepStatus);
            if (NextStepUuid.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(NextStepUuid);
            if (ErrorCode.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ErrorCode);
            if (ErrorMessage.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ErrorMessage);
            if (ExecutionId.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ExecutionId);
            if (ExecutionData.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ExecutionData);
            if (ExecutionErrorCode.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ExecutionErrorCode);
            if (ModifiedTime.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(ModifiedTime);
            if (SampleReportedTime.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(SampleReportedTime);
            if (TotalExecutionTime.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(TotalExecutionTime);
            if (_unknownFields != null)
            {
                // Adds the encoded size of any retained unknown fields, matching what
                // InternalWriteTo appends.
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(WorkflowStepStatus other)
        {
            // Merging from null leaves this message unchanged instead of throwing.
            if (other == null)
            {
                return;
            }
            // Only non-empty source fields overwrite this message, so a merge can never clear a
            // field back to empty. For example, merging a source whose StepStatus is "" keeps the
            // current StepStatus.
            if (other.WorkflowUuid.Length != 0) WorkflowUuid = other.WorkflowUuid;
            if (other.WorkflowName.Length != 0) WorkflowName = other.WorkflowName;
            if (other.WorkflowVersion.Length != 0) WorkflowVersion = other.WorkflowVersion;
            if (other.StepUuid.Length != 0) StepUuid = other.StepUuid;
            if (other.StepName.Length != 0) StepName = other.StepName;
            if (other.StepStatus.Length != 0) StepStatus = other.StepStatus;
            if (other.NextStepUuid.Length != 0) NextStepUuid = other.NextStepUuid;
            if (other.ErrorCode.Length != 0) ErrorCode = other.ErrorCode;
            if (other.ErrorMessage.Length != 0) ErrorMessage = other.ErrorMessage;
            if (other.ExecutionId.Length != 0) ExecutionId = other.ExecutionId;
            if (other.ExecutionData.Length != 0) ExecutionData = other.ExecutionData;
            if (other.ExecutionErrorCode.Length != 0) ExecutionErrorCode = other.ExecutionErrorCode;
            if (other.ModifiedTime.Length != 0) ModifiedTime = other.ModifiedTime;
            if (other.SampleReportedTime.Length != 0) SampleReportedTime = other.SampleReportedTime;
            if (other.TotalExecutionTime.Length != 0) TotalExecutionTime = other.TotalExecutionTime;
            // Unknown fields from both messages are combined rather than replaced, and the result
            // stays null when neither message has any.
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input)
        {
            // ReadRawMessage passes the stream into InternalMergeFrom, so reading merges into the
            // current values rather than resetting them first.
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            // ReadTag returns 0 at the end of the input or at the current length limit, which ends
            // the loop.
            while ((tag = input.ReadTag()) != 0)
            {
                // Wire type 4 marks the end of a group. Returning here leaves the rest of the
                // input for the enclosing reader instead of treating the marker as a field.
                if ((tag & 7) == 4)
                {
                    return;
                }
                switch (tag)
                {
                    // Any tag not listed below goes into the unknown set. This also applies to a
                    // known field number arriving with another wire type, such as tag 8 (field 1
                    // as a varint).
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10:
                        // If the same field appears more than once in the input, each read
                        // overwrites the last, so the final occurrence wins.
                        WorkflowUuid = input.ReadString();
                        break;
                    case 18:
                        WorkflowName = input.ReadString();
                        break;
                    case 26:
                        WorkflowVersion = input.ReadString();
                        break;
                    case 34:
                        StepUuid = input.ReadString();
                        break;
                    case 42:
                        StepName = input.ReadString();
                        break;
                    case 50:
                        StepStatus = input.ReadString();
                        break;
                    case 58:
                        NextStepUuid = input.ReadString();
                        break;
                    case 66:
                        ErrorCode = input.ReadString();
                        break;
                    case 74:
                        ErrorMessage = input.ReadString();
                        break;
                    case 82:
                        ExecutionId = input.ReadString();
                        break;
                    case 90:
                        ExecutionData = input.ReadString();
                        break;
                    case 98:
                        ExecutionErrorCode = input.ReadString();
                        break;
                    case 106:
                        ModifiedTime = input.ReadString();
                        break;
                    case 114:
                        SampleReportedTime = input.ReadString();
                        break;
                    case 122:
                        TotalExecutionTime = input.ReadString();
                        break;
                }
            }
        }
    }
}
