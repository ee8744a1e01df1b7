namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.IO;
	using System.Linq.Expressions;
	using LanvaRen.UEM.Messaging;
	using global::Avro;
	using global::Avro.Specific;
	using global::Avro.Reflect;
	using ProtoBuf = global::ProtoBuf;
	using pbc = global::ProtoBuf.Meta;
	using Newtonsoft.Json;
	using J = System.Text.Json.Serialization;
	using System.CodeDom.Compiler;

	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias(@"uem.workflow_execution_log", SchemaUri="avro://uem/workflow_execution_log")]
	[global::ProtoBuf.ProtoContract(Origin="uem.workflow_execution_log.proto",
		Name = @"UemWorkflowExecutionLog",
		UseProtoMembersOnly=true)]
	public sealed class WorkflowExecutionLog: IComparable<WorkflowExecutionLog>, IEquatable<WorkflowExecutionLog>, IHasDefinedUniqueKeys, IEvent, IValidatable, IValidatableInternal, IWorkflowEvent
	{
		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid TenantUuid { get => _TenantUuidField; set => _TenantUuidField = Validator.ValidateAndReturn<WorkflowExecutionLog, System.Guid>(this, "tenant_uuid", value, false); }

		[Alias(@"tenant_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(1, Name = @"tenant_uuid", IsRequired = false)]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>(); }
			set { TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
		}

		private System.Guid _TenantUuidField;

		[Alias(@"workflow_instance_id", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(2, Name = @"workflow_instance_id", IsRequired = false)]
		[global::Newtonsoft.Json.JsonProperty("workflow_instance_id")]
		[global::System.Text.Json.Serialization.JsonPropertyName("workflow_instance_id")]
		public string WorkflowInstanceId { get => _WorkflowInstanceIdField; set => _WorkflowInstanceIdField = Validator.ValidateAndReturn<WorkflowExecutionLog, string>(this, "workflow_instance_id", value, false); }

		private string _WorkflowInstanceIdField;

		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid WorkflowDefinitionId { get => _WorkflowDefinitionIdField; set => _WorkflowDefinitionIdField = Validator.ValidateAndReturn<WorkflowExecutionLog, System.Guid>(this, "workflow_definition_id", value, false); }

		[Alias(@"workflow_definition_id", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(3, Name = @"workflow_definition_id", IsRequired = false)]
		[global::Newtonsoft.Json.JsonProperty("workflow_definition_id")]
		[global::System.Text.Json.Serialization.JsonPropertyName("workflow_definition_id")]
		public string SerializedWorkflowDefinitionId
		{
			get { return ConvertLogicalType.ToSerializedUuid(WorkflowDefinitionId) ?? DefaultValue.For<string>(); }
			set { WorkflowDefinitionId = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
		}

		private System.Guid _WorkflowDefinitionIdField;

		[Alias(@"workflow_version_id", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(4, Name = @"workflow_version_id", IsRequired = false)]
		[global::Newtonsoft.Json.JsonProperty("workflow_version_id")]
		[global::System.Text.Json.Serialization.JsonPropertyName("workflow_version_id")]
		public string WorkflowVersionId { get => _WorkflowVersionIdField; set => _WorkflowVersionIdField = Validator.ValidateAndReturn<WorkflowExecutionLog, string>(this, "workflow_version_id", value, false); }

		private string _WorkflowVersionIdField;

		[Alias(@"workflow_name", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(5, Name = @"workflow_name", IsRequired = false)]
		[global::Newtonsoft.Json.JsonProperty("workflow_name")]
		[global::System.Text.Json.Serialization.JsonPropertyName("workflow_name")]
		public string WorkflowName { get => _WorkflowNameField; set => _WorkflowNameField = Validator.ValidateAndReturn<WorkflowExecutionLog, string>(this, "workflow_name", value, false); }

		private string _WorkflowNameField;

		[Alias(@"status", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(6, Name = @"status", IsRequired = false)]
		[global::Newtonsoft.Json.JsonProperty("status")]
		[global::System.Text.Json.Serialization.JsonPropertyName("status")]
		public string Status { get => _StatusField; set => _StatusField = Validator.ValidateAndReturn<WorkflowExecutionLog, string>(this, "status", value, false); }

		private string _StatusField;

		[Alias(@"status_priority", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(7, Name = @"status_priority", IsRequired = false)]
		[global::Newtonsoft.Json.JsonProperty("status_priority")]
		[global::System.Text.Json.Serialization.JsonPropertyName("status_priority")]
		public int StatusPriority { get => _StatusPriorityField; set => _StatusPriorityField = Validator.ValidateAndReturn<WorkflowExecutionLog, int>(this, "status_priority", value, false); }

		private int _StatusPriorityField;

		[Alias(@"total_actions", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(8, Name = @"total_actions", IsRequired = false)]
		[global::Newtonsoft.Json.JsonProperty("total_actions")]
		[global::System.Text.Json.Serialization.JsonPropertyName("total_actions")]
		public int TotalActions { get => _TotalActionsField; set => _TotalActionsField = Validator.ValidateAndReturn<WorkflowExecutionLog, int>(this, "total_actions", value, false); }

		private int _TotalActionsField;

		[Alias(@"failed_actions", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(9, Name = @"failed_actions", IsRequired = false)]
		[global::Newtonsoft.Json.JsonProperty("failed_actions")]
		[global::System.Text.Json.Serialization.JsonPropertyName("failed_actions")]
		public int FailedActions { get => _FailedActionsField; set => _FailedActionsField = Validator.ValidateAndReturn<WorkflowExecutionLog, int>(this, "failed_actions", value, false); }

		private int _FailedActionsField;

		[Alias(@"trigger_type", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(10, Name = @"trigger_type", IsRequired = false)]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonProperty("trigger_type")]
		[global::System.Text.Json.Serialization.JsonPropertyName("trigger_type")]
		public string TriggerType { get => _TriggerTypeField; set => _TriggerTypeField = Validator.ValidateAndReturn<WorkflowExecutionLog, string>(this, "trigger_type", value, true); }

		private string _TriggerTypeField;

		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid? TriggerEventId { get => _TriggerEventIdField; set => _TriggerEventIdField = Validator.ValidateAndReturn<WorkflowExecutionLog, System.Guid?>(this, "trigger_event_id", value, true); }

		[Alias(@"trigger_event_id", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(11, Name = @"trigger_event_id", IsRequired = false)]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonProperty("trigger_event_id")]
		[global::System.Text.Json.Serialization.JsonPropertyName("trigger_event_id")]
		public string SerializedTriggerEventId
		{
			get { return ConvertLogicalType.ToSerializedUuid(TriggerEventId); }
			set { TriggerEventId = ConvertLogicalType.FromSerializedUuid(value); }
		}

		private System.Guid? _TriggerEventIdField;

		[Alias(@"reason_for_incompletion", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(12, Name = @"reason_for_incompletion", IsRequired = false)]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonProperty("reason_for_incompletion")]
		[global::System.Text.Json.Serialization.JsonPropertyName("reason_for_incompletion")]
		public string ReasonForIncompletion { get => _ReasonForIncompletionField; set => _ReasonForIncompletionField = Validator.ValidateAndReturn<WorkflowExecutionLog, string>(this, "reason_for_incompletion", value, true); }

		private string _ReasonForIncompletionField;

		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.DateTimeOffset? StartedAt { get => _StartedAtField; set => _StartedAtField = Validator.ValidateAndReturn<WorkflowExecutionLog, System.DateTimeOffset?>(this, "started_at", value, true); }

		[Alias(@"started_at", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(13, Name = @"started_at", IsRequired = false)]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonProperty("started_at")]
		[global::System.Text.Json.Serialization.JsonPropertyName("started_at")]
		public string SerializedStartedAt
		{
			get { return ConvertLogicalType.ToSerializedIso8601Utc(StartedAt); }
			set { StartedAt = ConvertLogicalType.FromSerializedIso8601Utc(value); }
		}

		private System.DateTimeOffset? _StartedAtField;

		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.DateTimeOffset? EndedAt { get => _EndedAtField; set => _EndedAtField = Validator.ValidateAndReturn<WorkflowExecutionLog, System.DateTimeOffset?>(this, "ended_at", value, true); }

		[Alias(@"ended_at", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(14, Name = @"ended_at", IsRequired = false)]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonProperty("ended_at")]
		[global::System.Text.Json.Serialization.JsonPropertyName("ended_at")]
		public string SerializedEndedAt
		{
			get { return ConvertLogicalType.ToSerializedIso8601Utc(EndedAt); }
			set { EndedAt = ConvertLogicalType.FromSerializedIso8601Utc(value); }
		}

		private System.DateTimeOffset? _EndedAtField;

		[Alias(@"duration_ms", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(15, Name = @"duration_ms", IsRequired = false)]
		[global::ProtoBuf.NullWrappedValue]
		[global::Newtonsoft.Json.JsonProperty("duration_ms")]
		[global::System.Text.Json.Serialization.JsonPropertyName("duration_ms")]
		public long? DurationMs { get => _DurationMsField; set => _DurationMsField = Validator.ValidateAndReturn<WorkflowExecutionLog, long?>(this, "duration_ms", value, true); }

		private long? _DurationMsField;

		public static bool operator ==(WorkflowExecutionLog? left, WorkflowExecutionLog? right) => object.Equals(left, right);
		public static bool operator !=(WorkflowExecutionLog? left, WorkflowExecutionLog? right) => !object.Equals(left, right);

		public int CompareTo(WorkflowExecutionLog? other)
		{
			if (other is null)
			{
				return 1;
			}
			int result = 0;
			result = WorkflowInstanceId.CompareTo(other.WorkflowInstanceId);
			if (result != 0)
			{
				return result;
			}
			return result;
		}

		public bool Equals(WorkflowExecutionLog? other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());

		public override bool Equals(object? other) => Equals(other as WorkflowExecutionLog);

		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		IImmutableDictionary<string, object> IValidatable.Validate(string? groupName)
			=> Validator.ConvertErrorMap<WorkflowExecutionLog>(this, null, groupName);

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string,object>();

		private object GetUniqueKeys() => new { WorkflowInstanceId };

		private void SetUniqueKeys(object value)
		{
			dynamic keys = value;
			WorkflowInstanceId = keys.WorkflowInstanceId;
		}
	}
}
