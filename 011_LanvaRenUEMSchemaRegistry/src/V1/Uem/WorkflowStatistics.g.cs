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
	[Alias(@"uem.workflow_statistics", SchemaUri="avro://uem/workflow_statistics")]
	[global::ProtoBuf.ProtoContract(Origin="uem.workflow_statistics.proto",
		Name = @"UemWorkflowStatistics",
		UseProtoMembersOnly=true)]
	public sealed class WorkflowStatistics: IEquatable<WorkflowStatistics>, IEvent, IValidatable, IValidatableInternal, IWorkflowEvent
	{
		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid TenantUuid { get => _TenantUuidField; set => _TenantUuidField = Validator.ValidateAndReturn<WorkflowStatistics, System.Guid>(this, "tenant_uuid", value, false); }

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

		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public System.Guid CustomerUuid { get => _CustomerUuidField; set => _CustomerUuidField = Validator.ValidateAndReturn<WorkflowStatistics, System.Guid>(this, "customer_uuid", value, false); }

		[Alias(@"customer_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(2, Name = @"customer_uuid", IsRequired = false)]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get { return ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<string>(); }
			set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<System.Guid>(); }
		}

		private System.Guid _CustomerUuidField;

		[Alias(@"count", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(3, Name = @"count", IsRequired = false)]
		[global::Newtonsoft.Json.JsonProperty("count")]
		[global::System.Text.Json.Serialization.JsonPropertyName("count")]
		public int Count { get => _CountField; set => _CountField = Validator.ValidateAndReturn<WorkflowStatistics, int>(this, "count", value, false); }

		private int _CountField;

		public static bool operator ==(WorkflowStatistics? left, WorkflowStatistics? right) => object.Equals(left, right);
		public static bool operator !=(WorkflowStatistics? left, WorkflowStatistics? right) => !object.Equals(left, right);

		public bool Equals(WorkflowStatistics? other) => other is not null && GetUniqueKeys().Equals(other.GetUniqueKeys());

		public override bool Equals(object? other) => Equals(other as WorkflowStatistics);

		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		IImmutableDictionary<string, object> IValidatable.Validate(string? groupName)
			=> Validator.ConvertErrorMap<WorkflowStatistics>(this, null, groupName);

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string,object>();

		private object GetUniqueKeys() => new { TenantUuid, CustomerUuid, Count };

		private void SetUniqueKeys(object value)
		{
			dynamic keys = value;
			TenantUuid = keys.TenantUuid;
			CustomerUuid = keys.CustomerUuid;
			Count = keys.Count;
		}
	}
}
