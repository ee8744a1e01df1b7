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
	[Alias("uem.workflow_create", SchemaUri="avro://uem/workflow_create")]
	[global::ProtoBuf.ProtoContract(Name=@"UemWorkflowCreate", UseProtoMembersOnly=true, Origin=@"uem.workflow_create.proto")]
	public sealed class WorkflowCreate : global::System.IEquatable<WorkflowCreate>, IEvent, IValidatable, IValidatableInternal, LanvaRen.UEM.SchemaRegistry.V1.Uem.IWorkflowEvent
	{
		private Workflow _WorkflowField = default!;
		[global::ProtoBuf.ProtoMember(1, Name=@"workflow")]
		[Alias("workflow", IsNullable=false)]
		[global::Newtonsoft.Json.JsonProperty("workflow")]
		[global::System.Text.Json.Serialization.JsonPropertyName("workflow")]
		public Workflow Workflow
		{
			get => _WorkflowField;
			set => _WorkflowField = Validator.ValidateAndReturn(this, "workflow", value, false);
		}
		private long _SequenceNumberField = default!;
		[global::ProtoBuf.ProtoMember(2, Name=@"sequence_number")]
		[Alias("sequence_number", IsNullable=false)]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[global::System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, false);
		}
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(WorkflowCreate left, WorkflowCreate right)
		{
			return object.Equals(left, right);
		}
		public static bool operator !=(WorkflowCreate left, WorkflowCreate right)
		{
			return !object.Equals(left, right);
		}
		public bool Equals(WorkflowCreate other)
		{
			return !ReferenceEquals(other, null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		public override bool Equals(object obj)
		{
			return this.Equals(obj as WorkflowCreate);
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
			return new { Workflow, SequenceNumber };
		}
		private void SetUniqueKeys(object value)
		{
			Workflow = ((dynamic)value).Workflow;
			SequenceNumber = ((dynamic)value).SequenceNumber;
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
