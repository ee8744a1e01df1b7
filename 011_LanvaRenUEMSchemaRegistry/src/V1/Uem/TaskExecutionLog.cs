#region Generated code

#pragma warning disable CS8618, CS8621, CS8632

using System;
using System.Collections.Immutable;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    ///<summary><para> Avro schema type: record. </para> <para> Named type uem.task_execution_log. </para>
    ///The UEM task execution log is the log entry produced by a UEM workflow task. It logs the task state
    /// changes and metadata information such as: reason or status code of state changes and workflow detail
    /// information. </summary>
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [Alias("uem.task_execution_log", SchemaUri = "avro://uem/task_execution_log")]
    [ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemTaskExecutionLog", Origin = "uem.task_execution_log.proto")]
    public sealed partial class TaskExecutionLog : System.IComparable<TaskExecutionLog>, System.IEquatable<TaskExecutionLog>, IEvent, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal, IWorkflowEvent
    {
        private global::System.Guid _TenantUuidField;
        private global::System.String _WorkflowInstanceIdField;
        private global::System.Guid _WorkflowDefinitionIdField;
        private global::System.String _WorkflowVersionIdField;
        private global::System.String _WorkflowNameField;
        private global::System.String _TaskInstanceIdField;
        private System.Int32 _RetryCountField;
        private global::System.String _TargetIdField;
        private global::System.String _TargetTypeField;
        private global::System.String _StatusField;
        private System.Int32 _StatusPriorityField;
        private global::System.String _TriggerTypeField;
        private global::System.Guid? _TriggerEventIdField;
        private global::System.String? _TaskReferenceNameField;
        private global::System.Guid? _StepUuidField;
        private global::System.String? _StepNameField;
        private global::System.String? _ActionUrnField;
        private global::System.String? _TargetFriendlyNameField;
        private System.Int32? _StatusCodeField;
        private global::System.String? _FailureReasonField;
        private global::System.String? _StatusDetailField;
        private global::System.String? _NextActivityNameField;
        private global::System.Collections.Generic.IDictionary<string, string>? _LogDataField;
        private global::System.DateTimeOffset? _ScheduledAtField;
        private global::System.DateTimeOffset? _StartedAtField;
        private global::System.DateTimeOffset? _EndedAtField;

        [Newtonsoft.Json.JsonIgnoreAttribute()]
        [System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Guid TenantUuid
        {
            get => _TenantUuidField;
            set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
        }

        [Alias("tenant_uuid", IsNullable = false)]
        [ProtoBuf.ProtoMember(1, Name = @"tenant_uuid")]
        [Newtonsoft.Json.JsonProperty("tenant_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
        public string SerializedTenantUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
            set => TenantUuid = (global::System.Guid?)ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        [Alias("workflow_instance_id", IsNullable = false)]
        [ProtoBuf.ProtoMember(2, Name = @"workflow_instance_id")]
        [Newtonsoft.Json.JsonProperty("workflow_instance_id")]
        [System.Text.Json.Serialization.JsonPropertyName("workflow_instance_id")]
        public global::System.String WorkflowInstanceId
        {
            get => _WorkflowInstanceIdField;
            set => _WorkflowInstanceIdField = Validator.ValidateAndReturn(this, "workflow_instance_id", value, false);
        }

        [Newtonsoft.Json.JsonIgnoreAttribute()]
        [System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Guid WorkflowDefinitionId
        {
            get => _WorkflowDefinitionIdField;
            set => _WorkflowDefinitionIdField = Validator.ValidateAndReturn(this, "workflow_definition_id", value, false);
        }

        [Alias("workflow_definition_id", IsNullable = false)]
        [ProtoBuf.ProtoMember(3, Name = @"workflow_definition_id")]
        [Newtonsoft.Json.JsonProperty("workflow_definition_id")]
        [System.Text.Json.Serialization.JsonPropertyName("workflow_definition_id")]
        public string SerializedWorkflowDefinitionId
        {
            get => ConvertLogicalType.ToSerializedUuid(WorkflowDefinitionId) ?? DefaultValue.For<string>();
            set => WorkflowDefinitionId = (global::System.Guid?)ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
        }

        [Alias("workflow_version_id", IsNullable = false)]
        [ProtoBuf.ProtoMember(4, Name = @"workflow_version_id")]
        [Newtonsoft.Json.JsonProperty("workflow_version_id")]
        [System.Text.Json.Serialization.JsonPropertyName("workflow_version_id")]
        public global::System.String WorkflowVersionId
        {
            get => _WorkflowVersionIdField;
            set => _WorkflowVersionIdField = Validator.ValidateAndReturn(this, "workflow_version_id", value, false);
        }

        [Alias("workflow_name", IsNullable = false)]
        [ProtoBuf.ProtoMember(5, Name = @"workflow_name")]
        [Newtonsoft.Json.JsonProperty("workflow_name")]
        [System.Text.Json.Serialization.JsonPropertyName("workflow_name")]
        public global::System.String WorkflowName
        {
            get => _WorkflowNameField;
            set => _WorkflowNameField = Validator.ValidateAndReturn(this, "workflow_name", value, false);
        }

        [Alias("task_instance_id", IsNullable = false)]
        [ProtoBuf.ProtoMember(6, Name = @"task_instance_id")]
        [Newtonsoft.Json.JsonProperty("task_instance_id")]
        [System.Text.Json.Serialization.JsonPropertyName("task_instance_id")]
        public global::System.String TaskInstanceId
        {
            get => _TaskInstanceIdField;
            set => _TaskInstanceIdField = Validator.ValidateAndReturn(this, "task_instance_id", value, false);
        }

        [Alias("retry_count", IsNullable = false)]
        [ProtoBuf.ProtoMember(7, Name = @"retry_count")]
        [Newtonsoft.Json.JsonProperty("retry_count")]
        [System.Text.Json.Serialization.JsonPropertyName("retry_count")]
        public System.Int32 RetryCount
        {
            get => _RetryCountField;
            set => _RetryCountField = Validator.ValidateAndReturn(this, "retry_count", value, false);
        }

        [Alias("target_id", IsNullable = false)]
        [ProtoBuf.ProtoMember(8, Name = @"target_id")]
        [Newtonsoft.Json.JsonProperty("target_id")]
        [System.Text.Json.Serialization.JsonPropertyName("target_id")]
        public global::System.String TargetId
        {
            get => _TargetIdField;
            set => _TargetIdField = Validator.ValidateAndReturn(this, "target_id", value, false);
        }

        [Alias("target_type", IsNullable = false)]
        [ProtoBuf.ProtoMember(9, Name = @"target_type")]
        [Newtonsoft.Json.JsonProperty("target_type")]
        [System.Text.Json.Serialization.JsonPropertyName("target_type")]
        public global::System.String TargetType
        {
            get => _TargetTypeField;
            set => _TargetTypeField = Validator.ValidateAndReturn(this, "target_type", value, false);
        }

        [Alias("status", IsNullable = false)]
        [ProtoBuf.ProtoMember(10, Name = @"status")]
        [Newtonsoft.Json.JsonProperty("status")]
        [System.Text.Json.Serialization.JsonPropertyName("status")]
        public global::System.String Status
        {
            get => _StatusField;
            set => _StatusField = Validator.ValidateAndReturn(this, "status", value, false);
        }

        [Alias("status_priority", IsNullable = false)]
        [ProtoBuf.ProtoMember(11, Name = @"status_priority")]
        [Newtonsoft.Json.JsonProperty("status_priority")]
        [System.Text.Json.Serialization.JsonPropertyName("status_priority")]
        public System.Int32 StatusPriority
        {
            get => _StatusPriorityField;
            set => _StatusPriorityField = Validator.ValidateAndReturn(this, "status_priority", value, false);
        }

        [Alias("trigger_type", IsNullable = true)]
        [ProtoBuf.ProtoMember(12, Name = @"trigger_type")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("trigger_type")]
        [System.Text.Json.Serialization.JsonPropertyName("trigger_type")]
        public global::System.String TriggerType
        {
            get => _TriggerTypeField;
            set => _TriggerTypeField = Validator.ValidateAndReturn(this, "trigger_type", value, true);
        }

        [Newtonsoft.Json.JsonIgnoreAttribute()]
        [System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Guid? TriggerEventId
        {
            get => _TriggerEventIdField;
            set => _TriggerEventIdField = Validator.ValidateAndReturn(this, "trigger_event_id", value, true);
        }

        [Alias("trigger_event_id", IsNullable = true)]
        [ProtoBuf.ProtoMember(13, Name = @"trigger_event_id")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("trigger_event_id")]
        [System.Text.Json.Serialization.JsonPropertyName("trigger_event_id")]
        public string? SerializedTriggerEventId
        {
            get => ConvertLogicalType.ToSerializedUuid(TriggerEventId);
            set => TriggerEventId = ConvertLogicalType.FromSerializedUuid(value);
        }

        [Alias("task_reference_name", IsNullable = true)]
        [ProtoBuf.ProtoMember(14, Name = @"task_reference_name")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("task_reference_name")]
        [System.Text.Json.Serialization.JsonPropertyName("task_reference_name")]
        public global::System.String? TaskReferenceName
        {
            get => _TaskReferenceNameField;
            set => _TaskReferenceNameField = Validator.ValidateAndReturn(this, "task_reference_name", value, true);
        }

        [Newtonsoft.Json.JsonIgnoreAttribute()]
        [System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.Guid? StepUuid
        {
            get => _StepUuidField;
            set => _StepUuidField = Validator.ValidateAndReturn(this, "step_uuid", value, true);
        }

        [Alias("step_uuid", IsNullable = true)]
        [ProtoBuf.ProtoMember(15, Name = @"step_uuid")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("step_uuid")]
        [System.Text.Json.Serialization.JsonPropertyName("step_uuid")]
        public string? SerializedStepUuid
        {
            get => ConvertLogicalType.ToSerializedUuid(StepUuid);
            set => StepUuid = ConvertLogicalType.FromSerializedUuid(value);
        }

        [Alias("step_name", IsNullable = true)]
        [ProtoBuf.ProtoMember(16, Name = @"step_name")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("step_name")]
        [System.Text.Json.Serialization.JsonPropertyName("step_name")]
        public global::System.String? StepName
        {
            get => _StepNameField;
            set => _StepNameField = Validator.ValidateAndReturn(this, "step_name", value, true);
        }

        [Alias("action_urn", IsNullable = true)]
        [ProtoBuf.ProtoMember(17, Name = @"action_urn")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("action_urn")]
        [System.Text.Json.Serialization.JsonPropertyName("action_urn")]
        public global::System.String? ActionUrn
        {
            get => _ActionUrnField;
            set => _ActionUrnField = Validator.ValidateAndReturn(this, "action_urn", value, true);
        }

        [Alias("target_friendly_name", IsNullable = true)]
        [ProtoBuf.ProtoMember(18, Name = @"target_friendly_name")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("target_friendly_name")]
        [System.Text.Json.Serialization.JsonPropertyName("target_friendly_name")]
        public global::System.String? TargetFriendlyName
        {
            get => _TargetFriendlyNameField;
            set => _TargetFriendlyNameField = Validator.ValidateAndReturn(this, "target_friendly_name", value, true);
        }

        [Alias("status_code", IsNullable = true)]
        [ProtoBuf.ProtoMember(19, Name = @"status_code")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("status_code")]
        [System.Text.Json.Serialization.JsonPropertyName("status_code")]
        public System.Int32? StatusCode
        {
            get => _StatusCodeField;
            set => _StatusCodeField = Validator.ValidateAndReturn(this, "status_code", value, true);
        }

        [Alias("failure_reason", IsNullable = true)]
        [ProtoBuf.ProtoMember(20, Name = @"failure_reason")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("failure_reason")]
        [System.Text.Json.Serialization.JsonPropertyName("failure_reason")]
        public global::System.String? FailureReason
        {
            get => _FailureReasonField;
            set => _FailureReasonField = Validator.ValidateAndReturn(this, "failure_reason", value, true);
        }

        [Alias("status_detail", IsNullable = true)]
        [ProtoBuf.ProtoMember(21, Name = @"status_detail")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("status_detail")]
        [System.Text.Json.Serialization.JsonPropertyName("status_detail")]
        public global::System.String? StatusDetail
        {
            get => _StatusDetailField;
            set => _StatusDetailField = Validator.ValidateAndReturn(this, "status_detail", value, true);
        }

        [Alias("next_activity_name", IsNullable = true)]
        [ProtoBuf.ProtoMember(22, Name = @"next_activity_name")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("next_activity_name")]
        [System.Text.Json.Serialization.JsonPropertyName("next_activity_name")]
        public global::System.String? NextActivityName
        {
            get => _NextActivityNameField;
            set => _NextActivityNameField = Validator.ValidateAndReturn(this, "next_activity_name", value, true);
        }

        [Alias("log_data", IsNullable = true)]
        [ProtoBuf.ProtoMember(23, Name = @"log_data")]
        [Newtonsoft.Json.JsonProperty("log_data")]
        [System.Text.Json.Serialization.JsonPropertyName("log_data")]
        public global::System.Collections.Generic.IDictionary<string, string>? LogData
        {
            get => _LogDataField;
            set => _LogDataField = Validator.ValidateAndReturn(this, "log_data", value, true);
        }

        [Newtonsoft.Json.JsonIgnoreAttribute()]
        [System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.DateTimeOffset? ScheduledAt
        {
            get => _ScheduledAtField;
            set => _ScheduledAtField = Validator.ValidateAndReturn(this, "scheduled_at", value, true);
        }

        [Alias("scheduled_at", IsNullable = true)]
        [ProtoBuf.ProtoMember(24, Name = @"scheduled_at")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("scheduled_at")]
        [System.Text.Json.Serialization.JsonPropertyName("scheduled_at")]
        public string? SerializedScheduledAt
        {
            get => ConvertLogicalType.ToSerializedIso8601Utc(ScheduledAt);
            set => ScheduledAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
        }

        [Newtonsoft.Json.JsonIgnoreAttribute()]
        [System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.DateTimeOffset? StartedAt
        {
            get => _StartedAtField;
            set => _StartedAtField = Validator.ValidateAndReturn(this, "started_at", value, true);
        }

        [Alias("started_at", IsNullable = true)]
        [ProtoBuf.ProtoMember(25, Name = @"started_at")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("started_at")]
        [System.Text.Json.Serialization.JsonPropertyName("started_at")]
        public string? SerializedStartedAt
        {
            get => ConvertLogicalType.ToSerializedIso8601Utc(StartedAt);
            set => StartedAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
        }

        [Newtonsoft.Json.JsonIgnoreAttribute()]
        [System.Text.Json.Serialization.JsonIgnoreAttribute()]
        public global::System.DateTimeOffset? EndedAt
        {
            get => _EndedAtField;
            set => _EndedAtField = Validator.ValidateAndReturn(this, "ended_at", value, true);
        }

        [Alias("ended_at", IsNullable = true)]
        [ProtoBuf.ProtoMember(26, Name = @"ended_at")]
        [ProtoBuf.NullWrappedValue]
        [Newtonsoft.Json.JsonProperty("ended_at")]
        [System.Text.Json.Serialization.JsonPropertyName("ended_at")]
        public string? SerializedEndedAt
        {
            get => ConvertLogicalType.ToSerializedIso8601Utc(EndedAt);
            set => EndedAt = ConvertLogicalType.FromSerializedIso8601Utc(value);
        }

        System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
    }
}

#pragma warning restore CS8618, CS8621, CS8632

#endregion
