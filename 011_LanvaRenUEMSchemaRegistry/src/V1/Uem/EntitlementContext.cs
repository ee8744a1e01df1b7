using Avro;
using Avro.Generic;
using Avro.Specific;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using ProtoBuf;
using System.Collections.Immutable;
using Dict = System.Collections.Generic.IDictionary<string, object>;
using System.CodeDom.Compiler;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{	
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	///<summary>
	///Encapsulates the entitlement context for a device
	///</summary>
	[Alias(@"uem.entitlement_context", SchemaUri = @"avro://uem/entitlement_context")]
	[ProtoContract(Name = @"UemEntitlementContext", UseProtoMembersOnly = true, Origin = @"uem.entitlement_context.proto")]
	public sealed class EntitlementContext: IEquatable<EntitlementContext>, IComposite, IValidatable, IValidatableInternal
	{
		private Device _DeviceField;
		[Alias(@"device", IsNullable = false)]
		[ProtoMember(1, Name = @"device")]
		[Newtonsoft.Json.JsonProperty(@"device")]
		[System.Text.Json.Serialization.JsonPropertyName(@"device")]
		public Device Device { get => _DeviceField; set => _DeviceField = Validator.ValidateAndReturn(this, "device", value, false); }

		private IList<Guid> _SmartGroupsField;
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		/// <summary>
		///List of Smart Group ids to which the device belongs to
		/// </summary>
		public IList<Guid> SmartGroups { get => _SmartGroupsField; set => _SmartGroupsField = Validator.ValidateAndReturn(this, "smart_groups", value, false); }
		[Alias(@"smart_groups", IsNullable = false)]
		[ProtoMember(2, Name = @"smart_groups")]
		[Newtonsoft.Json.JsonProperty(@"smart_groups")]
		[System.Text.Json.Serialization.JsonPropertyName(@"smart_groups")]
		public IImmutableList<string> SerializedSmartGroups { get => SmartGroups.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList(); set => SmartGroups = value.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<Guid>()).ToList(); }

		private EnrollmentUser _UserField;
		[Alias(@"user", IsNullable = false)]
		[ProtoMember(3, Name = @"user")]
		[Newtonsoft.Json.JsonProperty(@"user")]
		[System.Text.Json.Serialization.JsonPropertyName(@"user")]
		public EnrollmentUser User { get => _UserField; set => _UserField = Validator.ValidateAndReturn(this, "user", value, false); }
		[Newtonsoft.Json.JsonIgnore]
		[System.Text.Json.Serialization.JsonIgnore]
		/// <summary>
		///Timestamp when this context instance was computed.
		/// </summary>
		public DateTimeOffset CurrentTimestamp { get => ComputedValue.UtcNow(); }
		[Alias(@"current_timestamp", IsNullable = false)]
		[ProtoMember(4, Name = @"current_timestamp")]
		[Newtonsoft.Json.JsonProperty(@"current_timestamp")]
		[System.Text.Json.Serialization.JsonPropertyName(@"current_timestamp")]
		public string SerializedCurrentTimestamp { get => ConvertLogicalType.ToSerializedIso8601Utc(CurrentTimestamp) ?? DefaultValue.For<string>(); private set {} }

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(EntitlementContext left, EntitlementContext right) => Equals(left, right);
		public static bool operator !=(EntitlementContext left, EntitlementContext right) => !Equals(left, right);
		public bool Equals(EntitlementContext other) => !(other is null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as EntitlementContext);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

		object GetUniqueKeys() => new { this.Device, SmartGroups = CollectionKey.Of(SmartGroups), User };

		void SetUniqueKeys(dynamic value)
		{
			this.Device = value.Device;
			SmartGroups = value.SmartGroups;
			User = value.User;
		}

	}
}
