#pragma warning disable CS1591, CS0592, CS8019, CS1573, CS1571, CS1587
using LanvaRen.UEM.SchemaRegistry.Events;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using Avro;
using Avro.Generic;
using Avro.Specific;
using Microsoft.Extensions.ObjectPool;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using ProtoBuf;
using static LanvaRen.UEM.SchemaRegistry.Validator;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.device_desired_resources", SchemaUri = "avro://uem/device_desired_resources")]
	[ProtoContract(Name="UemDeviceDesiredResources", Origin = "uem.device_desired_resources.proto", UseProtoMembersOnly = true)]
	public sealed class DeviceDesiredResources : ICustomHash, IEntityRef<Device>, IUpdatable<DeviceDesiredResources, DeviceDesiredResourcesUpdate>, IEntityRef<DeviceDesiredResources>, IComparable<DeviceDesiredResources>, IEquatable<DeviceDesiredResources>, IDeviceEvent, IEvent, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal
	{
		private Guid _TenantUuidField;
		private Guid _ChannelUuidField;
		private Guid _DeviceUuidField;
		private Guid _UserUuidField;
		private IList<DeviceDesiredResource> _DesiredResourcesField;
		private IList<SupportedResourceType> _EvaluatedResourceTypesField;
		private Guid? _CustomerUuidField;
		private SupportedResourceType? _EvaluatedResourceTypeField;
		private long? _SequenceNumberField;
		object IEntityRef<DeviceDesiredResources>.UniqueKeys
		{
			get
			{
				return GetUniqueKeys();
			}
		}
		object IUpdatable<DeviceDesiredResources, DeviceDesiredResourcesUpdate>.UniqueKeys
		{
			get
			{
				return GetUniqueKeys();
			}
			set
			{
				SetUniqueKeys(value);
			}
		}
		Guid IEntityRef<Device>.TenantUuid
		{
			get
			{
				return TenantUuid;
			}
			set
			{
				TenantUuid = value;
			}
		}
		object IEntityRef<Device>.UniqueKeys
		{
			get
			{
				return ((IEntityRef<Device>)new Device
				{
					TenantUuid = TenantUuid,
					Uuid = DeviceUuid,
					ChannelUuid = ChannelUuid
				}).UniqueKeys;
			}
		}
		public DeviceDesiredResourcesUpdate GetEventPayload(long sequenceNumber)
		{
			return new DeviceDesiredResourcesUpdate
			{
				TenantUuid = TenantUuid,
				DeviceUuid = DeviceUuid,
				ChannelUuid = ChannelUuid,
				SequenceNumber = sequenceNumber,
				CustomerUuid = CustomerUuid
			};
		}
		public IEnumerable<byte[]> GetHashableBytes()
		{
			yield return TenantUuid.ToHashableBytes();
			yield return ChannelUuid.ToHashableBytes();
			yield return DeviceUuid.ToHashableBytes();
			yield return UserUuid.ToHashableBytes();
			foreach (SupportedResourceType v in from v in EvaluatedResourceTypes ?? Array.Empty<SupportedResourceType>()
			orderby v
			select v)
			{
				yield return v.ToHashableBytes();
			}
			foreach (DeviceDesiredResource v2 in from v in DesiredResources ?? Array.Empty<DeviceDesiredResource>()
			orderby v.ResourceUuid
			select v)
			{
				foreach (byte[] resourceHashableByte in GetResourceHashableBytes(v2))
				{
					yield return resourceHashableByte;
				}
			}
		}
		private static IEnumerable<byte[]> GetResourceHashableBytes(DeviceDesiredResource resource)
		{
			yield return resource.ResourceUuid.ToByteArray();
			yield return resource.Version.ToHashableBytes();
			yield return resource.ResourceIdentifier.ToHashableBytes();
			yield return resource.Type.ToHashableBytes();
			yield return resource.EntitlementStatus.ToHashableBytes();
			yield return resource.ResourceManagedByOrganizationGroupUuid.ToHashableBytes();
			yield return resource.ResourceName.ToHashableBytes();
			yield return resource.AssignmentType.ToHashableBytes();
			yield return resource.ActionExecutionPolicy.ToHashableBytes();
			yield return resource.ActionExecutionPolicyReason.ToHashableBytes();
			foreach (byte[] applicationParametersHashableByte in GetApplicationParametersHashableBytes(resource.DesiredApplicationParameters))
			{
				yield return applicationParametersHashableByte;
			}
			foreach (byte[] baselineParametersHashableByte in GetBaselineParametersHashableBytes(resource.DesiredBaselineParameters))
			{
				yield return baselineParametersHashableByte;
			}
			foreach (byte[] profileParametersHashableByte in GetProfileParametersHashableBytes(resource.DesiredProfileParameters))
			{
				yield return profileParametersHashableByte;
			}
			foreach (byte[] phaseDeploymentHashableByte in GetPhaseDeploymentHashableBytes(resource.PhaseDeployment))
			{
				yield return phaseDeploymentHashableByte;
			}
			foreach (byte[] sourcesHashableByte in GetSourcesHashableBytes(resource.Sources))
			{
				yield return sourcesHashableByte;
			}
		}
		private static IEnumerable<byte[]> GetApplicationParametersHashableBytes(DesiredApplicationParameters dap)
		{
			if ((object)dap == null)
			{
				yield break;
			}
			if (dap.ResourceEffectiveAt.HasValue)
			{
				yield return dap.ResourceEffectiveAt.ToHashableBytes();
			}
		}
		private static IEnumerable<byte[]> GetBaselineParametersHashableBytes(DesiredBaselineParameters dbp)
		{
			if ((object)dbp == null)
			{
				yield break;
			}
			if (dbp.ResourceTemplateName != null)
			{
				yield return dbp.ResourceTemplateName.ToHashableBytes();
			}
			if (dbp.IsResourceComplianceNotApplicable.HasValue)
			{
				yield return dbp.IsResourceComplianceNotApplicable.ToHashableBytes();
			}
		}
		private static IEnumerable<byte[]> GetProfileParametersHashableBytes(DesiredProfileParameters dpp)
		{
			if ((object)dpp == null)
			{
				yield break;
			}
			if (dpp.ResourceTarget.HasValue)
			{
				yield return dpp.ResourceTarget.ToHashableBytes();
			}
			if (dpp.ResourceContext.HasValue)
			{
				yield return dpp.ResourceContext.ToHashableBytes();
			}
		}
		private static IEnumerable<byte[]> GetPhaseDeploymentHashableBytes(DeviceDesiredResourcePhaseDeployment phaseDeployment)
		{
			if ((object)phaseDeployment == null)
			{
				yield break;
			}
			yield return phaseDeployment.PhaseUuid.ToHashableBytes();
			yield return phaseDeployment.PhaseName.ToHashableBytes();
		}
		private static IEnumerable<byte[]> GetSourcesHashableBytes(IList<DeviceDesiredResourceSource> sources)
		{
			foreach (DeviceDesiredResourceSource s in from s in sources ?? Array.Empty<DeviceDesiredResourceSource>()
			orderby s.Source.Component
			select s)
			{
				yield return s.Source.Component.ToHashableBytes();
			}
		}
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid
		{
			get
			{
				return _TenantUuidField;
			}
			set
			{
				_TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value, false);
			}
		}
		[Alias("tenant_uuid", IsNullable = false)]
		[ProtoMember(1, Name = "tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get
			{
				return (ConvertLogicalType.ToSerializedUuid(new Guid?(TenantUuid)) ?? DefaultValue.For<string>());
			}
			set
			{
				Guid? guid = ConvertLogicalType.FromSerializedUuid(value);
				TenantUuid = ((guid != null) ? guid.GetValueOrDefault() : DefaultValue.For<Guid>());
			}
		}
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid ChannelUuid
		{
			get
			{
				return _ChannelUuidField;
			}
			set
			{
				_ChannelUuidField = Validator.ValidateAndReturn(this, "channel_uuid", value, false);
			}
		}
		[Alias("channel_uuid", IsNullable = false)]
		[ProtoMember(2, Name = "channel_uuid")]
		[global::Newtonsoft.Json.JsonProperty("channel_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("channel_uuid")]
		public string SerializedChannelUuid
		{
			get
			{
				return (ConvertLogicalType.ToSerializedUuid(new Guid?(ChannelUuid)) ?? DefaultValue.For<string>());
			}
			set
			{
				Guid? guid = ConvertLogicalType.FromSerializedUuid(value);
				ChannelUuid = ((guid != null) ? guid.GetValueOrDefault() : DefaultValue.For<Guid>());
			}
		}
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid DeviceUuid
		{
			get
			{
				return _DeviceUuidField;
			}
			set
			{
				_DeviceUuidField = Validator.ValidateAndReturn(this, "device_uuid", value, false);
			}
		}
		[Alias("device_uuid", IsNullable = false)]
		[ProtoMember(3, Name = "device_uuid")]
		[global::Newtonsoft.Json.JsonProperty("device_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("device_uuid")]
		public string SerializedDeviceUuid
		{
			get
			{
				return (ConvertLogicalType.ToSerializedUuid(new Guid?(DeviceUuid)) ?? DefaultValue.For<string>());
			}
			set
			{
				Guid? guid = ConvertLogicalType.FromSerializedUuid(value);
				DeviceUuid = ((guid != null) ? guid.GetValueOrDefault() : DefaultValue.For<Guid>());
			}
		}
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid UserUuid
		{
			get
			{
				return _UserUuidField;
			}
			set
			{
				_UserUuidField = Validator.ValidateAndReturn(this, "user_uuid", value, false);
			}
		}
		[Alias("user_uuid", IsNullable = false)]
		[ProtoMember(4, Name = "user_uuid")]
		[global::Newtonsoft.Json.JsonProperty("user_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("user_uuid")]
		public string SerializedUserUuid
		{
			get
			{
				return (ConvertLogicalType.ToSerializedUuid(new Guid?(UserUuid)) ?? DefaultValue.For<string>());
			}
			set
			{
				Guid? guid = ConvertLogicalType.FromSerializedUuid(value);
				UserUuid = ((guid != null) ? guid.GetValueOrDefault() : DefaultValue.For<Guid>());
			}
		}
		[Alias("desired_resources", IsNullable = false)]
		[ProtoMember(5, Name = "desired_resources")]
		[global::Newtonsoft.Json.JsonProperty("desired_resources")]
		[System.Text.Json.Serialization.JsonPropertyName("desired_resources")]
		public IList<DeviceDesiredResource> DesiredResources
		{
			get
			{
				return _DesiredResourcesField;
			}
			set
			{
				_DesiredResourcesField = Validator.ValidateAndReturn(this, "desired_resources", value, false);
			}
		}
		[Alias("evaluated_resource_types", IsNullable = true)]
		[ProtoMember(6, Name = "evaluated_resource_types")]
		[global::Newtonsoft.Json.JsonProperty("evaluated_resource_types")]
		[System.Text.Json.Serialization.JsonPropertyName("evaluated_resource_types")]
		public IList<SupportedResourceType> EvaluatedResourceTypes
		{
			get
			{
				return _EvaluatedResourceTypesField;
			}
			set
			{
				_EvaluatedResourceTypesField = Validator.ValidateAndReturn(this, "evaluated_resource_types", value, true);
			}
		}
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid? CustomerUuid
		{
			get
			{
				return _CustomerUuidField;
			}
			set
			{
				_CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, true);
			}
		}
		[Alias("customer_uuid", IsNullable = true)]
		[ProtoMember(7, Name = "customer_uuid")]
		[ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get
			{
				Guid? guid = CustomerUuid;
				return ConvertLogicalType.ToSerializedUuid(guid);
			}
			set
			{
				CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
			}
		}
		[Alias("evaluated_resource_type", IsNullable = true)]
		[ProtoMember(8, Name = "evaluated_resource_type")]
		[global::Newtonsoft.Json.JsonProperty("evaluated_resource_type")]
		[System.Text.Json.Serialization.JsonPropertyName("evaluated_resource_type")]
		public SupportedResourceType? EvaluatedResourceType
		{
			get
			{
				return _EvaluatedResourceTypeField;
			}
			set
			{
				_EvaluatedResourceTypeField = Validator.ValidateAndReturn(this, "evaluated_resource_type", value, true);
			}
		}
		[Alias("sequence_number", IsNullable = true)]
		[ProtoMember(9, Name = "sequence_number")]
		[ProtoBuf.NullWrappedValueAttribute]
		[global::Newtonsoft.Json.JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long? SequenceNumber
		{
			get
			{
				return _SequenceNumberField;
			}
			set
			{
				_SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value, true);
			}
		}
		IDictionary<string, object> IValidatableInternal.ErrorMap
		{
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(DeviceDesiredResources left, DeviceDesiredResources right)
		{
			return object.Equals(left, right);
		}
		public static bool operator !=(DeviceDesiredResources left, DeviceDesiredResources right)
		{
			return !object.Equals(left, right);
		}
		public int CompareTo(DeviceDesiredResources other)
		{
			if (object.ReferenceEquals(other, null))
			{
				return 1;
			}
			int num = 0;
			num = ChannelUuid.CompareTo(other.ChannelUuid);
			if (num != 0)
			{
				return num;
			}
			num = DeviceUuid.CompareTo(other.DeviceUuid);
			if (num != 0)
			{
				return num;
			}
			return 0;
		}
		public bool Equals(DeviceDesiredResources other)
		{
			return !object.ReferenceEquals(other, null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		public override bool Equals(object obj)
		{
			return Equals(obj as DeviceDesiredResources);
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
			return new
			{
				ChannelUuid = this.ChannelUuid,
				DeviceUuid = this.DeviceUuid
			};
		}
		private void SetUniqueKeys(object value)
		{
			this.ChannelUuid = (value as dynamic).ChannelUuid;
			this.DeviceUuid = (value as dynamic).DeviceUuid;
		}
	}
}
