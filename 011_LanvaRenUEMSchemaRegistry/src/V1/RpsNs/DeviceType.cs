using System.Collections.Generic;
using System.Collections.Immutable;
using Avro.Specific;
using Avro;
using LanvaRen.UEM.SchemaRegistry.V1.RpsNs;
using System;

namespace LanvaRen.UEM.SchemaRegistry.V1.RpsNs
{
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator","8.2.9692.199")]
	[Alias("rps_ns.device_type", SchemaUri = "avro://rps_ns/device_type")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "RpsDeviceType", Origin = "rps_ns.device_type.proto")]
	public sealed class DeviceType : global::System.IEquatable<DeviceType>, IEntity, IRuntimePlatformEntity, IValidatable, IValidatableInternal
	{
		private string _TypeIdentifierField;
		private string _DisplayNameField;
		private string _IconFileTypeField;
		private string _IconPathField;
		private IList<string> _CategoriesField;
		private DeviceTypeStatuses _DeviceTypeStatusField;
		
		[Alias("type_identifier", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name = "type_identifier")]
		[global::Newtonsoft.Json.JsonProperty("type_identifier")]
		[global::System.Text.Json.Serialization.JsonPropertyName("type_identifier")]
		public string TypeIdentifier
		{
			get => _TypeIdentifierField;
			set => _TypeIdentifierField = Validator.ValidateAndReturn(this, "type_identifier", value, false);
		}
		
		[Alias("display_name", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "display_name")]
		[global::Newtonsoft.Json.JsonProperty("display_name")]
		[global::System.Text.Json.Serialization.JsonPropertyName("display_name")]
		public string DisplayName
		{
			get => _DisplayNameField;
			set => _DisplayNameField = Validator.ValidateAndReturn(this, "display_name", value, false);
		}
		
		[Alias("icon_file_type", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name = "icon_file_type")]
		[global::Newtonsoft.Json.JsonProperty("icon_file_type")]
		[global::System.Text.Json.Serialization.JsonPropertyName("icon_file_type")]
		public string IconFileType
		{
			get => _IconFileTypeField;
			set => _IconFileTypeField = Validator.ValidateAndReturn(this, "icon_file_type", value, false);
		}
		
		[Alias("icon_path", IsNullable = false)]
		[ProtoBuf.ProtoMember(4, Name = "icon_path")]
		[global::Newtonsoft.Json.JsonProperty("icon_path")]
		[global::System.Text.Json.Serialization.JsonPropertyName("icon_path")]
		public string IconPath
		{
			get => _IconPathField;
			set => _IconPathField = Validator.ValidateAndReturn(this, "icon_path", value, false);
		}
		
		[Alias("categories", IsNullable = false)]
		[ProtoBuf.ProtoMember(5, Name = "categories")]
		[global::Newtonsoft.Json.JsonProperty("categories")]
		[global::System.Text.Json.Serialization.JsonPropertyName("categories")]
		public IList<string> Categories
		{
			get => _CategoriesField;
			set => _CategoriesField = Validator.ValidateAndReturn(this, "categories", value, false);
		}
		
		[Alias("device_type_status", IsNullable = false)]
		[ProtoBuf.ProtoMember(6, Name = "device_type_status")]
		[global::Newtonsoft.Json.JsonProperty("device_type_status")]
		[global::System.Text.Json.Serialization.JsonPropertyName("device_type_status")]
		public DeviceTypeStatuses DeviceTypeStatus
		{
			get => _DeviceTypeStatusField;
			set => _DeviceTypeStatusField = Validator.ValidateAndReturn(this, "device_type_status", value, false);
		}

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();


        public static bool operator == (DeviceType left, DeviceType right)
		{
			return object.Equals(left, right);
		}

		public static bool operator != (DeviceType left, DeviceType right)
		{
			return !object.Equals(left, right);
		}

		public bool Equals(DeviceType other)
		{
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as DeviceType);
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
            return new { TypeIdentifier, DisplayName, IconFileType, IconPath, Categories = CollectionKey.Of(Categories), DeviceTypeStatus };
        }

        private void SetUniqueKeys(dynamic value)
        {
            TypeIdentifier = value.TypeIdentifier;
            DisplayName = value.DisplayName;
            IconFileType = value.IconFileType;
            IconPath = value.IconPath;
            Categories = value.Categories;
            DeviceTypeStatus = value.DeviceTypeStatus;
        }
	}
}
