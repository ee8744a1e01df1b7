using LanvaRen.UEM.SchemaRegistry;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly=true, Name=@"UemFileActionFullState", Origin=@"uem.file_action_full_state.proto")]
	[Alias(@"uem.file_action_full_state", SchemaUri=@"avro://uem/file_action_full_state")]
	public sealed class FileActionFullState : IFullStateEvent, IEquatable<FileActionFullState>, IEvent, IFileActionEvent, IValidatable, IValidatableInternal
	{
		private global::System.Guid _TenantUuidField;
		private global::System.Guid _FileActionUuidField;
		private IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> _AttributesField;
		private long _SequenceNumberField;
		private global::System.Nullable<System.Guid> _CustomerUuidField;
		
		[Newtonsoft.Json.JsonIgnoreAttribute]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid TenantUuid
		{
			get => _TenantUuidField;
			set => _TenantUuidField = Validator.ValidateAndReturn(this, "tenant_uuid", value);
		}

		[Alias(@"tenant_uuid", IsNullable=false)]
		[ProtoBuf.ProtoMember(1, Name=@"tenant_uuid")]
		[JsonProperty("tenant_uuid")]
		[JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get {  return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();}
			set { global::System.Guid? serValue=ConvertLogicalType.FromSerializedUuid(value); TenantUuid=serValue.HasValue? serValue.Value : DefaultValue.For<global::System.Guid>(); }
		}
		
		[Newtonsoft.Json.JsonIgnoreAttribute]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid FileActionUuid
		{
			get => _FileActionUuidField;
			set => _FileActionUuidField = Validator.ValidateAndReturn(this, "file_action_uuid", value);
		}

		[Alias(@"file_action_uuid", IsNullable=false)]
		[ProtoBuf.ProtoMember(2, Name=@"file_action_uuid")]
		[JsonProperty("file_action_uuid")]
		[JsonPropertyName("file_action_uuid")]
		public string SerializedFileActionUuid
		{
			get {  return ConvertLogicalType.ToSerializedUuid(FileActionUuid) ?? DefaultValue.For<string>();}
			set { global::System.Guid? serValue=ConvertLogicalType.FromSerializedUuid(value); FileActionUuid=serValue.HasValue? serValue.Value : DefaultValue.For<global::System.Guid>(); }
		}
		
		[Alias(@"attributes", IsNullable=false)]
		[ProtoBuf.ProtoMember(3, Name=@"attributes")]
		[JsonProperty("attributes")]
		[JsonPropertyName("attributes")]
		public IList<global::LanvaRen.UEM.SchemaRegistry.V1.EventNs.AttributeChange> Attributes
		{
			get => _AttributesField;
			set => _AttributesField = Validator.ValidateAndReturn(this, "attributes", value);
		}
		
		[Alias(@"sequence_number", IsNullable=false)]
		[ProtoBuf.ProtoMember(4, Name=@"sequence_number")]
		[JsonProperty("sequence_number")]
		[JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => _SequenceNumberField;
			set => _SequenceNumberField = Validator.ValidateAndReturn(this, "sequence_number", value);
		}
		
		[Newtonsoft.Json.JsonIgnoreAttribute]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Nullable<System.Guid> CustomerUuid
		{
			get => _CustomerUuidField;
			set => _CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable:true);
		}

		[Alias(@"customer_uuid", IsNullable=true)]
		[ProtoBuf.ProtoMember(5, Name=@"customer_uuid")]
		[ProtoBuf.NullWrappedValue]
		[JsonProperty("customer_uuid")]
		[JsonPropertyName("customer_uuid")]
		public string? SerializedCustomerUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(CustomerUuid);
			set => CustomerUuid = ConvertLogicalType.FromSerializedUuid(value);
		}
		
		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		
		public static bool operator==(FileActionFullState? left, FileActionFullState? right)
			=> Equals(left, right);
		public static bool operator!=(FileActionFullState? left, FileActionFullState? right)
			=> !Equals(left, right);
		public bool Equals(FileActionFullState? other)
			=> other!=null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object? obj)
			=> Equals(obj as FileActionFullState);
		public override int GetHashCode()
			=> GetUniqueKeys().GetHashCode();
		
		IImmutableDictionary<string, object> IValidatable.Validate(string? groupName)
			=> Validator.ConvertErrorMap(this, groupName: groupName);
		
		private object GetUniqueKeys()
			=> new
			{
				TenantUuid,
				FileActionUuid,
				Attributes = CollectionKey.Of(Attributes),
				SequenceNumber,
				CustomerUuid
			}
		;
		
		private void SetUniqueKeys(object value)
		{
			dynamic dynamicValue=value;
			TenantUuid=dynamicValue.TenantUuid;
			FileActionUuid=dynamicValue.FileActionUuid;
			Attributes=dynamicValue.Attributes;
			SequenceNumber=dynamicValue.SequenceNumber;
			CustomerUuid=dynamicValue.CustomerUuid;
		}
	}
}
