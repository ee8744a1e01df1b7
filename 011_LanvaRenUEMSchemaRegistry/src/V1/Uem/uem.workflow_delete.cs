#pragma warning disable CS0612
#pragma warning disable CS0618
#pragma warning disable CS1591
#pragma warning disable CS1573
#pragma warning disable CS8073
#pragma warning disable CS3016
#pragma warning disable CS8981
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using global::System;
	using global::System.Collections;
	using global::System.Collections.Generic;
	using global::System.Collections.Immutable;
	using global::System.Globalization;
	using global::System.IO;
	using global::System.Text;
	using global::System.Linq;
	using global::System.CodeDom.Compiler;
	
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.workflow_delete", SchemaUri="avro://uem/workflow_delete")]
	[global::ProtoBuf.ProtoContract(Name=@"UemWorkflowDelete", UseProtoMembersOnly=true, Origin=@"uem.workflow_delete.proto")]
	public sealed class WorkflowDelete : global::System.IEquatable<WorkflowDelete>, IEvent, IValidatable, IValidatableInternal, LanvaRen.UEM.SchemaRegistry.V1.Uem.IWorkflowEvent
	{
		private global::System.Guid _TenantUuidField = default!;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
		}
		[global::ProtoBuf.ProtoMember(1, Name=@"tenant_uuid")]
		[Alias("tenant_uuid", IsNullable=false)]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			set => TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}
		private global::System.Guid _WorkflowUuidField = default!;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid WorkflowUuid
		{
			get => _WorkflowUuidField;
			set => _WorkflowUuidField = Validator.ValidateAndReturn(this, "workflow_uuid", value, false);
		}
		[global::ProtoBuf.ProtoMember(2, Name=@"workflow_uuid")]
		[Alias("workflow_uuid", IsNullable=false)]
		[global::Newtonsoft.Json.JsonProperty("workflow_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("workflow_uuid")]
		public string SerializedWorkflowUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(WorkflowUuid) ?? DefaultValue.For<string>();
			set => WorkflowUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
		}
		private long _SequenceNumberField = default!;
		[global::ProtoBuf.ProtoMember(3, Name=@"sequence_number")]
		[Alias("sequence_number", IsNullable=false)]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
		}
		private global::System.Guid? _CustomerUuidField = default!;
		[global::Newtonsoft.Json.JsonIgnore]
		[global::System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid? CustomerUuid
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
		}
		[global::ProtoBuf.ProtoMember(4, Name=@"customer_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[Alias("customer_uuid", IsNullable=true)]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(WorkflowDelete left, WorkflowDelete right)
		{
			return object.Equals(left, right);
		}
		public static bool operator !=(WorkflowDelete left, WorkflowDelete right)
		{
			return !object.Equals(left, right);
		}
		public bool Equals(WorkflowDelete other)
		{
			return !ReferenceEquals(other, null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		public override bool Equals(object obj)
		{
			return this.Equals(obj as WorkflowDelete);
		}
		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		private object GetUniqueKeys()
		{
			return new { TenantUuid, WorkflowUuid, SequenceNumber, CustomerUuid };
		}
		private void SetUniqueKeys(object value)
		{
			TenantUuid = ((dynamic)value).TenantUuid;
			WorkflowUuid = ((dynamic)value).WorkflowUuid;
			SequenceNumber = ((dynamic)value).SequenceNumber;
			CustomerUuid = ((dynamic)value).CustomerUuid;
		}
	}
}
#pragma warning restore CS1591
#pragma warning restore CS0612
#pragma warning restore CS0618
#pragma warning restore CS1573
#pragma warning restore CS8073
#pragma warning restore CS3016
#pragma warning restore CS8981
