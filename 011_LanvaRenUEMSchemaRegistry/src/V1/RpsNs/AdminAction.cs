using System.Collections.Generic;
using System.Collections.Immutable;
using Avro.Specific;
using Avro;
using System;

namespace LanvaRen.UEM.SchemaRegistry.V1.RpsNs
{
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator","8.2.9692.199")]
	[Alias("rps_ns.admin_action", SchemaUri = "avro://rps_ns/admin_action")]
	[ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "RpsAdminAction", Origin = "rps_ns.admin_action.proto")]
	public sealed class AdminAction : global::System.IEquatable<AdminAction>, IEntity, IRuntimePlatformEntity, IValidatable, IValidatableInternal
	{
		private string _ActionTypeField;
		private bool _NotifyDeviceField;
		private IDictionary<string, string> _PayloadField;
		
		[Alias("action_type", IsNullable = false)]
		[ProtoBuf.ProtoMember(1, Name = "action_type")]
		[global::Newtonsoft.Json.JsonProperty("action_type")]
		[global::System.Text.Json.Serialization.JsonPropertyName("action_type")]
		public string ActionType
		{
			get => _ActionTypeField;
			set => _ActionTypeField = Validator.ValidateAndReturn(this, "action_type", value, false);
		}
		
		[Alias("notify_device", IsNullable = false)]
		[ProtoBuf.ProtoMember(2, Name = "notify_device")]
		[global::Newtonsoft.Json.JsonProperty("notify_device")]
		[global::System.Text.Json.Serialization.JsonPropertyName("notify_device")]
		public bool NotifyDevice
		{
			get => _NotifyDeviceField;
			set => _NotifyDeviceField = Validator.ValidateAndReturn(this, "notify_device", value, false);
		}
		
		[Alias("payload", IsNullable = false)]
		[ProtoBuf.ProtoMember(3, Name = "payload")]
		[global::Newtonsoft.Json.JsonProperty("payload")]
		[global::System.Text.Json.Serialization.JsonPropertyName("payload")]
		public IDictionary<string, string> Payload
		{
			get => _PayloadField;
			set => _PayloadField = Validator.ValidateAndReturn(this, "payload", value, false);
		}
		
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();


        public static bool operator == (AdminAction left, AdminAction right)
		{
			return object.Equals(left, right);
		}

		public static bool operator != (AdminAction left, AdminAction right)
		{
			return !object.Equals(left, right);
		}

		public bool Equals(AdminAction other)
		{
			return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as AdminAction);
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
            return new { ActionType, NotifyDevice, Payload = CollectionKey.Of(Payload) };
        }

        private void SetUniqueKeys(dynamic value)
        {
            ActionType = value.ActionType;
            NotifyDevice = value.NotifyDevice;
            Payload = value.Payload;
        }
	}
}
