using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Avro;
using Avro.Specific;
using Newtonsoft.Json;
using ProtoBuf;
using LanvaRen.UEM.Messaging;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoContract(Name = @"UemWorkflow", UseProtoMembersOnly=true, Origin="uem.workflow.proto")]
	[Alias("uem.workflow", SchemaUri = "avro://uem/workflow")]
	public sealed class Workflow : LanvaRen.UEM.SchemaRegistry.Events.ICreatable<Workflow, WorkflowCreate>, LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<Workflow>, LanvaRen.UEM.SchemaRegistry.Events.IDeletable<Workflow, WorkflowDelete>, LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<Workflow, WorkflowUpdate>, LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<Workflow, WorkflowFullState>, System.IComparable<Workflow>, System.IEquatable<Workflow>, IAuditable, IEntity, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal, IWorkflowEntity {
		private System.Guid _TenantUuidField; 
		private System.Guid _UuidField; 
		private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit _AuditField; 
		private string _NameField; 
		private int _VersionField; 
		private string _PayloadField; 
		private SupportedWorkflowType _TypeField; 
		private LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType _DeviceTypeField; 
		private System.Guid _VersionUuidField; 
		private int _StructuredPayloadVersionField; 
		private bool _IsImplicitWorkflowField; 
		private SupportedWorkflowTarget _TargetField; 
		private string _DescriptionField; 
		private System.Nullable<System.Guid> _CustomerUuidField; 
		private System.Nullable<SupportedWorkflowState> _StateField; 
		private System.Nullable<SupportedWorkflowDeploymentMode> _DeploymentModeField; 
		object LanvaRen.UEM.SchemaRegistry.Events.IEntityRef<Workflow>.UniqueKeys
		{
			get { return GetUniqueKeys(); }
		}

		object LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<Workflow, WorkflowUpdate>.UniqueKeys
		{
			set { SetUniqueKeys((object) value); }
			get { return GetUniqueKeys(); }
		}

		WorkflowCreate LanvaRen.UEM.SchemaRegistry.Events.ICreatable<Workflow, WorkflowCreate>.GetEventPayload(long sequenceNumber)
		{
			return new WorkflowCreate
			    {
			        Workflow = this,
			        SequenceNumber = sequenceNumber
			    };
		}

		WorkflowDelete LanvaRen.UEM.SchemaRegistry.Events.IDeletable<Workflow, WorkflowDelete>.GetEventPayload(long sequenceNumber)
		{
			return new WorkflowDelete
			    {
			        TenantUuid = TenantUuid,
			        WorkflowUuid = Uuid,
			        SequenceNumber = sequenceNumber,
			        CustomerUuid = CustomerUuid
			    };
		}

		WorkflowUpdate LanvaRen.UEM.SchemaRegistry.Events.IUpdatable<Workflow, WorkflowUpdate>.GetEventPayload(long sequenceNumber)
		{
			return new WorkflowUpdate
			    {
			        TenantUuid = TenantUuid,
			        WorkflowUuid = Uuid,
			        SequenceNumber = sequenceNumber,
			        CustomerUuid = CustomerUuid
			    };
		}

		WorkflowFullState LanvaRen.UEM.SchemaRegistry.Events.IFullStateCapturable<Workflow, WorkflowFullState>.GetEventPayload(long sequenceNumber)
		{
			return new WorkflowFullState
			    {
			        TenantUuid = TenantUuid,
			        WorkflowUuid = Uuid,
			        SequenceNumber = sequenceNumber,
			        CustomerUuid = CustomerUuid
			    };
		}

		[JsonIgnore, System.Text.Json.Serialization.JsonIgnore] 
		public System.Guid TenantUuid 
		{
			get { return _TenantUuidField; }
			set 
			{
				_TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
			}
		}

		[Alias("tenant_uuid", IsNullable = false)] 
		[ProtoMember(1, Name = @"tenant_uuid")]
		[JsonProperty("tenant_uuid"), System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid 
		{ 
			get { return (ConvertLogicalType.ToSerializedUuid(TenantUuid)) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>(); }
			set { TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>(); }
		}

		[JsonIgnore, System.Text.Json.Serialization.JsonIgnore] 
		public System.Guid Uuid 
		{
			get { return _UuidField; }
			set 
			{
				_UuidField = Validator.ValidateAndReturn(this, "uuid", value, false);
			}
		}

		[Alias("uuid", IsNullable = false)] 
		[ProtoMember(2, Name = @"uuid")]
		[JsonProperty("uuid"), System.Text.Json.Serialization.JsonPropertyName("uuid")]
		public string SerializedUuid 
		{ 
			get { return (ConvertLogicalType.ToSerializedUuid(Uuid)) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>(); }
			set { Uuid = ConvertLogicalType.FromSerializedUuid(value) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>(); }
		}

		[Alias("audit", IsNullable = false)] 
		[ProtoMember(3, Name = @"audit")]
		[JsonProperty("audit"), System.Text.Json.Serialization.JsonPropertyName("audit")]
		public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.Audit Audit 
		{
			get { return _AuditField; }
			set 
			{
				_AuditField = Validator.ValidateAndReturn(this, "audit", value, false);
			}
		}

		[Alias("name", IsNullable = false)] 
		[ProtoMember(4, Name = @"name")]
		[JsonProperty("name"), System.Text.Json.Serialization.JsonPropertyName("name")]
		public string Name 
		{
			get { return _NameField; }
			set 
			{
				_NameField = Validator.ValidateAndReturn(this, "name", value, false);
			}
		}

		[Alias("version", IsNullable = false)] 
		[ProtoMember(5, Name = @"version")]
		[JsonProperty("version"), System.Text.Json.Serialization.JsonPropertyName("version")]
		public int Version 
		{
			get { return _VersionField; }
			set 
			{
				_VersionField = Validator.ValidateAndReturn(this, "version", value, false);
			}
		}

		[Alias("payload", IsNullable = true)] 
		[ProtoMember(6, Name = @"payload")]
		[ProtoBuf.NullWrappedValue]
		[JsonProperty("payload"), System.Text.Json.Serialization.JsonPropertyName("payload")]
		[Obsolete] 
		public string Payload 
		{
			get { return _PayloadField; }
			set 
			{
				_PayloadField = Validator.ValidateAndReturn(this, "payload", value, true);
			}
		}

		[Alias("type", IsNullable = false)] 
		[ProtoMember(7, Name = @"type")]
		[JsonProperty("type"), System.Text.Json.Serialization.JsonPropertyName("type")]
		public SupportedWorkflowType Type 
		{
			get { return _TypeField; }
			set 
			{
				_TypeField = Validator.ValidateAndReturn(this, "type", value, false);
			}
		}

		[Alias("device_type", IsNullable = false)] 
		[ProtoMember(8, Name = @"device_type")]
		[JsonProperty("device_type"), System.Text.Json.Serialization.JsonPropertyName("device_type")]
		public LanvaRen.UEM.SchemaRegistry.V1.EntityNs.SupportedDeviceType DeviceType 
		{
			get { return _DeviceTypeField; }
			set 
			{
				_DeviceTypeField = Validator.ValidateAndReturn(this, "device_type", value, false);
			}
		}

		[JsonIgnore, System.Text.Json.Serialization.JsonIgnore] 
		public System.Guid VersionUuid 
		{
			get { return _VersionUuidField; }
			set 
			{
				_VersionUuidField = Validator.ValidateAndReturn(this, "version_uuid", value, false);
			}
		}

		[Alias("version_uuid", IsNullable = false)] 
		[ProtoMember(9, Name = @"version_uuid")]
		[JsonProperty("version_uuid"), System.Text.Json.Serialization.JsonPropertyName("version_uuid")]
		public string SerializedVersionUuid 
		{ 
			get { return (ConvertLogicalType.ToSerializedUuid(VersionUuid)) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<string>(); }
			set { VersionUuid = ConvertLogicalType.FromSerializedUuid(value) ?? LanvaRen.UEM.SchemaRegistry.DefaultValue.For<System.Guid>(); }
		}

		[Alias("structured_payload_version", IsNullable = false)] 
		[ProtoMember(10, Name = @"structured_payload_version")]
		[JsonProperty("structured_payload_version"), System.Text.Json.Serialization.JsonPropertyName("structured_payload_version")]
		[Obsolete] 
		public int StructuredPayloadVersion 
		{
			get { return _StructuredPayloadVersionField; }
			set 
			{
				_StructuredPayloadVersionField = Validator.ValidateAndReturn(this, "structured_payload_version", value, false);
			}
		}

		[Alias("is_implicit_workflow", IsNullable = false)] 
		[ProtoMember(11, Name = @"is_implicit_workflow")]
		[JsonProperty("is_implicit_workflow"), System.Text.Json.Serialization.JsonPropertyName("is_implicit_workflow")]
		public bool IsImplicitWorkflow 
		{
			get { return _IsImplicitWorkflowField; }
			set 
			{
				_IsImplicitWorkflowField = Validator.ValidateAndReturn(this, "is_implicit_workflow", value, false);
			}
		}

		[Alias("target", IsNullable = false)] 
		[ProtoMember(12, Name = @"target")]
		[JsonProperty("target"), System.Text.Json.Serialization.JsonPropertyName("target")]
		public SupportedWorkflowTarget Target 
		{
			get { return _TargetField; }
			set 
			{
				_TargetField = Validator.ValidateAndReturn(this, "target", value, false);
			}
		}

		[Alias("description", IsNullable = true)] 
		[ProtoMember(13, Name = @"description")]
		[ProtoBuf.NullWrappedValue]
		[JsonProperty("description"), System.Text.Json.Serialization.JsonPropertyName("description")]
		public string Description 
		{
			get { return _DescriptionField; }
			set 
			{
				_DescriptionField = Validator.ValidateAndReturn(this, "description", value, true);
			}
		}

		[JsonIgnore, System.Text.Json.Serialization.JsonIgnore] 
		public System.Nullable<System.Guid> CustomerUuid 
		{
			get { return _CustomerUuidField; }
			set 
			{
				_CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
			}
		}

		[Alias("customer_uuid", IsNullable = true)] 
		[ProtoMember(14, Name = @"customer_uuid")]
		[ProtoBuf.NullWrappedValue]
		[JsonProperty("customer_uuid"), System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid 
		{ 
			get { return (ConvertLogicalType.ToSerializedUuid(CustomerUuid)); }
			set { CustomerUuid = ConvertLogicalType.FromSerializedUuid(value); }
		}

		[Alias("state", IsNullable = true)] 
		[ProtoMember(15, Name = @"state")]
		[JsonProperty("state"), System.Text.Json.Serialization.JsonPropertyName("state")]
		public System.Nullable<SupportedWorkflowState> State 
		{
			get { return _StateField; }
			set 
			{
				_StateField = Validator.ValidateAndReturn(this, "state", value, true);
			}
		}

		[Alias("deployment_mode", IsNullable = true)] 
		[ProtoMember(16, Name = @"deployment_mode")]
		[JsonProperty("deployment_mode"), System.Text.Json.Serialization.JsonPropertyName("deployment_mode")]
		public System.Nullable<SupportedWorkflowDeploymentMode> DeploymentMode 
		{
			get { return _DeploymentModeField; }
			set 
			{
				_DeploymentModeField = Validator.ValidateAndReturn(this, "deployment_mode", value, true);
			}
		}

		System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

		public static bool operator ==(Workflow left, Workflow right)
		{
			return object.Equals(left, right);
		}

		public static bool operator !=(Workflow left, Workflow right)
		{
			return !object.Equals(left, right);
		}

		public int CompareTo(Workflow other)
		{
			if (other == null)
			{
				return 1;
			}
			int result = Uuid.CompareTo(other.Uuid);
			if (result != 0)
			{
				return result;
			}
			return 0;
		}

		public bool Equals(Workflow other)
		{
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Workflow);
		}

		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}

		System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap<Workflow>(this, null, groupName);
		}

		private object GetUniqueKeys()
		{
			return new { Uuid };
		}

		private void SetUniqueKeys(object value)
		{
			dynamic keys = value;
			Uuid = keys.Uuid;
		}
	}
}
