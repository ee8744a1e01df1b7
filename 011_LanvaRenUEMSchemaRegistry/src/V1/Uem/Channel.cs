using Avro;
using Avro.Generic;
using Avro.Specific;
using System;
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
	[Alias(@"uem.channel", SchemaUri = @"avro://uem/channel")]
	[ProtoContract(Name = @"UemChannel", UseProtoMembersOnly = true, Origin = @"uem.channel.proto")]
	public sealed class Channel: IEquatable<Channel>, IComposite, IValidatable, IValidatableInternal
	{
		private Device _DeviceField;
		[Alias(@"device", IsNullable = false)]
		[ProtoMember(1, Name = @"device")]
		[Newtonsoft.Json.JsonProperty(@"device")]
		[System.Text.Json.Serialization.JsonPropertyName(@"device")]
		public Device Device { get => _DeviceField; set => _DeviceField = Validator.ValidateAndReturn(this, "device", value, false); }

		private EnrollmentUser _EnrollmentUserField;
		[Alias(@"enrollment_user", IsNullable = false)]
		[ProtoMember(2, Name = @"enrollment_user")]
		[Newtonsoft.Json.JsonProperty(@"enrollment_user")]
		[System.Text.Json.Serialization.JsonPropertyName(@"enrollment_user")]
		public EnrollmentUser EnrollmentUser { get => _EnrollmentUserField; set => _EnrollmentUserField = Validator.ValidateAndReturn(this, "enrollment_user", value, false); }

		IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(Channel left, Channel right) => Equals(left, right);
		public static bool operator !=(Channel left, Channel right) => !Equals(left, right);
		public bool Equals(Channel other) => !(other is null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		public override bool Equals(object obj) => Equals(obj as Channel);
		public override int GetHashCode() => GetUniqueKeys().GetHashCode();

		IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

		object GetUniqueKeys() => new { this.Device, this.EnrollmentUser };

		void SetUniqueKeys(dynamic value)
		{
			this.Device = value.Device;
			this.EnrollmentUser = value.EnrollmentUser;
		}

	}
}
