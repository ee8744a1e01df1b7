/*
 * Registers the schema of the WorkflowStepStatus audit message in the same way as the
 * workflow-level record. The static constructor decodes embedded descriptor bytes and binds
 * WorkflowStepStatus, its parser and fifteen property names, from WorkflowUuid to
 * TotalExecutionTime, to that descriptor. Anything that reads Descriptor relies on this setup
 * having run.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace EvviNo.Hub.Audits.Workflows {

  /// <summary>Holder for reflection information generated from Audit/Workflows/WorkflowStepAudit.proto</summary>
  public static class WorkflowStepAuditReflection {

    #region Descriptor
    /// <summary>File descriptor for Audit/Workflows/WorkflowStepAudit.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Set once by the static constructor, which the runtime runs before this member is first
      // used.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static WorkflowStepAuditReflection() {
      // The Base64 pieces are joined and decoded into the serialized schema; the message's tags
      // must agree with it.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CjVzaGFyZWQvcHJvdG9zL0F1ZGl0L1dvcmtmbG93cy9Xb3JrZmxvd1N0ZXBB",
            "dWRpdC5wcm90byL5AgoSV29ya2Zsb3dTdGVwU3RhdHVzEhUKDXdvcmtmbG93",
            "X3V1aWQYASABKAkSFQoNd29ya2Zsb3dfbmFtZRgCIAEoCRIYChB3b3JrZmxv",
            "d192ZXJzaW9uGAMgASgJEhEKCXN0ZXBfdXVpZBgEIAEoCRIRCglzdGVwX25h",
            "bWUYBSABKAkSEwoLc3RlcF9zdGF0dXMYBiABKAkSFgoObmV4dF9zdGVwX3V1",
            "aWQYByABKAkSEgoKZXJyb3JfY29kZRgIIAEoCRIVCg1lcnJvcl9tZXNzYWdl",
            "GAkgASgJEhQKDGV4ZWN1dGlvbl9pZBgKIAEoCRIWCg5leGVjdXRpb25fZGF0",
            "YRgLIAEoCRIcChRleGVjdXRpb25fZXJyb3JfY29kZRgMIAEoCRIVCg1tb2Rp",
            "ZmllZF90aW1lGA0gASgJEhwKFHNhbXBsZV9yZXBvcnRlZF90aW1lGA4gASgJ",
            "EhwKFHRvdGFsX2V4ZWN1dGlvbl90aW1lGA8gASgJQiSqAiFXb3Jrc3BhY2VP",
            "bmUuSHViLkF1ZGl0cy5Xb3JrZmxvd3NiBnByb3RvMw=="));
      // No dependency descriptors are passed, and the name array must list the message's
      // properties in field order so that each property binds to its own field.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.Audits.Workflows.WorkflowStepStatus), global::EvviNo.Hub.Audits.Workflows.WorkflowStepStatus.Parser, new[]{ "WorkflowUuid", "WorkflowName", "WorkflowVersion", "StepUuid", "StepName", "StepStatus", "NextStepUuid", "ErrorCode", "ErrorMessage", "ExecutionId", "ExecutionData", "ExecutionErrorCode", "ModifiedTime", "SampleReportedTime", "TotalExecutionTime" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
