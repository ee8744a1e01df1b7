#pragma warning disable 1591
#nullable enable

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem {
	using System;
	using global::Avro;
	using global::Avro.Specific;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.ComponentModel;
	using LanvaRen.UEM.Messaging;
	
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly=true, Name="UemDeviceStatistics", Origin="uem.device_statistics.proto")]
	[Alias("uem.device_statistics", SchemaUri="avro://uem/device_statistics")]
	public sealed class DeviceStatistics : IEquatable<DeviceStatistics>, IDeviceEvent, IEvent, IValidatable, IValidatableInternal {
		private global::System.Guid _TenantUuidField;
	
		private global::System.Guid _CustomerUuidField;
		private int _CountField;
		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid TenantUuid 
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
		[ProtoBuf.ProtoMember(1, Name = "tenant_uuid")]
		[global::Newtonsoft.Json.JsonProperty("tenant_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("tenant_uuid")]
		public string SerializedTenantUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(TenantUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				TenantUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
			}
		}
		[global::Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		public global::System.Guid CustomerUuid 
		{
			get 
			{
				return _CustomerUuidField;
			}
			set 
			{
				_CustomerUuidField = Validator.ValidateAndReturn(this, "customer_uuid", value, false);
			}
		}
	
		[Alias("customer_uuid", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "customer_uuid")]
		[global::Newtonsoft.Json.JsonProperty("customer_uuid")]
		[global::System.Text.Json.Serialization.JsonPropertyName("customer_uuid")]
		public string SerializedCustomerUuid
		{
			get
			{
				return ConvertLogicalType.ToSerializedUuid(CustomerUuid) ?? DefaultValue.For<string>();
			}
			set
			{
				CustomerUuid = ConvertLogicalType.FromSerializedUuid(value) ?? DefaultValue.For<global::System.Guid>();
			}
		}
		[Alias("count", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name = "count")]
		[global::Newtonsoft.Json.JsonProperty("count")]
		[global::System.Text.Json.Serialization.JsonPropertyName("count")]
		public int Count 
		{
			get 
			{
				return _CountField;
			}
			set 
			{
				_CountField = Validator.ValidateAndReturn(this, "count", value, false);
			}
		}

		IDictionary<string, object> IValidatableInternal.ErrorMap {get;} = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(DeviceStatistics left, DeviceStatistics right) => object.Equals(left, right);
		public static bool operator !=(DeviceStatistics left, DeviceStatistics right) => !object.Equals(left, right);
		public bool Equals(DeviceStatistics other) => other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => this.Equals(obj as DeviceStatistics);
		public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap<DeviceStatistics>(this, default, groupName);
		private object GetUniqueKeys() => new { TenantUuid, CustomerUuid, Count };
		private void SetUniqueKeys(dynamic value) {
			TenantUuid = value.TenantUuid;
			CustomerUuid = value.CustomerUuid;
			Count = value.Count;
		}
	}
}
