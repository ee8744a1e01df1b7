namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.CodeDom.Compiler;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;
	using global::Microsoft.Extensions.DependencyInjection;
	using global::LanvaRen.UEM.Messaging;
	using IEvent = global::LanvaRen.UEM.SchemaRegistry.IEvent;

	#region Type Declaration

	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[Alias("uem.file_action_touch", SchemaUri = "avro://uem/file_action_touch")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemFileActionTouch", Origin = "uem.file_action_touch.proto")]
	public sealed partial class FileActionTouch : IEquatable<FileActionTouch>, IEvent, IFileActionEvent
	{
		#region Field Declarations

		private Guid _TenantUuidField;
		private Guid _FileActionUuidField;
		private long _SequenceNumberField;
		private Guid? _CustomerUuidField;

		#endregion

		#region Property Declarations

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid TenantUuid
		{
			get => this._TenantUuidField;
			set => this._TenantUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "tenant_uuid", value, isNullable: false);
		}

		[Alias("tenant_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
		[Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(this.TenantUuid) ?? DefaultValue.For<string>();
			set => this.TenantUuid = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>());
		}

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid FileActionUuid
		{
			get => this._FileActionUuidField;
			set => this._FileActionUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "file_action_uuid", value, isNullable: false);
		}

		[Alias("file_action_uuid", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(2, Name = "file_action_uuid")]
		[Newtonsoft.Json.JsonProperty("file_action_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("file_action_uuid")]
		public string SerializedFileActionUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(this.FileActionUuid) ?? DefaultValue.For<string>();
			set => this.FileActionUuid = (ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<Guid>());
		}

		[Alias("sequence_number", IsNullable = false)]
		[global::ProtoBuf.ProtoMember(3, Name = "sequence_number")]
		[Newtonsoft.Json.JsonProperty("sequence_number")]
		[System.Text.Json.Serialization.JsonPropertyName("sequence_number")]
		public long SequenceNumber
		{
			get => this._SequenceNumberField;
			set => this._SequenceNumberField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "sequence_number", value, isNullable: false);
		}

		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public Guid? CustomerUuid
		{
			get => this._CustomerUuidField;
			set => this._CustomerUuidField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn(this, "customer_uuid", value, isNullable: true);
		}

		[Alias("customer_uuid", IsNullable = true)]
		[global::ProtoBuf.ProtoMember(4, Name = "customer_uuid")]
		[global::ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("customer_uuid")]
		[System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get => ConvertLogicalType.ToSerializedUuid(this.CustomerUuid);
			set => this.CustomerUuid = (ConvertLogicalType.FromSerializedUuid(value));
		}
		#endregion

		#region Explicit Implementation

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		#endregion
	}

	#endregion

	#region Type Extensions

	public sealed partial class FileActionTouch : IValidatable, IValidatableInternal
	{
		// Validatable

		public static bool operator ==(FileActionTouch left, FileActionTouch right) => Equals(left, right);

		public static bool operator !=(FileActionTouch left, FileActionTouch right) => !Equals(left, right);

		public bool Equals(FileActionTouch other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());

		public override bool Equals(object obj) => this.Equals(obj as FileActionTouch);

		public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

		private object GetUniqueKeys() => new
		{
			this.TenantUuid,
			this.FileActionUuid,
			this.SequenceNumber,
			this.CustomerUuid,
		};

		[SuppressMessage("Style", "IDE1006:Naming Styles")]
		private void SetUniqueKeys(dynamic value)
		{
			this.TenantUuid = value.TenantUuid;
			this.FileActionUuid = value.FileActionUuid;
			this.SequenceNumber = value.SequenceNumber;
			this.CustomerUuid = value.CustomerUuid;
		}
	}

	#endregion
}
